/*
 * Defines a virus that normally needs two same-colour hits to clear: the first hit only hides its
 * glow model and the second clears it. A strong pill in the shot's same-colour run clears it at
 * once, and so does a fired special, same or single pill. A cover, when present, absorbs the hit
 * first and nothing else is counted. eliminateCount carries the hit tally between calls and is
 * reset in OnHide, so a pooled instance starts fresh. OnShow tints the glow material by ball
 * colour, and SetRenderQueue keeps that material in step with the body.
 */
using System;
using UnityEngine;

namespace DalviRia
{
    /// <summary>
    /// 强壮病毒。
    /// </summary>
    internal class Stronger : Virus
    {
        /// <summary>
        /// 强壮病毒被相同颜色的球消除的次数。
        /// </summary>
        private int eliminateCount = 0;

        #region 重写父类的方法
        /// <summary>
        /// 发射的球与该病毒链接时的方法。
        /// </summary>
        /// <param name="insertBall"> 插入的球。 </param>
        /// <returns> 返回true说明可以消除强壮病毒，否则为false。 </returns>
        public override bool IsCanEliminate(Ball insertBall)
        {
            // 如果有遮盖，就不再进行下面的步骤，直接消除遮盖，并且扣除遮盖的病毒数量。
            if (EliminateCover())
            { return false; }
            // 如果插入的球就是特殊的药丸，直接返回true，表示可以消除病毒。
            if(insertBall.BallDate.BallType == BallType.pillStrong)
            {
                // Each clearing path reports task 115 and drops coins at the virus position before
                // returning true; this path never touches eliminateCount.
                GameEntry.Task.CompleteTask((int)TaskType.TwoStrongPill);
                GameBulletinBord.RewardManager.VirusRewardCoin(BallType.virusStonger,CachedTransform.position);
                return true;
            }
            // 得到强壮病毒的下一个球。判断是否在特殊药丸的消除范围内。如果是，直接返回true，表示可以消除病毒。
            for (Ball ball = insertBall.Next; ball != null && ball.BallDate.BallColor == insertBall.BallDate.BallColor; ball = ball.Next)
            {
                // The walk stops at the first ball of another colour or at the chain end, so a
                // strong pill beyond a colour break doesn't count. E.g. after an inserted red ball
                // followed by red, red strong pill, blue, the second step finds the pill.
                if (ball.BallDate.BallType == BallType.pillStrong)
                {
                    GameEntry.Task.CompleteTask((int)TaskType.TwoStrongPill);
                    GameBulletinBord.RewardManager.VirusRewardCoin(BallType.virusStonger,CachedTransform.position);
                    return true;
                }
            }
            // 得到强壮病毒的上一个球。判断是否在特殊药丸的消除范围内。如果是，直接返回true，表示可以消除病毒。
            for (Ball ball = insertBall.Pre; ball != null && ball.BallDate.BallColor == insertBall.BallDate.BallColor; ball = ball.Pre)
            {
                // The same search runs backwards through Pre, and only when the forward run held
                // no strong pill.
                if (ball.BallDate.BallType == BallType.pillStrong)
                {
                    GameEntry.Task.CompleteTask((int)TaskType.TwoStrongPill);
                    GameBulletinBord.RewardManager.VirusRewardCoin(BallType.virusStonger,CachedTransform.position);
                    return true;
                }
            }
            // 记录强壮病毒被相同颜色的球进行消除的次数。如果是第一次就不消除病毒了。
            eliminateCount++;
            // eliminateCount rises only here, so it counts plain hits. The first makes it 1, hides
            // the glow and returns false; the second makes it 2 and falls through to clear.
            // Covered hits and pill clears never change it.
            if (eliminateCount == 1)
            {
                // Hiding the glow model is the visible sign that one hit has already been taken.
                timeModel.SetActive(false);
                return false;
            }
            // 第二次消除病毒。
            GameEntry.Task.CompleteTask((int)TaskType.TwoStrongPill);
            GameBulletinBord.RewardManager.VirusRewardCoin(BallType.virusStonger,CachedTransform.position);
            return true;
        }
        /// <summary>
        /// 发射的球与该病毒链接时的方法。
        /// </summary>
        /// <param name="fireBall"> 发射的球。 </param>
        /// <returns> 返回true说明可以消除强壮病毒，否则为false。 </returns>
        public override bool IsCanEliminate(FireBall fireBall)
        {
            // 如果有遮盖，就不再进行下面的步骤，直接消除遮盖，并且扣除遮盖的病毒数量。
            if (EliminateCover())
            { return false; }
            // 如果插入的球是特殊药丸，直接返回true，表示可以消除病毒。
            if (fireBall.BallDate.BallType == BallType.pillSpecial || fireBall.BallDate.BallType == BallType.pillSame || fireBall.BallDate.BallType == BallType.pillSingle)
            {
                // Fired pills of these three types clear it whatever their colour. Any other fired
                // ball returns false and, unlike the inserted-ball path, does not advance the hit
                // tally.
                GameEntry.Task.CompleteTask((int)TaskType.TwoStrongPill);
                GameBulletinBord.RewardManager.VirusRewardCoin(BallType.virusStonger,CachedTransform.position);
                return true;
            }
            return false;

        }
        /// <summary>
        /// 检测是否存在遮罩，存在则不消除
        /// </summary>
        /// <param name="isEliminate"></param>
        /// <returns></returns>
        public override bool IsCanEliminate(bool isEliminate)
        {
            // Passes the caller's decision straight through, dropping coins when true but
            // reporting no task, unlike the other two overloads.
            if (isEliminate)
                GameBulletinBord.RewardManager.VirusRewardCoin(BallType.virusStonger,CachedTransform.position);
            return isEliminate;
        }

        /// <summary>
        /// 显示流光模型
        /// </summary>
        public override void OnShow(object userData)
        {
            base.OnShow(userData);

            // The glow is switched back on at every show because both the first hit and OnHide
            // switch it off.
            timeModel.SetActive(true);

            if (timeModel == null)
                throw new Exception("强壮病毒应该有一个流光模型");

            // Each known colour sets _TintColor from its own fixed hex string; any other colour
            // leaves the material's current tint unchanged.
            Color tintColor = Color.white;
            switch (BallDate.BallColor)
            {
                case DalviRia.BallColor.blue:
                    ColorUtility.TryParseHtmlString("#1E23E7", out tintColor);
                    timeMaterial.SetColor("_TintColor", tintColor);
                    break;
                case DalviRia.BallColor.red:
                    ColorUtility.TryParseHtmlString("#FF4847", out tintColor);
                    timeMaterial.SetColor("_TintColor", tintColor);
                    break;
                case DalviRia.BallColor.yellow:
                    ColorUtility.TryParseHtmlString("#EED73E", out tintColor);
                    timeMaterial.SetColor("_TintColor", tintColor);
                    break;
                case DalviRia.BallColor.purple:
                    ColorUtility.TryParseHtmlString("#B02FE7", out tintColor);
                    timeMaterial.SetColor("_TintColor", tintColor);
                    break;
                case DalviRia.BallColor.white:
                    ColorUtility.TryParseHtmlString("#F5F5F5", out tintColor);
                    timeMaterial.SetColor("_TintColor", tintColor);
                    break;
                case DalviRia.BallColor.green:
                    ColorUtility.TryParseHtmlString("#79FF47", out tintColor);
                    timeMaterial.SetColor("_TintColor", tintColor);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 消除强壮病毒时的方法。
        /// </summary>
        /// <param name="isShutdown"></param>
        /// <param name="userData"></param>
        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            // 回收时将消除强壮病毒的次数清零，以免被复用。
            eliminateCount = 0;
            // Kept hidden until the next OnShow turns it back on.
            timeModel.SetActive(false);
        }

        /// <summary>
        /// 设置渲染队列
        /// </summary>
        /// <param name="value"></param>
        public override void SetRenderQueue(int value)
        {
            base.SetRenderQueue(value);
            // The glow material takes the same queue as the body, so the two draw in a consistent
            // order.
            timeMaterial.renderQueue = value;
        }

        #endregion
    }

}
