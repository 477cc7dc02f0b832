/*
 * Tracks each talent's level and unlock state in settings and applies talent effects to GameDate
 * fields. Each talent's TalentItem is stored under TalentKey plus its id, and the DRTalent data
 * table supplies the value of one level. UnLockTalent opens a row of three talents at level 1.
 * UpgradeTalent spends coins, raises a random unlocked talent that is not yet at full level by one
 * level, and adds one level's value to GameDate. InitTalentData adds Level times value for every
 * talent, so each call stacks on top of the current GameDate values.
 */
using System;
using System.Collections.Generic;
using GameFramework.DataTable;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Stored per talent as an object in settings; readers pass a new instance as the fallback,
    /// which has level 0 and is locked.
    /// </summary>
    public class TalentItem
    {
        public int Level;
        public bool IsUnLock;
        public bool IsFullLevel;
    }

    public class TalentComponent : GameFrameworkComponent
    {
        /// <summary>
        /// A talent that reaches this level is marked full and drops out of the upgrade pool.
        /// </summary>
        private const int TopLevel = 5;
        //天赋升到一级需要500金币
        private const int UpgradeNeedCoin = 500;
        private IDataTable<DRTalent> drTalent;

        public IDataTable<DRTalent> DRTalent
        {
            get
            {
                if (drTalent == null)
                {
                    drTalent = GameEntry.DataTable.GetDataTable<DRTalent>();
                }

                return drTalent;
            }
        }

        /// <summary>
        /// 可提升的天赋id
        /// </summary>
        private List<int> canUpgradeTalentIdList;

        public List<int> CanUpgradeTalentIdList
        {
            get
            {
                // Built once from settings on first access; after that, ReNewCanUpgradeTalent
                // clears and refills the same list.
                if (canUpgradeTalentIdList == null)
                {
                    canUpgradeTalentIdList = new List<int>();
                    var list = DRTalent.GetAllDataRows();
                    for (var i = 0; i < list.Length; i++)
                    {
                        var talentItem =
                            GameEntry.Setting.GetObject<TalentItem>(SettingKey.TalentKey + list[i].Id,
                                new TalentItem());
                        if (!talentItem.IsFullLevel && talentItem.IsUnLock)
                        {
                            canUpgradeTalentIdList.Add(list[i].Id);
                        }
                    }
                }

                return canUpgradeTalentIdList;
            }
            set
            {
                if (canUpgradeTalentIdList == null)
                {
                    canUpgradeTalentIdList = new List<int>();
                }

                canUpgradeTalentIdList = value;
            }
        }

        /// <summary>
        /// 解锁的进度
        /// </summary>
        private int unLockProcess;
        public int UnLockProcess
        {
            get
            {
                unLockProcess = GameEntry.Setting.GetInt(SettingKey.UnLockTalentProcess);
                return unLockProcess;
            }
            set
            {
                unLockProcess = value;
                GameEntry.Setting.SetInt(SettingKey.UnLockTalentProcess, unLockProcess);
            }
        }
        /// <summary>
        /// 当前玩家升级次数
        /// </summary>
        private int upgradeTime;
        public int UpgradeTime
        {
            get { return GameEntry.Setting.GetInt(SettingKey.UpgradeTime); }
            set { upgradeTime = value; 
                GameEntry.Setting.SetInt(SettingKey.UpgradeTime, upgradeTime);
            }
        }
        public void Start()
        {
        }
        


        /// <summary>
        /// 游戏启动时初始化天赋数据
        /// </summary>
        public void InitTalentData()
        {
            var list = DRTalent.GetAllDataRows();
            for (var i = 0; i < list.Length; i++)
            {
                UpgradeTalentValue((TalentType) list[i].Id, true);
            }
        }
        /// <summary>
        /// 解锁一行的天赋
        /// </summary>
        public void UnLockTalent(int process)
        {
            var firstTalentId = 0;
            // Each row unlocks only once: a process at or below the stored progress does nothing,
            // so repeated calls do not reset levels back to 1.
            if (UnLockProcess >= process) { return; }

            // Each row is three consecutive ids: process 2 starts at 104 and saves 104, 105 and
            // 106 as unlocked at level 1.
            switch (process)
            {
                case 1:
                    firstTalentId = 101;
                    break;
                case 2:
                    firstTalentId = 104;
                    break;
                case 3:
                    firstTalentId = 107;
                    break;
            }
            for (var i = firstTalentId; i < firstTalentId + 3; i++)
            {
                SaveTalent(i, new TalentItem { IsUnLock = true, Level = 1 });
            }
            UnLockProcess = process;
            // Rebuilding the pool makes the newly unlocked row available to UpgradeTalent.
            ReNewCanUpgradeTalent();
        }

        public TalentItem GetTalentItem(int talentId)
        {
            return GameEntry.Setting.GetObject<TalentItem>(SettingKey.TalentKey + talentId, new TalentItem());
        }

        public float GetTalentAllValue(TalentType talentType)
        {
            var talentItem = GetTalentItem((int) talentType);
            var talent = GetTalent((int) talentType);
            // Total effect at the current level; for example, level 3 with value 0.1 gives 0.3.
            // Only the initial apply uses it.
            return talentItem.Level * talent.TalentValue;
        }

        public float GetTalentValue(TalentType talentType)
        {
            return GetTalent((int) talentType).TalentValue;
        }

        public DRTalent GetTalent(int talentId)
        {
            return GameEntry.Talent.DRTalent.GetDataRow(talentId);
        }

        private void SaveTalent(int talentId, TalentItem talentItem)
        {
            GameEntry.Setting.SetObject(SettingKey.TalentKey + talentId, talentItem);
        }

        //获取天赋需求金币 随着升级次数增加
        public int GetUpgradeNeedCoin()
        {
            // The cost grows with every upgrade across all talents: after 2 upgrades, the next one
            // costs (2 + 1) * 500 = 1500.
            return (UpgradeTime+1) * UpgradeNeedCoin;
        }

        /// <summary>
        /// 升级天赋
        /// </summary>
        public int UpgradeTalent()
        {
            var talentId = GetUpgradeTalentId();
            if (talentId == -1)
            {
                return -1;
            }
            // Same price as GetUpgradeNeedCoin; if the coins cannot be spent, nothing changes and
            // -1 is returned.
            if (!GameEntry.Coin.UseCoin((UpgradeTime+1) * UpgradeNeedCoin))
            {
                return -1;
            }
            

            // The counter rises before the item changes, so the next price is already higher.
            UpgradeTime++;
            var talentItem = GetTalentItem(talentId);
            talentItem.Level += 1;
            // On reaching TopLevel the item is saved before the rebuild, because
            // ReNewCanUpgradeTalent reads items from settings; without that save, the maxed talent
            // would stay in the pool.
            if (talentItem .Level>= TopLevel)
            {
                talentItem.IsFullLevel = true;
                SaveTalent(talentId,talentItem);
                ReNewCanUpgradeTalent();
            }
            // Adds only one level's value, because the earlier levels were already applied.
            UpgradeTalentValue((TalentType)talentId, false);
            SaveTalent(talentId,talentItem);
            return talentId;
        }
        
        /// <summary>
        /// 随机一个可升级的天赋
        /// </summary>
        /// <returns></returns>
        private int GetUpgradeTalentId()
        {
            if (CanUpgradeTalentIdList.Count == 0)
            {
                return -1;
            }
            // The integer Range excludes its upper bound, so the index always falls inside the
            // non-empty list.
            var index = UnityEngine.Random.Range(0, CanUpgradeTalentIdList.Count);
            return CanUpgradeTalentIdList[index];
        }

        private void ReNewCanUpgradeTalent()
        {
            CanUpgradeTalentIdList.Clear();
            var list = DRTalent.GetAllDataRows();
            for (var i = 0; i < list.Length; i++)
            {
                var talentItem =
                    GameEntry.Setting.GetObject<TalentItem>(SettingKey.TalentKey + list[i].Id, new TalentItem());
                if (!talentItem.IsFullLevel && talentItem.IsUnLock)
                {
                    CanUpgradeTalentIdList.Add(list[i].Id);
                }
            }
        }

        /// <summary>
        /// At init the whole Level * value effect is applied; on an upgrade, only one level's value
        /// is added on top of what GameDate already holds.
        /// </summary>
        private void UpgradeTalentValue(TalentType talentType, bool isInit)
        {
            float talentValue;
            if (isInit)
            {
                talentValue = GetTalentAllValue(talentType);
            }
            else
            {
                talentValue = GetTalentValue(talentType);
            }

            switch (talentType)
            {
                case TalentType.SlowDown:
                    // SlowDown scales ReduceRate instead of adding to it: a rate of 2 with value
                    // 0.1 becomes 2.2.
                    GameDate.ReduceRate += GameDate.ReduceRate * talentValue;
                    break;
                case TalentType.Stop:
                    GameDate.StopTime += talentValue;
                    break;
                case TalentType.Back:
                    GameDate.BackDistance += talentValue;
                    break;
                case TalentType.Quick:
                    GameDate.FireSpeed += talentValue;
                    break;
                case TalentType.Stronger:
                    GameDate.BoomDistance += talentValue;
                    break;
                case TalentType.Accumulate:
                    // Accumulate and Awe lower their GameDate values; Charged and GoodLuck change
                    // nothing here.
                    GameDate.AccumulateTime -= talentValue;
                    break;
                case TalentType.Awe:
                    GameDate.MoveSpeed -= talentValue;
                    break;
                case TalentType.Charged:
                    break;
                case TalentType.GoodLuck:
                    break;
                default:
                    break;
            }
        }
    }
}
