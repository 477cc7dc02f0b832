// Data row of the Illustrate table (Illustrate.txt): one handbook entry, id = IllustrateType + index.
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Needs six columns: the id second, then the path, name and description as the fourth to
    /// sixth. The first and third columns are skipped.
    /// </summary>
    public class DRIllustrate : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string AssestPath { get; private set; }
        public string Name { get; private set; }
        public string Describe { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            // The text cells are stored as they stand, with no parsing, so any text is accepted.
            // Only a row with too few columns throws.
            AssestPath = columnStrings[index++];
            Name = columnStrings[index++];
            Describe = columnStrings[index++];
            return true;
        }
    }
}
