// Data row of the NovicePack table (NovicePack.txt): the novice gift pack.
using GameFramework;
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class DRNovicePack : DataRowBase
    {
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string Description { get; private set; }
        public int PackPrice { get; private set; }
        public int Coin { get; private set; }
        public int SpecificMedicine { get; private set; }
        public int TurntableCard { get; private set; }
        public int GunCard { get; private set; }
        public int SameColorElimination { get; private set; }

        public override bool ParseDataRow(GameFrameworkSegment<string> dataRowSegment)
        {
            string[] columnStrings = DataTableExtension.SplitDataRow(dataRowSegment);
            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            index++;
            Description = columnStrings[index++];
            PackPrice = int.Parse(columnStrings[index++]);
            Coin = int.Parse(columnStrings[index++]);
            SpecificMedicine = int.Parse(columnStrings[index++]);
            TurntableCard = int.Parse(columnStrings[index++]);
            GunCard = int.Parse(columnStrings[index++]);
            SameColorElimination = int.Parse(columnStrings[index++]);
            return true;
        }

        public override bool ParseDataRow(GameFrameworkSegment<byte[]> dataRowSegment)
        {
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(dataRowSegment.Source, dataRowSegment.Offset, dataRowSegment.Length, false), Encoding.UTF8))
            {
                m_Id = binaryReader.ReadInt32();
                Description = binaryReader.ReadString();
                PackPrice = binaryReader.ReadInt32();
                Coin = binaryReader.ReadInt32();
                SpecificMedicine = binaryReader.ReadInt32();
                TurntableCard = binaryReader.ReadInt32();
                GunCard = binaryReader.ReadInt32();
                SameColorElimination = binaryReader.ReadInt32();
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
