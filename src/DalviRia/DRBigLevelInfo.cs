// Data row of the BigLevelInfo table (BigLevelInfo.txt): one process (chapter of the map) and its number of levels.
using GameFramework;
using System.IO;
using System.Text;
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

        public override bool ParseDataRow(GameFrameworkSegment<byte[]> dataRowSegment)
        {
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(dataRowSegment.Source, dataRowSegment.Offset, dataRowSegment.Length, false), Encoding.UTF8))
            {
                m_Id = binaryReader.ReadInt32();
                LevelLength = binaryReader.ReadInt32();
            }
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<Stream> dataRowSegment)
        {
            Log.Warning("Not implemented ParseDataRow(GameFrameworkSegment<Stream>)");
            return false;
        }
    }
}
