// Data row of the UIForm table (UIForm.txt): a UI form asset name (UIExtension).
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Maps a form id to its asset name; only ParseDataRow sets the name.
    /// </summary>
    public class DRUIForm : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string AssetName { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            // Columns 0 and 2 are skipped, column 1 is the id and column 3 the asset name; any
            // later columns are ignored.
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            AssetName = columnStrings[index++];
            return true;
        }
    }
}
