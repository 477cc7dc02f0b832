// Data row of the SignPack table (SignPack.txt): the reward of one sign-in day (1-7); PropsId and
// PropsNum are comma lists of equal length ("103,102" and "100,5").
using GameFramework;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace DalviRia
{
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
            PropsId = DataTableExtension.ParseInt32Array(columnStrings[index++]);
            PropsNum = DataTableExtension.ParseInt32Array(columnStrings[index++]);
            Description = columnStrings[index++];
            DoubleDescription = columnStrings[index++];
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<byte[]> dataRowSegment)
        {
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(dataRowSegment.Source, dataRowSegment.Offset, dataRowSegment.Length, false), Encoding.UTF8))
            {
                m_Id = binaryReader.ReadInt32();
                PropsId = ReadInt32Array(binaryReader);
                PropsNum = ReadInt32Array(binaryReader);
                Description = binaryReader.ReadString();
                DoubleDescription = binaryReader.ReadString();
            }
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<Stream> dataRowSegment)
        {
            Log.Warning("Not implemented ParseDataRow(GameFrameworkSegment<Stream>)");
            return false;
        }

        private static int[] ReadInt32Array(BinaryReader binaryReader)
        {
            int[] result = new int[binaryReader.ReadInt32()];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = binaryReader.ReadInt32();
            }
            return result;
        }
    }
}
