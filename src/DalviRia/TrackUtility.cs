/*
 * Spatial helpers. One picks a random point on the horizontal plane around a center. Three
 * overloads test whether the straight segment an object crossed between two frames hits a
 * collider, filtered by layer mask, by tag or by one GameObject. Each overload casts from the past
 * position toward the current one over exactly the segment length, so nothing beyond the current
 * position counts.
 */
using UnityEngine;


namespace DalviRia
{
    public class TrackUtility
    {
        /// <summary>
        /// 获取半径范围内的随机点
        /// </summary>
        /// <param name="originPos">圆心</param>
        /// <param name="radius">半径</param>
        /// <returns></returns>
        public static Vector3 GetAroundPoint(Vector3 originPos, float radius)
        {
            //随机角度
            float angle = Random.Range(0, 360);
            //随机距离
            float distance = Random.Range(0.0f, radius);
            //获取单位方向并旋转到angle的方向，在乘以distance得到圆周上的点
            var point = Quaternion.Euler(0, angle, 0) * Vector3.forward * distance + originPos;

            // The angle comes from the int overload of Random.Range, so it is a whole degree from
            // 0 to 359. Rotating forward about Y keeps the point level with originPos. Distance is
            // uniform along the radius, so points gather toward the center rather than spreading
            // evenly over the disc.
            return point;
        }

        /// <summary>
        /// 帧之间是否 有碰撞
        /// </summary>
        /// <param name="PastPos">上一帧的位置</param>
        /// <param name="CurrentPos">当前帧的位置</param>
        /// <returns></returns>
        public static bool IsRayHitInFrame(Vector3 PastPos, Vector3 CurrentPos , int layerMask)
        {
            float distance = Vector3.Distance(PastPos, CurrentPos);
            Vector3 direct = CurrentPos - PastPos;

            RaycastHit hit;

            // The int is passed as a layer mask, so each set bit enables one layer; any hit on the
            // segment returns true.
            if (Physics.Raycast(PastPos, direct, out hit, distance, layerMask))
            {
               return true;
            }
            return false;
        }

        /// <summary>
        /// 帧之间是否 有碰撞
        /// 通过tag判断
        /// </summary>
        /// <param name="PastPos">上一帧的位置</param>
        /// <param name="CurrentPos">当前帧的位置</param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool IsRayHitInFrame(Vector3 PastPos, Vector3 CurrentPos, string tag)
        {
            float distance = Vector3.Distance(PastPos, CurrentPos);
            Vector3 direct = CurrentPos - PastPos;

            RaycastHit hit;

            // Only the nearest collider on the segment is examined. If it carries another tag, a
            // matching collider behind it is missed.
            if (Physics.Raycast(PastPos, direct, out hit, distance))
            {
                if (hit.collider.tag == tag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 帧之间是否 有碰撞
        /// 通过gameObject判断
        /// </summary>
        /// <param name="PastPos">上一帧的位置</param>
        /// <param name="CurrentPos">当前帧的位置</param>
        /// <param name="game"></param>
        /// <returns></returns>
        public static bool IsRayHitInFrame(Vector3 PastPos, Vector3 CurrentPos, GameObject game)
        {
            float distance = Vector3.Distance(PastPos, CurrentPos);
            Vector3 direct = CurrentPos - PastPos;

            RaycastHit hit;

            if (Physics.Raycast(PastPos, direct, out hit, distance))
            {
                // Matches only the hit collider's own GameObject, so a collider on a child of game
                // does not count.
                if (hit.collider.gameObject == game)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
