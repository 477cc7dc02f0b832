// Data row of the Illustrate table (Illustrate.txt): one handbook entry, id = IllustrateType + index.
using GameFramework;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace DalviRia
{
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
            AssestPath = columnStrings[index++];
            Name = columnStrings[index++];
            Describe = columnStrings[index++];
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<byte[]> dataRowSegment)
        {
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(dataRowSegment.Source, dataRowSegment.Offset, dataRowSegment.Length, false), Encoding.UTF8))
            {
                m_Id = binaryReader.ReadInt32();
                AssestPath = binaryReader.ReadString();
                Name = binaryReader.ReadString();
                Describe = binaryReader.ReadString();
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
