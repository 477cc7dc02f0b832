// Data row of the BuffStore table (BuffStore.txt): one buff of the buff store.
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Reads the id from the second column and the description and price from the fourth and fifth.
    /// The first and third columns are skipped.
    /// </summary>
    public class DRBuffStore : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string BuffDescription { get; private set; }
        public int BuffPrice { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            // Skips the first column; the increment after the id skips the third.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            BuffDescription = columnStrings[index++];
            // int.Parse throws on a price cell that is not an integer.
            BuffPrice = int.Parse(columnStrings[index++]);
            return true;
        }
    }
}
