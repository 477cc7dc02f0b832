/*
 * Holds the settings for a trail effect; they are set only by the constructors and read through
 * getter-only properties. One constructor sets road mode, with a start progress, a road index and
 * a callback that receives the road index. The other four set straight-line mode with start, end
 * and direction vectors, and differ in their extras: a plain arrival callback, a callback taking
 * an object, a plain callback with an effect direction, or a show callback plus a plain callback
 * and an effect direction. Fields a constructor does not set keep their defaults, e.g. road mode
 * leaves all three vectors at zero.
 */
using System;
using UnityEngine;

namespace DalviRia
{
    public class TailEffectData : EntityData
    {
        /// <summary>
        /// 是否在Road上
        /// </summary>
        private bool isAtRoad;

        /// <summary>
        /// 移动速度
        /// </summary>
        private float moveSpeed;
        /// <summary>
        /// 持续时间
        /// </summary>
        private float durationTime;
        /// <summary>
        /// 进度
        /// </summary>
        private float process;
        /// <summary>
        /// 显示时的处理
        /// </summary>
        private System.Action<Transform> showHandle;
        /// <summary>
        /// 到达之后的处理
        /// </summary>
        private System.Action arriveHandle;
        /// <summary>
        /// 到达之后的处理
        /// </summary>
        private System.Action<object> arriveHandleWitchObject;
        /// <summary>
        /// 技能拖尾到达之后的处理
        /// </summary>
        private System.Action<int> arriveRoadHandle;
        /// <summary>
        /// 起始点
        /// </summary>
        private Vector3 startPos;
        /// <summary>
        /// 结束点
        /// </summary>
        private Vector3 endPos;
        /// <summary>
        /// 方向向量
        /// </summary>
        private Vector3 dirPos;

        /// <summary>
        /// 对象
        /// </summary>
        private object obj1;

        /// <summary>
        /// Road used by road mode to sample points and length, also passed to the road callback; it
        /// stays zero in straight-line mode.
        /// </summary>
        private int roadIndex;

        /// <summary>
        /// 特效方向
        /// </summary>
        private TailEffectDir tailEffectDir;

        /// <summary>
        /// True only from the progress-mode constructor; TailEffect uses it to choose road
        /// following over straight-line motion.
        /// </summary>
        public bool IsAtRoad
        {
            get
            {
                return isAtRoad;
            }
        }

        /// <summary>
        /// Units per second in both modes: it is added to road progress, or multiplied with DirPos
        /// for straight motion.
        /// </summary>
        public float MoveSpeed
        {
            get
            {
                return moveSpeed;
            }
        }

        /// <summary>
        /// Seconds the effect waits after arriving before its callbacks run and it is hidden.
        /// </summary>
        public float DurationTime
        {
            get
            {
                return durationTime;
            }
        }

        /// <summary>
        /// Starting progress along the road, read only in road mode.
        /// </summary>
        public float Process
        {
            get
            {
                return process;
            }
        }

        /// <summary>
        /// Invoked once from OnShow with the effect's transform; only the show-callback constructor
        /// sets it.
        /// </summary>
        public Action<Transform> ShowHandle
        {
            get
            {
                return showHandle;
            }
        }

        /// <summary>
        /// Parameterless arrival callback, set by three of the straight-line constructors.
        /// </summary>
        public Action ArriveHandle
        {
            get
            {
                return arriveHandle;
            }
        }

        /// <summary>
        /// Invoked on arrival with Obj1 as its argument.
        /// </summary>
        public Action<object> ArriveHandleWitchObject
        {
            get
            {
                return arriveHandleWitchObject;
            }
        }

        /// <summary>
        /// Invoked on arrival with RoadIndex; only the road-mode constructor sets it.
        /// </summary>
        public Action<int> ArriveRoadHandle
        {
            get
            {
                return arriveRoadHandle;
            }
        }

        /// <summary>
        /// Initial world position in straight-line mode.
        /// </summary>
        public Vector3 StartPos
        {
            get
            {
                return startPos;
            }
        }

        /// <summary>
        /// Target for the arrival distance and overshoot tests in straight-line mode.
        /// </summary>
        public Vector3 EndPos
        {
            get
            {
                return endPos;
            }
        }
        /// <summary>
        /// Per-second movement vector in straight-line mode. Its length scales the speed, and it
        /// also sets the orientation for the Blue, Green and OppositeGreen directions.
        /// </summary>
        public Vector3 DirPos
        {
            get
            {
                return dirPos;
            }
        }

        /// <summary>
        /// Argument handed to ArriveHandleWitchObject; only the object-callback constructor sets
        /// it.
        /// </summary>
        public object Obj1
        {
            get
            {
                return obj1;
            }
        }

        public int RoadIndex
        {
            get
            {
                return roadIndex;
            }
        }

        /// <summary>
        /// Read only when the effect is not in road mode and the value is not None.
        /// </summary>
        public TailEffectDir TailEffectDir
        {
            get
            {
                return tailEffectDir;
            }
        }

        /// <summary>
        /// 进度模式的构造方法
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="process"></param>
        /// <param name="moveSpeed"></param>
        /// <param name="duration"></param>
        /// <param name="action"></param>
        /// <param name="roadIndex"></param>
        public TailEffectData(int entityId, float process, float moveSpeed, float duration, Action<int> action, int roadIndex) : base(entityId)
        {
            this.process = process;
            this.moveSpeed = moveSpeed;
            this.durationTime = duration;
            this.arriveRoadHandle = action;
            // Marks road mode, which makes TailEffect ignore the vector fields.
            this.isAtRoad = true;
            this.roadIndex = roadIndex;
        }

        /// <summary>
        /// 位移模式的构造方法
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        /// <param name="dir"></param>
        /// <param name="moveSpeed"></param>
        /// <param name="duration"></param>
        /// <param name="action"></param>
        public TailEffectData(int entityId, Vector3 startPos, Vector3 endPos, Vector3 dir, float moveSpeed, float duration, System.Action action) : base(entityId)
        {
            this.startPos = startPos;
            this.endPos = endPos;
            this.dirPos = dir;
            this.moveSpeed = moveSpeed;
            this.durationTime = duration;
            this.arriveHandle = action;
            this.isAtRoad = false;
        }

        /// <summary>
        /// Straight-line constructor whose arrival callback is invoked with obj.
        /// </summary>
        public TailEffectData(int entityId, Vector3 startPos, Vector3 endPos, Vector3 dir, float moveSpeed, float duration, System.Action<object> action, object obj) : base(entityId)
        {
            this.startPos = startPos;
            this.endPos = endPos;
            this.dirPos = dir;
            this.moveSpeed = moveSpeed;
            this.durationTime = duration;
            this.arriveHandleWitchObject = action;
            this.obj1 = obj;
            this.isAtRoad = false;
        }

        /// <summary>
        /// 带有道具特效方向的构造方法,用于放下剑的时候
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        /// <param name="dir"></param>
        /// <param name="moveSpeed"></param>
        /// <param name="duration"></param>
        /// <param name="action"></param>
        /// <param name="tailEffectDir"></param>
        public TailEffectData(int entityId, Vector3 startPos, Vector3 endPos, Vector3 dir, float moveSpeed, float duration, Action action, TailEffectDir tailEffectDir) : base(entityId)
        {
            this.startPos = startPos;
            this.endPos = endPos;
            this.dirPos = dir;
            this.moveSpeed = moveSpeed;
            this.durationTime = duration;
            this.arriveHandle = action;
            this.isAtRoad = false;
            // The effect direction decides how TailEffect rotates the effect when it is shown.
            this.tailEffectDir = tailEffectDir;
        }

        /// <summary>
        /// 带有显示回调的构造方法,用于一进入不一样颜色的地图，给地图增加二层光的时候
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        /// <param name="dir"></param>
        /// <param name="moveSpeed"></param>
        /// <param name="duration"></param>
        /// <param name="showAction"></param>
        /// <param name="arriveAction"></param>
        /// <param name="tailEffectDir"></param>
        public TailEffectData(int entityId, Vector3 startPos, Vector3 endPos, Vector3 dir, float moveSpeed, float duration, Action<Transform> showAction, Action arriveAction, TailEffectDir tailEffectDir) : base(entityId)
        {
            this.startPos = startPos;
            this.endPos = endPos;
            this.dirPos = dir;
            this.moveSpeed = moveSpeed;
            this.durationTime = duration;
            this.showHandle = showAction;
            this.arriveHandle = arriveAction;
            this.isAtRoad = false;
            // The effect direction is applied in OnShow before the show callback runs, so the
            // callback sees the rotated transform.
            this.tailEffectDir = tailEffectDir;
        }
    }
}
