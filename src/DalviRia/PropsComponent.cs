/*
 * Keeps the player's count of each prop type, saved in settings under the enum name, and applies
 * prop effects. Start loads a count for every PropType value, so lookups by any defined type find
 * an entry afterwards. Buying and using both go through PropsChange, which updates and saves the
 * count, and both then send "BuyProp". Names, descriptions, icons and types come from the DRProps
 * data table, fetched lazily on first access, with a prop type's integer value used as its row id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameFramework;
using GameFramework.Event;
using GameFramework.Sound;
using GameFramework.Entity;
using UnityEngine.UI;
using DG.Tweening;
using GameFramework.DataTable;

namespace DalviRia
{
    /// <summary>
    /// 游戏道具管理组件
    /// </summary>
    public class PropsComponent : UnityGameFramework.Runtime.GameFrameworkComponent
    {
        /// <summary>
        /// Counts per prop type; after Start, this class changes them only through PropsChange.
        /// </summary>
        private Dictionary<PropType, int> holdProps = new Dictionary<PropType, int>();
        //选择的可用的道具列表
        private List<PropType> chosenPropList = new List<PropType>();

        private GameFramework.DataTable.IDataTable<DRProps> propTable;

        #region 属性
        public Dictionary<PropType, int> HoldProps { get => holdProps; }

        public GameFramework.DataTable.IDataTable<DRProps> PropTable
        {
            get
            {
                // Fetched on first access and reused afterwards.
                if (propTable == null)
                {
                    propTable = GameEntry.DataTable.GetDataTable<DRProps>();
                }
                return propTable;
            }

        }

        public List<PropType> ChosenPropList { get => chosenPropList; set => chosenPropList = value; }
        #endregion

        private void Start()
        {
            foreach (PropType propType in Enum.GetValues(typeof(PropType)))
            {
                // The setting key is the enum name, the same key PropsChange writes.
                holdProps[propType] =UnityGameFramework.Runtime.GameEntry.GetComponent<UnityGameFramework.Runtime.SettingComponent>().GetInt(propType.ToString());
            }
        }

        private void OnDestroy()
        {

        }

        /// <summary>
        /// 根据类型获得拥有的数量
        /// </summary>
        /// <param name="propType"></param>
        public int GetPropNum(PropType propType)
        {
            // Plain indexer lookup, valid for every PropType once Start has filled the dictionary.
            return HoldProps[propType];
        }

        #region 购买逻辑处理
        /// <summary>
        /// 购买道具
        /// </summary>
        /// <param name="id"></param>
        public void BuyProp(int id, int addNum)
        {
            // The tip shows the name of row id directly, while the count goes to the type named by
            // that row's PropsType text.
            UIExtension.OpenNormalTip(GameEntry.UI, $"恭喜获得：{GetPropsName((PropType)id)}");
            GameEntry.Sound.PlaySound(SoundId.GetProp, null, null);
            PropsChange(GetPropsType(id), addNum);
            GameEntry.SimpleEvent.SendMsg("BuyProp");
        }

        /// <summary>
        /// 购买道具
        /// </summary>
        /// <param name="propType"></param>
        public void BuyProp(PropType propType, int addNum)
        {
            // Same as the id overload, minus the tip.
            GameEntry.Sound.PlaySound(SoundId.GetProp, null, null);
            PropsChange(propType, addNum);
            GameEntry.SimpleEvent.SendMsg("BuyProp");
        }

        #endregion

        /// <summary>
        /// 使用道具
        /// </summary>
        /// <param name="propType"></param>
        public bool UseProp(PropType propType)
        {
            // A prop is used only when at least one is held; the count drops and is saved before
            // the effect runs.
            if (HoldProps[propType] > 0)
            {
                GameEntry.Sound.PlaySound(SoundId.UseProp, null, null);
                PropsChange(propType, -1);
                switch (propType)
                {
                    case PropType.SameColorElimination:
                        GameBulletinBord.FireManager.ChangeBall(BallType.pillSame);
                        UIExtension.OpenNormalTip(GameEntry.UI, "成功使用同色消除道具卡");
                        break;
                    case PropType.Dye:
                        GameBulletinBord.FireManager.ChangeBall(BallType.pillDye);
                        UIExtension.OpenNormalTip(GameEntry.UI, "成功使用染色道具卡");
                        break;
                    case PropType.Single:
                        GameBulletinBord.FireManager.ChangeBall(BallType.pillSingle);
                        UIExtension.OpenNormalTip(GameEntry.UI, "成功使用乾坤一掷道具卡");
                        break;
                    case PropType.FullScreenSkill:
                        GameBulletinBord.BallManager.FullScreenKill();
                        UIExtension.OpenNormalTip(GameEntry.UI, "成功使用全屏消除道具卡");
                        break;
                    case PropType.Revival:
                        // Revival's only effect here is the Resurgence message.
                        GameEntry.SimpleEvent.SendMsg("Resurgence");
                        UIExtension.OpenNormalTip(GameEntry.UI, "成功使用复活道具卡");
                        break;
                    default:
                        break;
                }
                // Use and purchase both end with the BuyProp message, since both change a count.
                GameEntry.SimpleEvent.SendMsg("BuyProp");
                return true;
            }

            else
            {
                // With none held, nothing is consumed; the shop form opens with argument 3 and
                // false is returned.
                GameEntry.UI.OpenUIForm(UIType.Shop, 3);
                return false;
            }

        }

        #region 根据传参方式的不同获取道具的相关信息
        public string GetPropsName(PropType propType)
        {
            return GetPropsTableAccordingType(propType).PropsName;
        }

        public string GetPropsDescription(PropType propType)
        {
            return GetPropsTableAccordingType(propType).PropsDescription;
        }
        /// <summary>
        /// 根据道具类型获得道具Id
        /// </summary>
        /// <param name="propType"></param>
        /// <returns></returns>
        public DRProps GetPropsTableAccordingType(PropType propType)
        {
            // The enum's integer value is the data table row id.
            return GetPropsTableAccordingId((int)propType);
        }

        /// <summary>
        /// 根据道具Id获得道具Table
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public DRProps GetPropsTableAccordingId(int index)
        {

            return PropTable.GetDataRow(index);
        }

        /// <summary>
        /// 根据道具Id获取对应类型
        /// </summary>
        /// <param name="id"></param>
        public PropType GetPropsType(int id)
        {
            // The row's PropsType text must name a PropType member, since Enum.Parse throws
            // otherwise.
            return (PropType)Enum.Parse(typeof(PropType), GetPropsTableAccordingId(id).PropsType);
        }
        #endregion


        /// <summary>
        /// 更改道具数量
        /// </summary>
        /// <param name="propType"></param>
        public void PropsChange(PropType propType, int sum)
        {
            // sum is negative for use; the new total is saved under the enum name right away, so
            // the next Start reloads it.
            holdProps[propType] += sum;
            GameEntry.Setting.SetInt(propType.ToString(), holdProps[propType]);
        }

        /// <summary>
        /// 获取道具小图标
        /// </summary>
        /// <param name="propId"></param>
        /// <returns></returns>
        public string GetPropSmallIcon(int propId)
        {
            // Icon asset name from the row with this id.
            return GetPropsTableAccordingId(propId).SmallIconAssest;
        }



    }
}
