// The project's own green boss skill: the virus chains move half again as fast while it lasts.
namespace DalviRia
{
    public class GreenBossSkill : BaseSkill
    {
        /// <summary>
        /// Execute sets this flag and ExecuteEnd clears it, so RecoverSpeed runs only after a
        /// ChangeSpeed, and a second ExecuteEnd does nothing beyond the base call.
        /// </summary>
        private bool isSpeedUp;

        public GreenBossSkill(VirusBoss virusBoss) : base(virusBoss, 15, 8)
        {
            tailEffectDir = TailEffectDir.OppositeGreen;
        }

        public override void Execute()
        {
            base.Execute();
            isSpeedUp = true;
            // Only the chains in the list at this moment get ChangeSpeed(0.5f); at ExecuteEnd,
            // RecoverSpeed goes to whatever the list holds then.
            for (int i = 0; i < GameBulletinBord.BallManager.BallMoveCtrl.Count; i++)
            {
                GameBulletinBord.BallManager.BallMoveCtrl[i].ChangeSpeed(0.5f);
            }
            GameEntry.Sound.PlaySound(SoundId.BossGreen, null, null);
        }

        public override void ExecuteEnd()
        {
            base.ExecuteEnd();
            if (!isSpeedUp)
            {
                return;
            }
            isSpeedUp = false;
            for (int i = 0; i < GameBulletinBord.BallManager.BallMoveCtrl.Count; i++)
            {
                GameBulletinBord.BallManager.BallMoveCtrl[i].RecoverSpeed();
            }
        }
    }
}
