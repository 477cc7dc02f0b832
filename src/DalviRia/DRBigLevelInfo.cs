// Data row of the BigLevelInfo table (BigLevelInfo.txt): one process (chapter of the map) and its number of levels.
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class DRBigLevelInfo : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public int LevelLength { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            LevelLength = int.Parse(columnStrings[index++]);
            return true;
        }
    }
}
