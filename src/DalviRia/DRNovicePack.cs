// Data row of the NovicePack table (NovicePack.txt): the novice gift pack.
using GameFramework;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Needs ten columns. The first and third are skipped, the id is in the second, and the
    /// description, the price and five item amounts follow in fixed order.
    /// </summary>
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
            // The description is kept as raw text. Every cell after it must be an integer, or
            // int.Parse throws.
            Description = columnStrings[index++];
            PackPrice = int.Parse(columnStrings[index++]);
            // The price is followed by the coin amount and four item counts, each read as a whole
            // number.
            Coin = int.Parse(columnStrings[index++]);
            SpecificMedicine = int.Parse(columnStrings[index++]);
            TurntableCard = int.Parse(columnStrings[index++]);
            GunCard = int.Parse(columnStrings[index++]);
            SameColorElimination = int.Parse(columnStrings[index++]);
            return true;
        }
    }
}
