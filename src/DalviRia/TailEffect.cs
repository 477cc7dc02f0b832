/*
 * Moves a trail effect entity from its TailEffectData in one of two modes. In road mode it
 * advances a progress value along a road until the progress reaches the road's length. In
 * straight-line mode it moves along DirPos until it is near EndPos or has passed it. After
 * arriving it waits DurationTime seconds, invokes whichever arrival callbacks are set and hides
 * itself. OnShow orients the effect, sets its start position and calls the optional show callback;
 * OnHide resets progress, timer and the arrival flag so the pooled entity starts fresh.
 */
using UnityEngine;

namespace DalviRia
{
    public class TailEffect : EntityBase
    {
        private TailEffectData tailEffectData;
        private float process;
        private float timer;
        private bool isArrive = false;

        public override void OnShow(object userData)
        {
            base.OnShow(userData);

            tailEffectData = userData as TailEffectData;

            JudgeDir();

            if (tailEffectData.IsAtRoad)
            {
                CachedTransform.position = GameEntry.Map.GetCurrLevelPoint(tailEffectData.Process, tailEffectData.RoadIndex);
                // Road mode starts from the progress in the data, not from zero.
                process = tailEffectData.Process;
            }
            else
            {
                CachedTransform.position = tailEffectData.StartPos;
            }

            if (tailEffectData.ShowHandle != null)
            {
                tailEffectData.ShowHandle.Invoke(CachedTransform);
            }
        }

        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            this.process = 0;
            timer = 0;
            isArrive = false;
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            if (tailEffectData == null)
            {
                return;
            }

            if (!isArrive)
            {
                if (tailEffectData.IsAtRoad)
                {
                    UpdatePositionAtRoad();
                }
                else
                {
                    UpdatePosition();
                }
            }
            else
            {
                //等待飞行结束之后，再隐藏
                WaitTailEnd();
            }
        }

        /// <summary>
        /// 判断方向 安装在道路上的四个方向
        /// </summary>
        private void JudgeDir()
        {
            // Only straight-line effects with a direction other than None are rotated; the Red,
            // OppositeBlue and OppositeRed cases leave the orientation unchanged.
            if (!tailEffectData.IsAtRoad && tailEffectData.TailEffectDir != TailEffectDir.None)
            {
                switch (tailEffectData.TailEffectDir)
                {
                    case TailEffectDir.Blue:
                        // Forward uses DirPos flattened onto the horizontal plane, e.g. DirPos (1,
                        // 0.5, 2) faces along (1, 0, 2).
                        CachedTransform.forward = new Vector3(tailEffectData.DirPos.x, 0, tailEffectData.DirPos.z);
                        break;
                    case TailEffectDir.Red:
                        break;
                    case TailEffectDir.Green:
                        CachedTransform.up = tailEffectData.DirPos;
                        break;
                    case TailEffectDir.OppositeGreen:
                        CachedTransform.up = new Vector3(-tailEffectData.DirPos.x, 0, -tailEffectData.DirPos.z);
                        // After up is aimed against the flattened direction, the x angle is forced
                        // to -90 while the y and z angles are kept.
                        CachedTransform.localEulerAngles = new Vector3(-90, CachedTransform.localEulerAngles.y, CachedTransform.localEulerAngles.z);
                        break;
                    case TailEffectDir.OppositeBlue:
                        break;
                    case TailEffectDir.OppositeRed:
                        break;
                }
            }
        }

        /// <summary>
        /// 更新位置 安装在道路上
        /// </summary>
        private void UpdatePositionAtRoad()
        {
            // Progress advances by MoveSpeed per second of frame time, e.g. speed 5 over a 0.02 s
            // frame adds 0.1.
            process += tailEffectData.MoveSpeed * Time.deltaTime;
            var target = GameEntry.Map.GetCurrLevelPoint(process, tailEffectData.RoadIndex);
            // Height is pinned at 0.2 instead of the road point's own y.
            CachedTransform.position = new Vector3(target.x, 0.2f, target.z);

            if (process >= GameEntry.Map.GetCurrLevelLength(tailEffectData.RoadIndex))
            {
                isArrive = true;
            }
        }

        /// <summary>
        /// 更新位置
        /// </summary>
        private void UpdatePosition()
        {
            // DirPos is used as given, so its length scales the actual speed along with MoveSpeed.
            CachedTransform.position += tailEffectData.DirPos * tailEffectData.MoveSpeed * Time.deltaTime;
            // There are two stop tests: being within 0.6 units of EndPos, or EndPos now lying
            // behind the direction of travel (negative dot product). The second catches a frame
            // step that jumps past the 0.6 radius.
            if (Vector3.Distance(CachedTransform.position, tailEffectData.EndPos) <= 0.6f || Vector3.Dot(tailEffectData.EndPos - CachedTransform.position, tailEffectData.DirPos) < 0)
            {
                isArrive = true;
            }
        }

        /// <summary>
        /// 等待动画结束后，隐藏
        /// </summary>
        private void WaitTailEnd()
        {
            timer += Time.deltaTime;
            // The timer counts only from arrival, so the effect lingers DurationTime seconds at
            // its end before the callbacks run.
            if (timer >= tailEffectData.DurationTime)
            {

                ArriveHandle();
                // Callbacks run before the entity is hidden.
                GameEntry.Entity.HideEntity(Entity);
            }
        }

        /// <summary>
        /// 到达终点的处理
        /// </summary>
        private void ArriveHandle()
        {
            // Each callback that is set runs, in this order; every constructor sets at most one of
            // the three.
            if (tailEffectData.ArriveHandle != null)
            {
                tailEffectData.ArriveHandle();
            }

            if (tailEffectData.ArriveRoadHandle != null)
            {
                tailEffectData.ArriveRoadHandle(tailEffectData.RoadIndex);
            }

            if (tailEffectData.ArriveHandleWitchObject != null)
            {
                tailEffectData.ArriveHandleWitchObject(tailEffectData.Obj1);
            }
        }

    }
}
