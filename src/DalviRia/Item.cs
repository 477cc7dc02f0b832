/*
 * Dropped item: OnShow picks a landing point within data.Radius and aims at it, then each frame
 * Drop moves it along a parabola and spins it until a ray between its previous and current
 * positions hits layer mask 512. On landing it is raised to y 0 if below, waits 500 ms on the
 * game's cancellation token, turns invisible and, for coins, starts a collect effect whose
 * callback adds the coins and hides the entity.
 */
using System.Threading;
using UnityEngine;

namespace DalviRia
{
    /// <summary>
    /// 战局中的掉落物体
    /// </summary>
    public class Item : EntityBase
    {
        private ItemData data;

        /// <summary>
        /// 掉落点
        /// </summary>
        private Vector3 pointPos;

        /// <summary>
        /// 掉落方向
        /// </summary>
        private Vector3 dir;

        /// <summary>
        /// 距离点
        /// </summary>
        private float distance;

        /// <summary>
        /// 是否飞行
        /// </summary>
        private bool isStartFly;

        /// <summary>
        /// 计时
        /// </summary>
        private float timer;

        /// <summary>
        /// 是否落地
        /// </summary>
        private bool isAtGround;

        private Vector3 pastPos;

        private Vector3 currPos;
        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            data = userData as ItemData;
            if (data == null)
            {
                UnityGameFramework.Runtime.Log.Error("ItemData is invalid");
                return;
            }
            pointPos = TrackUtility.GetAroundPoint(CachedTransform.position, data.Radius);
            dir = (pointPos - CachedTransform.position).normalized;
            distance = Vector3.Distance(pointPos, CachedTransform.position);
            isAtGround = false;
            timer = 0;
            isStartFly = false;
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            Drop(elapseSeconds);
        }

        /// <summary>
        /// Runs as async void from OnUpdate; isAtGround is set before the await, so later frames
        /// return at once and the landing branch runs only once.
        /// </summary>
        private async void Drop(float elapseSeconds)
        {
            if (isAtGround)
                return;
            ParabolicTrack(dir,elapseSeconds);
            Rotate(elapseSeconds);
            if(TrackUtility.IsRayHitInFrame(pastPos,currPos,512))
            {
                isAtGround = true;
                if(CachedTransform.position.y < 0)
                {
                   CachedTransform.position = new Vector3(CachedTransform.position.x, 0, CachedTransform.position.z);
                }
                CancellationToken token = ClassicGame.cts.Token;
                await GameEntry.Timer.WaitAsync(500, token);
                //落地停顿后飞行
                FlyToTarget(data.PropType);
            }
        }

        private void Rotate(float elapseSeconds)
        {
            CachedTransform.Rotate(Vector3.right * data.RotateSpeed * elapseSeconds);
        }

        /// <summary>
        /// 飞到目标
        /// </summary>
        private void FlyToTarget(PropType propType)
        {       
            InternalSetVisible(false);
            // Only PropType.Coin has a branch; data.ReplaceSum is the amount the collect callback
            // adds.
            switch(propType)
            {
                case PropType.Coin:
                    Vector3 endPos = GameEntry.Coin.GetEndPos(CachedTransform.position);
                    GameEntry.Effect.CoinCollectEffect(CachedTransform.position, endPos,(object sum) => {
                        GameEntry.Coin.AddCoin((int)sum,false);
                        GameEntry.Entity.HideEntity(Entity);
                    },data.ReplaceSum);     
                    break;
            }
        }

        /// <summary>
        /// 抛物轨迹
        /// <param name="dir"></param>
        /// <param name="elapseSeconds"></param>
        /// </summary>
        private void ParabolicTrack(Vector3 dir,float elapseSeconds)
        {
            // pastPos and currPos bracket this frame's move for the ground ray test.
            pastPos = CachedTransform.position;
            timer += elapseSeconds;
            CachedTransform.Translate(dir * data.DropSpeed * elapseSeconds, Space.World);
            // Vertical speed falls linearly, rising for the first DropTime/2 seconds and falling
            // after; with G 10 and DropTime 1 it is 5 up at 0 s, 0 at 0.5 s and 5 down at 1 s.
            float dy = data.G * (data.DropTime / 2) - data.G * timer;//每步进高度
            CachedTransform.Translate(Vector3.up * dy* elapseSeconds, Space.World);
            currPos = CachedTransform.position;
        }
    }
}
