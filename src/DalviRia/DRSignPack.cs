// Data row of the SignPack table (SignPack.txt): the reward of one sign-in day (1-7); PropsId and
// PropsNum are comma lists of equal length ("103,102" and "100,5").
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// One row holding two integer arrays and two texts, and only ParseDataRow sets them.
    /// </summary>
    public class DRSignPack : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public int[] PropsId { get; private set; }
        public int[] PropsNum { get; private set; }
        public string Description { get; private set; }
        public string DoubleDescription { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            // ParseInt32Array splits on commas and drops empty pieces, so "103,102" gives [103,
            // 102], "100,,5" gives [100, 5] and an empty cell gives an empty array; a non-numeric
            // piece makes int.Parse throw.
            PropsId = DataTableExtension.ParseInt32Array(columnStrings[index++]);
            PropsNum = DataTableExtension.ParseInt32Array(columnStrings[index++]);
            // After the two arrays, columns 5 and 6 are kept as text, changed only by the quote
            // trimming in SplitDataRow.
            Description = columnStrings[index++];
            DoubleDescription = columnStrings[index++];
            return true;
        }
    }
}
