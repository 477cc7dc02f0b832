// The project's own blue boss skill: the pills fly at half speed while it lasts.
namespace DalviRia
{
    public class BlueBossSkill : BaseSkill
    {
        private float originalFireSpeed;

        public BlueBossSkill(VirusBoss virusBoss) : base(virusBoss, 15, 8)
        {
            tailEffectDir = TailEffectDir.OppositeGreen;
        }

        public override void Execute()
        {
            base.Execute();
            originalFireSpeed = GameDate.FireSpeed;
            GameDate.FireSpeed = originalFireSpeed / 2;
        }

        public override void ExecuteEnd()
        {
            base.ExecuteEnd();
            if (originalFireSpeed > 0)
            {
                GameDate.FireSpeed = originalFireSpeed;
                originalFireSpeed = 0;
            }
        }
    }
}
