/*
 * Carries the cannon index that Battery.OnShow reads; index 0 marks the active cannon.
 */
namespace DalviRia
{
    internal class BatteryDate : EntityData
    {
        private int battery_index;

        public int BatterIndex
        {
            get
            {
                return battery_index;
            }
        }


        public BatteryDate(int entityId, int index) : base(entityId)
        {
            battery_index = index;
        }
    }

}
