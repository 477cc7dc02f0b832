/*
 * Boss skill that enables the WaveWarp component on the map's model camera and plays the red boss
 * sound while it runs, then disables the effect when it ends.
 */
using UnityGameFramework.Runtime;
using UnityEngine;
namespace DalviRia
{
    public class RedBossSkill:BaseSkill
    {
        public RedBossSkill(VirusBoss virusBoss) : base(virusBoss,15,8)
        {
            tailEffectDir=TailEffectDir.OppositeGreen;
        }

        public override void Execute()
        {
            base.Execute();
            GameEntry.Map.ModelCamera.GetComponent<WaveWarp>().enabled = true;
            GameEntry.Sound.PlaySound(SoundId.BossRed, null, null);
        }

        public override void ExecuteEnd()
        {
            // The camera is checked for null before the effect is disabled, since ExecuteEnd may
            // run when the map's camera no longer exists.
            base.ExecuteEnd();
            //判断  游戏是否结束
            if (GameEntry.Map.ModelCamera!=null)
                GameEntry.Map.ModelCamera.GetComponent<WaveWarp>().enabled = false;
        }
    }
}
