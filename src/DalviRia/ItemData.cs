/*
 * Drop settings for an Item: the prop type and amount come from the constructor, drop speed and
 * spin speed are random per item, and drop time, radius and G are fixed.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace DalviRia
{
    /// <summary>
    /// 物体数据
    /// </summary>
    public class ItemData : EntityData
    {
        /// <summary>
        /// 路径
        /// </summary>
        private string pathName;

        /// <summary>
        /// 飞行速度
        /// </summary>
        private float flySpeed;

        /// <summary>
        /// 掉落时间
        /// </summary>
        private float dropTime = 1f;

        /// <summary>
        /// 半径
        /// </summary>
        private float radius = 1f;

        /// <summary>
        /// 落地速度
        /// </summary>
        private float dropSpeed;

        private PropType propType;

        //自转速度
        private float rotateSpeed;

        private int replaceSum;
        public string PathName
        {
            get { return pathName; }
        }

        public float FlySpeed
        {
            get { return flySpeed; }
        }

        public float DropTime { get { return dropTime; } }
        public float Radius { get { return radius; } }

        public float DropSpeed { get { return dropSpeed; } }

        public PropType PropType { get { return propType; } }

        public float RotateSpeed { get { return rotateSpeed; } }

        public int ReplaceSum { get { return replaceSum; } }

        public float G
        {
            get
            {
                // Gravity constant used with DropTime in Item's parabola.
                return 10f;
            }
        }


        public ItemData(int id, PropType propType,  int replaceSum) : base(id)
        {                     
            this.propType = propType;
            this.replaceSum = replaceSum;
            // The float overload includes both bounds, so speeds lie between 0.2 and 1 units per
            // second.
            this.dropSpeed = Random.Range(0.2f, 1f);
            // The int overload of Random.Range returns 100 to 299, since its upper bound is
            // exclusive, and the result is stored as a float.
            this.rotateSpeed = Random.Range(100, 300);
        }

        
    }
}
