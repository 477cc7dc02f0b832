/*
 * Picks a color for each fire ball it spawns and restores the battery's pose when play is revived.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DalviRia
{
    public class EndlessFireManager : FireManager
    {
        /// <summary>
        /// Ball-count threshold for color choice. At or below it, any configured color can be
        /// drawn. Above it, only colors already on the board are used.
        /// </summary>
        private int rangeSum = 5;

        public override FireBall CreateBall()
        {
            int entityId = EntityExtension.GenerateSerialId(GameEntry.Entity);
            BallDate fireBallDate = null;
            List<BallColor> existColor = GameBulletinBord.BallManager.GetExistColor();

            if (GameBulletinBord.BallManager.GetAllBall().Count <= rangeSum)
            {
                // The int form of Random.Range excludes its maximum. With ColorSum 3, this yields
                // 1, 2 or 3, which is then cast to BallColor.
                int random = Random.Range(1, LevelDate.ColorSum + 1);
                fireBallDate = new BallDate(entityId, BallType.normal, (BallColor)random, -1, false, false);
            }
            else
            {
                int random = Random.Range(0, existColor.Count);
                fireBallDate = new BallDate(entityId, BallType.normal, existColor[random], -1, false, false);
            }

            FireBall fireball = GameEntry.Entity.ShowEntitySynchronous(entityId, typeof(FireBall), AssetUtility.GetPillAsset("pill"), "FireBall", fireBallDate).Logic as FireBall;
            fireball.SetMaterial(fireBallDate);
            return fireball;
        }

        /// <summary>
        /// Turns the battery back toward the born point and sets the stand animation. It also
        /// tweens the battery's scale back to OrignalScale over 0.6 seconds.
        /// </summary>
        public override async void Resurgence()
        {
            base.Resurgence();
            CurrBattery.LookAtBorn();
            CurrBattery.ChangeAnimation(BatteryAnimation.Stand);
            CurrBattery.CachedTransform.DOScale(CurrBattery.OrignalScale, 0.6f);
        }
    }
}
