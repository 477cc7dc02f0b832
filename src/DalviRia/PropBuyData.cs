/*
 * Carries the prop type for a prop purchase form: SetProp stores it and the property reads it.
 * Clear only calls the base Clear, so the stored type survives it.
 */
using UnityEngine;

namespace DalviRia
{
    /// <summary>
    /// 道具材料购买数据
    /// </summary>
    public class PropBuyData : UIBaseData
    {
        private PropType propType;
        public PropType PropType
        {
            get
            {
                return propType;
            }
        }

        public void SetProp(PropType type)
        {
            propType = type;
        }

        public override void Clear()
        {
            base.Clear();
        }
    }
}
