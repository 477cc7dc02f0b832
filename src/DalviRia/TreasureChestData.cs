/*
 * Entity data carrying how many coins a treasure chest releases; the value is fixed at
 * construction and read by the chest when it opens.
 */
namespace DalviRia
{
    public class TreasureChestData : EntityData
    {
        /// <summary>
        /// 金币数量
        /// </summary>
        private int coinSum;

        /// <summary>
        /// 金币数量
        /// </summary>
        public int CoinSum
        {
            get
            {
                return coinSum;
            }
        }

        public TreasureChestData(int entityId, int coinSum) : base(entityId)
        {
            this.coinSum = coinSum;
        }
    }
}
