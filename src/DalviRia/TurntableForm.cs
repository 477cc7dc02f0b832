/*
 * Runs a prize wheel. On open it loads one data-table row per prize slot, shows each slot's image
 * and amount, and sums the slot rates. Start spends a saved free spin when one remains, and
 * otherwise asks for a video and spins only on success. A spin picks a weighted-random slot and
 * tweens the wheel onto it; when the tween ends it grants the prize and may open a reward popup.
 * The remaining free count is stored in settings, and OnClose clears the slot list and rate total
 * so the next open rebuilds them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;
using DG.Tweening;

namespace DalviRia
{
    public class TurntableData : UIBaseData
    {
        private int goldIndex;
        public int GoldIndex { get => goldIndex; }

        public void SetGoldIndex(int index)
        {
            goldIndex = index;
        }
    }

    public class TurntableForm : UGuiForm
    {
        public Image BGImg;
        public Button CloseBtn;
        public Button StartBtn;
        public Image[] PropImgs;
        public Text[] PropNums;
        /// <summary>
        /// Index i holds data row i + 1, and WinningId indexes this list.
        /// </summary>
        private List<DRTurntable> turntableList = new List<DRTurntable>();
        private int turnNum = 10;
        private float total = 0f;
        /// <summary>
        /// Shown as the denominator of the free-spin counter, for example "(1/2)".
        /// </summary>
        private int freeTurntableTimeTotle = 2;
        private int WinningId;
        private float turnrableDuration = 5f;
        private int currentReminFreeTurntableTime;

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            CloseBtn.AddClickListener(OnCloseBtnClick);
            StartBtn.AddClickListener( OnStartBtnClick);
            for (int i = 0; i < PropImgs.Length; i++)
            {
                // Row ids start at 1, so slot image i shows row i + 1.
                DRTurntable turntable = GetTurntable(i + 1);
                PropImgs[i].sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetPropImgTextureName(turntable.PropsType));
                PropNums[i].text =string.Format("X{0}", turntable.PropSum);
                // Slots of type "None" show their image at native size and hide the amount.
                if(turntable.PropsType== "None")
                {
                    PropImgs[i].SetNativeSize();
                    PropNums[i].gameObject.SetActive(false);
                }
                // total must be the sum over exactly these rows, because GetTurntableRate draws
                // within it; OnClose resets it so reopening does not add the rates twice.
                total += turntable.Rate;
                turntableList.Add(turntable);
            }
            currentReminFreeTurntableTime = GameEntry.Setting.GetInt(SettingKey.TodayFreeTurntableRemainTime);
            UpdateStartBtnShow(currentReminFreeTurntableTime);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            CloseBtn.onClick.RemoveAllListeners();
            StartBtn.onClick.RemoveAllListeners();
            turntableList.Clear();
            total = 0f;
            WinningId = 0;
        }

        private void UpdateStartBtnShow(int todayFreeRemainTime)
        {
            var startText = StartBtn.transform.Find("StartText").GetComponent<Text>();
            var freeTimeNum = StartBtn.transform.Find("FreeTimeNum").GetComponent<Text>();
            var freeVedioImg = StartBtn.transform.Find("VideoImg").GetComponent<Image>();
            var videoTimeNum = StartBtn.transform.Find("VideoTimeNum").GetComponent<Text>();
            if (todayFreeRemainTime > 0)
            {
                startText.gameObject.SetActive(true);
                freeTimeNum.text = string.Format("({0}/{1})",todayFreeRemainTime, freeTurntableTimeTotle);
                freeTimeNum.gameObject.SetActive(true);

                freeVedioImg.gameObject.SetActive(false);
                videoTimeNum.gameObject.SetActive(false);
            }
            else
            {
                videoTimeNum.text = "开始";
                freeVedioImg.gameObject.SetActive(true);
                videoTimeNum.gameObject.SetActive(true);

                startText.gameObject.SetActive(false);
                freeTimeNum.gameObject.SetActive(false);
            }
        }

        private void UseTurntableTime()
        {
            // Only a free spin lowers the saved count, so spins earned by video leave it at 0.
            if (currentReminFreeTurntableTime > 0)
            {
                currentReminFreeTurntableTime--;
                GameEntry.Setting.SetInt(SettingKey.TodayFreeTurntableRemainTime, currentReminFreeTurntableTime);
            }
        }

        private void OnCloseBtnClick()
        {
            GameEntry.SimpleEvent.SendMsg("Continue",false);

            GameEntry.UI.CloseUIForm(UIForm);
        }

        private void OnStartBtnClick()
        {
            if (currentReminFreeTurntableTime > 0)
            {
                StartTurntable();
            }
            else
            {
                // With no free spins left, the wheel spins only if the video reports success;
                // failure does nothing.
                GameEntry.Video.PullVideo(VideoType.SignIn, VideoSuccess, 0, VideoFailure);

            }
        }

        private void VideoSuccess(object obj)
        {
            StartTurntable();
        }

        private void VideoFailure()
        {

        }

        private void StartTurntable()
        {
            UseTurntableTime();
            GameEntry.Task.CompleteTask((int)TaskType.TurnTable);
            // Disabling the Button components blocks a new spin or a close until RotateComplete
            // turns them back on.
            StartBtn.enabled = false;
            CloseBtn.enabled = false;
            // Reset so each spin's absolute target angle lands on the chosen slot, whatever the
            // last spin left.
            BGImg.transform.rotation = Quaternion.identity;
            if (GameDate.TestMustHit)
            {
                // The configured test id is used directly as the list index.
                WinningId = GameDate.TestTurnTableId;
            }
            else
            {

                WinningId = GetTurntableRate(turntableList, total);
            }
            // The int overload excludes 40, so the offset within the slot is 5 to 39 degrees.
            int randomNum = UnityEngine.Random.Range(5, 40);
            // Ten full turns plus 45 degrees per slot index plus the offset: WinningId 3 with
            // offset 20 gives 3600 + 135 + 20 = 3755 degrees.
            Vector3 rotation = new Vector3(0, 0, turnNum * 360 + 45 * WinningId + randomNum);
            // FastBeyond360 makes the tween turn through the full angle instead of taking the
            // shortest path to it.
            BGImg.transform.DORotate(rotation, turnrableDuration, RotateMode.FastBeyond360).OnComplete(() => { RotateComplete(); });

            // Refreshes the button to show the count after this spin was used.
            UpdateStartBtnShow(currentReminFreeTurntableTime);
        }

        private void RotateComplete()
        {
            StartBtn.enabled = true;
            CloseBtn.enabled = true;
            Winning();
        }

        private void Winning()
        {
            ShowChoseTip();
            // A row with PropsId 0 grants nothing, though ShowChoseTip above may already have
            // opened a popup for it.
            if (turntableList[WinningId].PropsId == 0)
            {
                return;
            }
            // Coin, diamond and power go to their own managers; every other prop type is added
            // through PropsChange.
            PropType propType = GameEntry.Props.GetPropsType(turntableList[WinningId].PropsId);
            if (propType == PropType.Coin)
            {
                GameEntry.Coin.AddCoin(turntableList[WinningId].PropSum, false, SoundId.GetGold); ;
            }
            else if (propType == PropType.Diamond)
            {
                GameEntry.Diamond.UpdateDiamond(turntableList[WinningId].PropSum);
            }
            else if (propType == PropType.Power)
            {
                GameEntry.Power.UpdatePower(turntableList[WinningId].PropSum);
            }
            else
            {
                GameEntry.Props.PropsChange(propType, turntableList[WinningId].PropSum);
            }
            SoundExtension.PlaySound(GameEntry.Sound, SoundId.SignIn);

        }
        private void ShowChoseTip()
        {
            // Slot index 0 never opens a reward popup.
            if (WinningId == 0)
            {
                return;
            }
            var data = new GetRewardData();
            data.RewardName = turntableList[WinningId].PropsName;
            data.RewardNum = turntableList[WinningId].PropSum.ToString();
            data.PropTypeName = turntableList[WinningId].PropsType;
            GameEntry.UI.OpenUIForm(UIType.GetRewardForm, data);
        }

        private DRTurntable GetTurntable(int id)
        {
            return GameEntry.DataTable.GetDataTable<DRTurntable>().GetDataRow(id);

        }

        private int GetTurntableRate(List<DRTurntable> dRTurntables, float total)
        {
            // Weighted pick: with rates 10, 30 and 60 (total 100) and r = 35, the running sum
            // reaches 10 and then 40, so index 1 is returned. The float Random.Range can return
            // total itself, which no running sum exceeds; that case and an empty list both return
            // 0.
            float r = UnityEngine.Random.Range(0, total);
            float mount = 0f;

            for (int i = 0; i < dRTurntables.Count; i++)
            {
                mount += dRTurntables[i].Rate;
                if (r < mount)
                {
                    return i;
                }
            }

            return 0;
        }
    }
}
