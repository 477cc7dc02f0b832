// The project's own purple boss skill: pills fired at purple viruses cannot be inserted while it lasts.
namespace DalviRia
{
    public class PurpleBossSkill : BaseSkill
    {
        public PurpleBossSkill(VirusBoss virusBoss) : base(virusBoss, 15, 8)
        {
            tailEffectDir = TailEffectDir.OppositeGreen;
        }

        public override void Execute()
        {
            base.Execute();
            LevelDate.IsInsertFail = true;
        }

        public override void ExecuteEnd()
        {
            base.ExecuteEnd();
            LevelDate.IsInsertFail = false;
        }
    }
}
