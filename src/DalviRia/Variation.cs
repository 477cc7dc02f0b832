/*
 * Defines a winged virus that same-colour chains can never clear: an inserted ball only strips a
 * cover. Only a fired special or single pill destroys it, reporting task 120 and dropping coins.
 * OnInit caches the wing's child renderer once, which SetRenderQueue relies on. OnShow and OnHide
 * toggle the wing, and OnShow also plays a smoke effect in the virus colour.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Resource;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// 变异病毒。
    /// </summary>
    internal class Variation : Virus
    {
        /// <summary>
        /// 消除次数。
        /// </summary>
        private int eliminateCount;
        /// <summary>
        /// 翅膀上的meshRenderer
        /// </summary>
        private MeshRenderer meshRenderer;


        #region 重写父类的方法
        /// <summary>
        /// 发射的球与该病毒链接时的方法。
        /// </summary>
        /// <param name="insertBall"> 插入的球。 </param>
        /// <returns> 返回true说明可以消除变异病毒，否则为false。 </returns>
        public override bool IsCanEliminate(Ball insertBall)
        {   // 如果遮罩存在就消除遮罩，不消除变异病毒。
            // The result of EliminateCover is ignored and false is always returned, so matching
            // colours around this virus never remove it.
            EliminateCover();
            return false;
        }
        /// <summary>
        /// 发射的球与该病毒链接时的方法。
        /// </summary>
        /// <param name="fireBall"> 发射的球。 </param>
        /// <returns> 返回true说明可以消除变异病毒，否则为false。 </returns>
        public override bool IsCanEliminate(FireBall fireBall)
        {
            // 如果有遮盖，就不再进行下面的步骤，直接消除遮盖，并且扣除遮盖的病毒数量。
            if (EliminateCover())
            { return false; }
            // 是特殊药丸或者同色药丸时就可以消除变异病毒。
            if (fireBall.BallDate.BallType == BallType.pillSpecial || fireBall.BallDate.BallType == BallType.pillSingle)
            {
                // Only pillSpecial and pillSingle qualify here; pillSame, which clears a strong
                // virus, has no effect on this one.
                GameBulletinBord.RewardManager.VirusRewardCoin(BallType.virusVariation, CachedTransform.position);
                GameEntry.Task.CompleteTask((int)TaskType.KillTwoVariation);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否存在遮罩，不存在就直接消除
        /// </summary>
        /// <param name="isEliminate"></param>
        /// <returns></returns>
        public override bool IsCanEliminate(bool isEliminate)
        {
            // Passes the caller's decision through, dropping coins when true without reporting the
            // task.
            if (isEliminate)
                GameBulletinBord.RewardManager.VirusRewardCoin(BallType.virusVariation, CachedTransform.position);
            return isEliminate;
        }
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Taken from the wing's first child once per entity; SetRenderQueue depends on this
            // having run.
            meshRenderer = wing.transform.GetChild(0).GetComponent<MeshRenderer>();
        }
        /// <summary>
        /// 初始化变异病毒。
        /// </summary>
        /// <param name="userData"></param>
        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            GameEntry.Effect.VirusSmokeEffect(Entity.Id, BallDate.BallColor);
            wing.SetActive(true);
        }
        /// <summary>
        /// 消除变异病毒时的方法。
        /// </summary>
        /// <param name="isShutdown"></param>
        /// <param name="userData"></param>
        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            wing.SetActive(false);
        }

        /// <summary>
        /// 设置渲染队列
        /// </summary>
        /// <param name="value"></param>
        public override void SetRenderQueue(int value)
        {
            base.SetRenderQueue(value);
            // Reading material gives this renderer its own material instance, so the queue change
            // does not spread to other users of the shared material.
            meshRenderer.material.renderQueue = value;
        }


        #endregion

    }

}
