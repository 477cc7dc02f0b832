// Data row of the ShopInfo table (ShopInfo.txt): one shop item: 101+ diamonds for videos, 201+ coins, 301+ props.
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Holds two id/amount pairs, PropsId with PropsSum and CurrencyId with CurrencySum, and only
    /// ParseDataRow sets them.
    /// </summary>
    public class DRShopInfo : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public int PropsId { get; private set; }
        public int PropsSum { get; private set; }
        public int CurrencyId { get; private set; }
        public float CurrencySum { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            // Columns 0 and 2 are skipped and column 1 is the id; columns 3 to 5 are parsed as
            // integers and column 6 as a float, so CurrencySum can hold a fraction such as 0.99.
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            PropsId = int.Parse(columnStrings[index++]);
            PropsSum = int.Parse(columnStrings[index++]);
            CurrencyId = int.Parse(columnStrings[index++]);
            CurrencySum = float.Parse(columnStrings[index++]);
            return true;
        }
    }
}
