/*
 * Holds hit data (count, timer, time and the ball involved), and Leave resets the count, timer and
 * ball while leaving hitTime unchanged.
 */
using GameEntryExtension;
using UnityEngine;

namespace DalviRia
{
    public class HitBack
    {
        /// <summary>
        /// 碰撞次数
        /// </summary>
        public int hitCount;

        /// <summary>
        /// 判断碰撞的间隔次数
        /// </summary>
        public float hitTimer;

        /// <summary>
        /// 移动物体
        /// </summary>
        public Ball hitHeadBall;

        public float hitTime;
    
        public void Leave()
        {
            hitCount = 0;
            hitTimer = 0;
            hitHeadBall = null;
        }
    }
}
