/*
 * Keeps the player's coin balance and today's coin spending, and saves both to GameEntry.Setting
 * each time they change. It also remembers a screen point that collected coins fly toward. Start
 * must run first: it loads both totals and subscribes to the CoinPos event, and OnDestroy
 * unsubscribes. AddCoin and UseCoin change the balance through the CoinSum setter so the saved
 * value keeps up, then send CoinChange. UseCoin also adds to the daily total, which completes
 * spending tasks once it passes set thresholds.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class CoinComponent : GameFrameworkComponent
    {
        public Camera modelCamera;
        //金币收集处屏幕坐标
        private Vector3 coinCollectScreenPos;

        private int coinId;

        private int coinSum;

        public int CoinSum
        {
            get { return coinSum; }
            // Saving in the setter means every assignment, +=, or -= on CoinSum is written to
            // settings at once.
            set
            {
                coinSum = value;
                GameEntry.Setting.SetInt(SettingKey.CoinSum, coinSum);
            }
        }

        //今日使用的金币数目
        private int todayUseCoin;

        public int TodayUseCoin
        {
            get { return todayUseCoin; }
        }
        
        public void Start()
        {
            // Writes the backing field, not the property, so loading does not save the value
            // straight back.
            coinSum = GameEntry.Setting.GetInt(SettingKey.CoinSum);
            GameEntry.SimpleEvent.AddMsg(UiEvent.CoinPos,CoinPos);
            todayUseCoin = GameEntry.Setting.GetInt(SettingKey.TodayUseCoin);
        }
        
        public void OnDestroy()
        {
            GameEntry.SimpleEvent.RemoveMsg(UiEvent.CoinPos,CoinPos);
        }

        public void UpdateTodayUseCoin(int sum)
        {
            todayUseCoin += sum;
            GameEntry.Setting.SetInt(SettingKey.TodayUseCoin, todayUseCoin);
            
            // A spend that crosses both thresholds completes both tasks. For example, 400 already
            // used plus 700 more gives 1100, so ThousandCoin and FiveHunderdCoin both complete.
            // Every later spend above a threshold calls CompleteTask again.
            if (todayUseCoin >=1000)
            {
                GameEntry.Task.CompleteTask((int)TaskType.ThousandCoin);
                GameEntry.Task.CompleteTask((int)TaskType.FiveHunderdCoin);
            }
            else if (todayUseCoin >=500)
            {
                GameEntry.Task.CompleteTask((int)TaskType.FiveHunderdCoin);
            }
        }

        /// <summary>
        /// 获取金币数目
        /// </summary>
        /// <returns></returns>
        public string GetCoinStr()
        {
            return CoinSum.ToString();
        }

        /// <summary>
        /// 金币增加
        /// </summary>
        /// <param name="num">增加量</param>
        public void AddCoin(int num, bool isPlaySound = false,int soundId=0)
        {
            CoinSum += num;
            GameEntry.SimpleEvent.SendMsg(UiEvent.CoinChange);
            if (isPlaySound)
            {
                GameEntry.Sound.PlaySound(soundId);
            }
        }

        /// <summary>
        /// 金币消耗
        /// </summary>
        /// <param name="num">消耗量</param>
        /// <returns></returns>
        public bool UseCoin(int num)
        {
            // When the balance is short, this shows a tip and returns false, and neither the
            // balance nor the daily total changes.
            if (CoinSum < num)
            {
                GameEntry.UI.OpenNormalTip("金币不足！");
                return false;
            }
            // The daily total is updated before the balance is lowered, and both values are saved.
            UpdateTodayUseCoin(num);
            CoinSum -= num;
            GameEntry.SimpleEvent.SendMsg(UiEvent.CoinChange);
            return true;
        }

        /// <summary>
        ///  记录物品图标在屏幕上的位置
        /// </summary>
        /// <param name="obj"></param>
        private void CoinPos(object obj)
        {
            // The message payload must be a boxed Vector3, or the unboxing throws
            // InvalidCastException. The point is projected with Camera.main, while GetEndPos
            // converts it back with modelCamera.
            Vector3 pos = (Vector3) obj;
            coinCollectScreenPos = Camera.main.WorldToScreenPoint(pos);
        }

        /// <summary>
        /// 获取结束位置
        /// </summary>
        /// <returns></returns>
        public Vector3 GetEndPos(Vector3 startPos)
        {
            Vector3 screenPos = modelCamera.WorldToScreenPoint(startPos);
            // Keeps startPos's depth from the model camera, so the result is at the same distance
            // from that camera as startPos but under the collect point's screen x and y.
            Vector3 endScreenPos = new Vector3(coinCollectScreenPos.x,coinCollectScreenPos.y,screenPos.z);
           return modelCamera.ScreenToWorldPoint(endScreenPos);
        }
    }
}
