/*
 * Tracks the player's diamond balance and today's diamond spending. Start loads both from
 * GameEntry.Setting, and they are saved again whenever they change. UseDiamond checks the balance,
 * adds the spend to the daily total for task thresholds, subtracts it, and broadcasts
 * DiamondChange. UpdateDiamond adds to the balance and broadcasts the same event.
 */
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class DiamondComponent : GameFrameworkComponent
    {
        private int curDiamond;

        public int CurDiamond
        {
            get { return curDiamond; }
            set
            {
                curDiamond = value;
                // Saving in the setter means every += or -= on CurDiamond is written to settings
                // immediately.
                GameEntry.Setting.SetInt(SettingKey.DiamondSum, curDiamond);
            }
        }

        private int todayUseDiamond;

        public int TodayUseDiamond
        {
            get { return todayUseDiamond; }
        }
        
        public void Start()
        {
            // Assigns the fields directly, so loading does not trigger a save.
            curDiamond = GameEntry.Setting.GetInt(SettingKey.DiamondSum);
            todayUseDiamond = GameEntry.Setting.GetInt(SettingKey.TodayUseDiamond);
        }

        public void OnDestroy()
        {
        }

        public void UpdateTodayUseDiamond(int sum)
        {
            todayUseDiamond += sum;
            GameEntry.Setting.SetInt(SettingKey.TodayUseDiamond, todayUseDiamond);
            
            // A single large spend completes both tasks. For example, going from 0 to 60 completes
            // FiftyDiamond and also TenDiamond.
            if (todayUseDiamond >=50)
            {
                GameEntry.Task.CompleteTask((int)TaskType.FiftyDiamond);
                GameEntry.Task.CompleteTask((int)TaskType.TenDiamond);
            }
            else if (todayUseDiamond >=10)
            {
                GameEntry.Task.CompleteTask((int)TaskType.TenDiamond);
            }
        }

        /// <summary>
        /// 钻石增加
        /// </summary>
        /// <param name="diamond">增加量</param>
        public void UpdateDiamond(int diamond)
        {
            CurDiamond += diamond;
            GameEntry.SimpleEvent.SendMsg(UiEvent.DiamondChange);
        }
        
        /// <summary>
        /// 钻石消耗
        /// </summary>
        /// <param name="diamond">消耗量</param>
        /// <returns></returns>
        public bool UseDiamond(int diamond)
        {
            // When the balance is short, this shows the shop tip and returns false without
            // touching the balance or the daily total.
            if (CurDiamond < diamond)
            {
                GameEntry.UI.OpenNormalTip("钻石不足，请商店购买");
                return false;
            }

            // The daily total is recorded before the balance is reduced.
            UpdateTodayUseDiamond(diamond);
            CurDiamond -= diamond;
            GameEntry.SimpleEvent.SendMsg(UiEvent.DiamondChange);
            return true;
        }
    }
}
