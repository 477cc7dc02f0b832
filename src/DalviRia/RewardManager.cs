// The project's own reward manager of a game: treasure chests on the level's coin points, coins dropped by killed viruses.
using System.Collections.Generic;
using UnityEngine;

namespace DalviRia
{
    /// <summary>
    /// Enter resets the state, Start places the chests and opens the drop window, Victory, Fail and
    /// EndlessFail close the window without removing anything, and Leave hides every chest and coin
    /// still tracked.
    /// </summary>
    public class RewardManager
    {
        /// <summary>
        /// NPCManager uses the same group name for its NPCs.
        /// </summary>
        private const string RewardGroup = "reward";
        //宝箱金币数
        private const int ChestCoin = 50;
        //单发药丸击杀金币数
        private const int SingleCoin = 10;
        //强壮病毒、变异病毒金币数
        private const int StrongerCoin = 5;
        private const int VariationCoin = 10;

        private readonly List<int> entityIds = new List<int>();
        /// <summary>
        /// The gate for DropCoin; it is true only from Start until the next Victory, Fail,
        /// EndlessFail or Leave.
        /// </summary>
        private bool isRunning;

        public RewardManager()
        {
            GameBulletinBord.SetRewardManager(this);
        }

        public void Enter()
        {
            entityIds.Clear();
            isRunning = false;
        }

        /// <summary>
        /// 开场特效结束后在金币点放宝箱
        /// </summary>
        public void Start()
        {
            // Set before the coin-point check, so a level with no coin points still drops coins
            // from kills.
            isRunning = true;
            PathInfo pathInfo = GameEntry.Map.LevelPathList[GameEntry.Level.GetCurrLevelName()];
            if (pathInfo.coinList == null)
            {
                return;
            }
            for (int i = 0; i < pathInfo.coinList.Count; i++)
            {
                int id = EntityExtension.GenerateSerialId(GameEntry.Entity);
                TreasureChestData data = new TreasureChestData(id, ChestCoin);
                data.Position = pathInfo.coinList[i];
                GameEntry.Entity.ShowEntity(id, typeof(TreasureChest), AssetUtility.GetEntityAsset("TreasureChest"), RewardGroup, data);
                // The id is recorded right away, and Leave checks GetEntity before hiding, so an
                // entity that was never shown or is already gone is handled.
                entityIds.Add(id);
            }
        }

        public void Update()
        {
        }

        public void Leave()
        {
            isRunning = false;
            for (int i = 0; i < entityIds.Count; i++)
            {
                if (GameEntry.Entity.GetEntity(entityIds[i]) != null)
                {
                    GameEntry.Entity.HideEntity(entityIds[i]);
                }
            }
            entityIds.Clear();
        }

        public void Victory()
        {
            isRunning = false;
        }

        public void Fail()
        {
            isRunning = false;
        }

        public void EndlessFail()
        {
            isRunning = false;
        }

        public void SingleRewardCoin(Vector3 pos)
        {
            DropCoin(pos, SingleCoin);
        }

        public void VirusRewardCoin(BallType ballType, Vector3 pos)
        {
            // A virusVariation drops a 10-coin item and any other BallType a 5-coin item; a
            // single-pill kill through SingleRewardCoin also drops 10.
            DropCoin(pos, ballType == BallType.virusVariation ? VariationCoin : StrongerCoin);
        }

        /// <summary>
        /// 掉落金币，落地后飞向金币栏
        /// </summary>
        private void DropCoin(Vector3 pos, int coin)
        {
            // Outside the running window the drop is skipped without a message, so kills before
            // Start or after the result give no coins.
            if (!isRunning)
            {
                return;
            }
            int id = EntityExtension.GenerateSerialId(GameEntry.Entity);
            ItemData data = new ItemData(id, PropType.Coin, coin);
            data.Position = pos;
            GameEntry.Entity.ShowEntity(id, typeof(Item), AssetUtility.GetEntityAsset("Coin"), RewardGroup, data);
            entityIds.Add(id);
        }
    }
}
