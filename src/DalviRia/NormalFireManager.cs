/*
 * A concrete fire manager that creates plain pill balls. CreateBall usually picks a colour still
 * on the board. It picks from every level colour instead when the board is empty, or when few
 * balls remain and more than 5 eliminations are still needed. CreateGuideBall builds a pill of the
 * given colour for guide steps.
 */
using System.Collections.Generic;
using GameFramework;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    internal class NormalFireManager : FireManager
    {
        /// <summary>
        /// At or below this ball count, colours may come from the full level palette.
        /// </summary>
        private int rangeSum = 5;
        
        public override FireBall CreateBall()
        {
            int entityId = GameEntry.Entity.GenerateSerialId();
            BallDate ballDate = null;
            List<BallColor> existColorList = GameBulletinBord.BallManager.GetExistColor();
            int ballSum = GameBulletinBord.BallManager.GetAllBall().Count;
            int index;
            // && binds tighter than ||, so this is true when no colours exist, or when ballSum <=
            // 5 and CustomValue - EliminateCount > 5. For example, 4 balls with 8 still to
            // eliminate picks from any colour.
            if (existColorList.Count == 0 || ballSum <= rangeSum && LevelDate.CustomValue - LevelDate.EliminateCount > 5)
            {
                // The integer Random.Range excludes its max, so colours run from 1 to ColorSum;
                // for example, a ColorSum of 4 yields 1-4.
                index = Random.Range(1, LevelDate.ColorSum + 1);
                ballDate = new BallDate(entityId, BallType.normal, (BallColor) index);
            }
            else
            {
                // Picks uniformly from the colours currently present, so the fired ball can match
                // something on the board.
                index = Random.Range(0, existColorList.Count);
                ballDate = new BallDate(entityId, BallType.normal, existColorList[index]);
            }

            FireBall pill = GameEntry.Entity.ShowEntitySynchronous(entityId, typeof(FireBall),
                AssetUtility.GetPillAsset("pill"), "FireBall", ballDate).Logic as FireBall;
            pill.SetMaterial(ballDate);
            return pill;
        }

        public override FireBall CreateGuideBall(int colorIndex)
        {
            int entityId = GameEntry.Entity.GenerateSerialId();
            BallDate ballDate = null;
            // The index is cast straight to BallColor with no range check.
            ballDate = new BallDate(entityId, BallType.normal, (BallColor)colorIndex);            

            FireBall pill = GameEntry.Entity.ShowEntitySynchronous(entityId, typeof(FireBall),
                AssetUtility.GetPillAsset("pill"), "FireBall", ballDate).Logic as FireBall;
            pill.SetMaterial(ballDate);
            return pill;
        }
    }
}
