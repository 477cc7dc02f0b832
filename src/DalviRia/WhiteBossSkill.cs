/*
 * Boss skill that doubles GameDate.AccumulateTime and plays a boss sound while it runs, restoring
 * the value when it ends.
 */
using UnityGameFramework.Runtime;
using UnityEngine;
using GameFramework;
namespace DalviRia
{
    public class WhiteBossSkill:BaseSkill
    {
        /// <summary>
        /// Captured at construction, so ExecuteEnd restores the value from that moment; for
        /// example, 0.5 becomes 1.0 during the skill and returns to 0.5 afterwards.
        /// </summary>
        private float originalAccumulateTime;
        private float doubleAccumulateTime;
        public WhiteBossSkill(VirusBoss virusBoss) : base(virusBoss,15,8)
        {
            originalAccumulateTime = GameDate.AccumulateTime;
            doubleAccumulateTime = originalAccumulateTime * 2;
            tailEffectDir=TailEffectDir.OppositeGreen;
        }

        public override void Execute()
        {
            base.Execute();
            GameDate.AccumulateTime = doubleAccumulateTime;
            GameEntry.Sound.PlaySound(SoundId.BossGreen, null, null);
            
        }

        public override void ExecuteEnd()
        {
            base.ExecuteEnd();
            GameDate.AccumulateTime = originalAccumulateTime;
        }
    }
}
