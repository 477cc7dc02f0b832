// Data row of the Props table (Props.txt): one prop, id = PropType value; PropsType is a PropType name.
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Filled from one tab-separated text row by ParseDataRow; the properties have private setters,
    /// so only this class sets their values.
    /// </summary>
    public class DRProps : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string PropsName { get; private set; }
        public string PropsDescription { get; private set; }
        public string PropsType { get; private set; }
        public string SmallIconAssest { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            // The running index walks the columns: column 0 is skipped, column 1 is the id, column
            // 2 is skipped, and columns 3 to 6 become the four strings in order.
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            PropsName = columnStrings[index++];
            PropsDescription = columnStrings[index++];
            PropsType = columnStrings[index++];
            SmallIconAssest = columnStrings[index++];
            return true;
        }
    }
}
