// Data row of the Scene table (Scene.txt): a scene asset and its background music id (ProcedureChangeScene).
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// One row of scene data; only ParseDataRow sets AssetName and BackgroundMusicId.
    /// </summary>
    public class DRScene : DataRowBase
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
        public int BackgroundMusicId { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            // Columns 0 and 2 are skipped, column 1 is the id, column 3 the asset name and column
            // 4 the music id; int.Parse throws on a non-numeric cell, and the method never returns
            // false.
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            AssetName = columnStrings[index++];
            BackgroundMusicId = int.Parse(columnStrings[index++]);
            return true;
        }
    }
}
