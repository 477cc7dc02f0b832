/*
 * Boss skill that turns on the ball manager's cover and plays the yellow boss sound while it runs,
 * then turns the cover off when it ends.
 */
using UnityGameFramework.Runtime;
using GameFramework.Sound;
using UnityEngine;

namespace DalviRia
{
    public class YellowBossSkill:BaseSkill
    {
        public YellowBossSkill(VirusBoss virusBoss) : base(virusBoss,15,8)
        {
            tailEffectDir=TailEffectDir.OppositeGreen;
        }

        public override void Execute()
        {
            base.Execute();
            GameBulletinBord.BallManager.SetCoverActive(true);
            GameEntry.Sound.PlaySound(SoundId.BossYellow, null, null);
        }

        public override void ExecuteEnd()
        {
            base.ExecuteEnd();
            // The cover is set inactive whether or not Execute ran, so a SkillCtrl.Detoxify call,
            // which calls ExecuteEnd, also clears it.
            GameBulletinBord.BallManager.SetCoverActive(false);
        }

       


    }
}
