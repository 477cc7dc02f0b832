/*
 * Seven-day sign-in calendar, saved in settings as a count of signed days plus the date of the
 * last sign-in. OnInit loads the DRSignPack table and builds each day's reward icons once. OnOpen
 * reads the saved state in GetSignInfo, which clears a finished or broken streak and then lets
 * SetSignUI paint each day and bind the two claim buttons. Claiming, either directly or doubled
 * after a video, grants the day's rewards through GetSignReward, saves the new count and date, and
 * closes the form. GetSignInfo and SetSignUI share todayIsSign, which is reset on close so the
 * next open works it out again.
 */
using System;
using GameFramework.DataTable;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class SignInForm : UGuiForm
    {
        public Button CloseBtn;
        public Button ReceiveBtn;
        public Button DoubleBtn;
        public Transform[] dayImgs;

        /// <summary>
        /// Days signed in the current streak, mirrored in SettingKey.SignNumStr and incremented by
        /// each claim.
        /// </summary>
        private int signNum;
        /// <summary>
        /// The current date shifted by GameDate.TestSignNum days; it is used both for date
        /// comparisons and as the saved sign-in time.
        /// </summary>
        private DateTime today;
        private DateTime signTime;
        private bool todayIsSign = false;

        /// <summary>
        /// Loaded in OnInit; rows are looked up by day number, starting at 1.
        /// </summary>
        private IDataTable<DRSignPack> dRSignPacks;
        
        private DRSignPack GetSignPack(int packId)
        {
            return dRSignPacks.GetDataRow(packId);
        }
        
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            dRSignPacks = GameEntry.DataTable.GetDataTable<DRSignPack>();
            // Runs once per form instance, so reward icons are cloned once rather than on every
            // open.
            ShowRewardInfo();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            CloseBtn.AddClickListener(OnCloseBtnClick);
            GetSignInfo();
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            CloseBtn.onClick.RemoveAllListeners();
            todayIsSign = false;
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }


        /// <summary>
        /// 从本地存储获取现有天数
        /// </summary>
        private void GetSignInfo()
        {
            today = DateTime.Now.AddDays(GameDate.TestSignNum);
            signNum = GetSignNum();
            string signTimeStr = GetSignTime();
            // A missing, "0" or empty saved time means there has been no sign-in yet, so the
            // streak starts at day 0.
            if ((signTimeStr == null) || (signTimeStr == "0") || (signTimeStr == ""))
            {
                signNum = 0;
                SetSignUI(signNum);
                return;
            }
            // Parsed back with DateTime.Parse, so the saved text must be in the format that
            // today.ToString() wrote.
            signTime = DateTime.Parse(signTimeStr);
            // Same calendar date means today is already claimed, so the last claimed index,
            // signNum - 1, is painted as signed; for example, signNum 3 gives index 2.
            if (IsOneDay(signTime, today))
            {
                todayIsSign = true;
                SetSignUI(signNum - 1);
            }
            else
            {
                // After any clearing, GetSignNum reads the count from settings again.
                if (NeedClean())
                {
                    PlayerPrefs.DeleteKey(SettingKey.SignNumStr);
                    PlayerPrefs.DeleteKey(SettingKey.SignTimeStr);
                }
                signNum = GetSignNum();
                SetSignUI(signNum);
            }
        }

        /// <summary>
        /// 设置界面视图
        /// </summary>
        /// <param name="daysNum">已签到的天数</param>
        private void SetSignUI(int daysNum)
        {
            // Guards the signNum - 1 case where signNum is 0.
            if (daysNum < 0)
            {
                return;
            }
            // Example with signNum 3, not signed today: indices 0–2 are signed, 3 is current and
            // 4–6 are normal. Index daysNum is skipped by both loops and is set below.
            for (int i = 0; i < daysNum; i++)//已签到的图片视图
            {
                SetSignImg(dayImgs[i], SignDayImgType.Signed);
            }
            // The upper bound of 7 assumes dayImgs has seven entries, and daysNum must stay below
            // 7. NeedClean ensures this by clearing a full streak before it is painted on a later
            // day.
            for (int i = daysNum + 1; i < 7; i++)//未签到的图片
            {
                SetSignImg(dayImgs[i], SignDayImgType.Normal);
            }

            if (!todayIsSign)
            {
                SetSignImg(dayImgs[daysNum], SignDayImgType.Current);//未签到的图片
                // The lambda captures daysNum, so a click claims exactly the day painted as
                // current.
                ReceiveBtnRegister(()=>{OnSigningBtnClick(daysNum,false);});
                DoubleReceiveBtnRegister(()=>{OnSigningBtnClick(daysNum,true);});
            }
            else
            {
                SetSignImg(dayImgs[daysNum], SignDayImgType.Signed);
                ReceiveBtnRegister(()=>{OnSignedBtnClick("今日已签到");});
                DoubleReceiveBtnRegister(()=>{OnSignedBtnClick("今日已签到");});
            }
            
        }
        
        /// <summary>
        /// 显示要领到的奖励
        /// </summary>
        private void ShowRewardInfo()
        {
            for (int i = 0; i < dayImgs.Length; i++) 
            {
                // Each day object needs Reward and Reward/IconImg; the IconImg child acts as a
                // template that is cloned once per prop in that day's pack.
                Transform rewardRoot = dayImgs[i].Find("Reward");
                Transform rewardItem = dayImgs[i].Find("Reward/IconImg");
                DRSignPack signPack = GetSignPack(i + 1);
                // PropsId and PropsNum are read in parallel, so PropsNum needs at least as many
                // entries as PropsId.
                for (int index = 0, len = signPack.PropsId.Length; index < len; index++)
                {
                    Transform iconItem = Instantiate(rewardItem,rewardRoot);
                    iconItem.gameObject.SetActive(true);
                    Image iconImg  = iconItem.GetComponent<Image>();
                    Text sumText = iconItem.Find("IconSumText").GetComponent<Text>();
                    iconImg.sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetTexture(GameEntry.Props.GetPropSmallIcon(signPack.PropsId[index])));
                    sumText.text = "X" + signPack.PropsNum[index].ToString();
                }
            }
        }

        /// <summary>
        /// 设置每一天图片的显示状态
        /// </summary>
        /// <param name="bgImg"></param>
        /// <param name="type"></param>
        private void SetSignImg(Transform bgImg,SignDayImgType type)
        {
            Image normalBg = bgImg.Find("NormalBg").GetComponent<Image>();
            Image CurrentBg = bgImg.Find("CurrentBg").GetComponent<Image>();
            Image signedBg = bgImg.Find("SignedBg").GetComponent<Image>();
            Text dayText = bgImg.Find("DayText").GetComponent<Text>();
            // Exactly one of the three backgrounds is shown; the day label is hidden only in the
            // signed state.
            switch (type)
            {
                case SignDayImgType.Normal:
                    normalBg.gameObject.SetActive(true);
                    CurrentBg.gameObject.SetActive(false);
                    signedBg.gameObject.SetActive(false);
                    dayText.gameObject.SetActive(true);
                    break;
                case SignDayImgType.Current:
                    CurrentBg.gameObject.SetActive(true);
                    normalBg.gameObject.SetActive(false);
                    signedBg.gameObject.SetActive(false);
                    dayText.gameObject.SetActive(true);
                    break;
                case SignDayImgType.Signed:
                    signedBg.gameObject.SetActive(true);
                    normalBg.gameObject.SetActive(false);
                    CurrentBg.gameObject.SetActive(false);
                    dayText.gameObject.SetActive(false);
                    break;

            }
        }

        private void ReceiveBtnRegister(System.Action action)
        {
            // Clearing first leaves a single handler after each call; this matters because
            // SetSignUI and both claim paths rebind the same buttons.
            ReceiveBtn.onClick.RemoveAllListeners();
            ReceiveBtn.AddClickListener(action);
        }
        private void DoubleReceiveBtnRegister(System.Action action)
        {
            DoubleBtn.onClick.RemoveAllListeners();
            DoubleBtn.AddClickListener(action);
        }

        private void OnCloseBtnClick()
        {
            GameEntry.UI.CloseUIForm(this.UIForm);
        }

        /// <summary>
        /// 签到领取
        /// </summary>
        /// <param name="currentDay"></param>
        /// <param name="isDouble"></param>
        private void OnSigningBtnClick(int currentDay, bool isDouble)
        {
            // The doubled path only pulls a video. Rewards and saving happen in
            // DoubleReceiveSuccess, with currentDay passed through as the video's user data.
            if (isDouble)
            {
                GameEntry.Video.PullVideo(VideoType.SignIn, DoubleReceiveSuccess,currentDay,DoubleReceiveFailure);
            }
            else
            {
                // Rebinds the button to the already-signed tip before granting, so a second click
                // before the form closes cannot claim again.
                ReceiveBtnRegister(()=>{OnSignedBtnClick("今日已签到");});
                SetSignImg(dayImgs[currentDay], SignDayImgType.Signed);
                // currentDay is a 0-based index while pack rows start at 1, hence the +1.
                GetSignReward(currentDay+1,false);
                signNum++;
                // Count and date are saved together; GetSignInfo needs both to detect a same-day
                // claim or a broken streak.
                GameEntry.Setting.SetInt(SettingKey.SignNumStr,signNum);
                GameEntry.Setting.SetString(SettingKey.SignTimeStr, today.ToString());
                GameEntry.UI.CloseUIForm(this.UIForm);
            }
        }

        private void DoubleReceiveSuccess(object obj)
        {
            // The boxed int passed to PullVideo is unboxed back into the day index.
            int currentDay = (int) obj;
            DoubleReceiveBtnRegister(()=>{OnSignedBtnClick("今日已签到");});
            SetSignImg(dayImgs[currentDay], SignDayImgType.Signed);
            GetSignReward(currentDay+1,true);
            signNum++;
            GameEntry.Setting.SetInt(SettingKey.SignNumStr,signNum);
            GameEntry.Setting.SetString(SettingKey.SignTimeStr, today.ToString());
            GameEntry.UI.CloseUIForm(this.UIForm);
        }

        private void DoubleReceiveFailure()
        {
            
        }


        /// <summary>
        /// 领取奖励
        /// </summary>
        /// <param name="currentDay"></param>
        /// <param name="isDouble"></param>
        private void GetSignReward(int currentDay,bool isDouble)
        {
            GameEntry.Sound.PlaySound(SoundId.SignIn);
            GameEntry.Task.CompleteTask((int)TaskType.SignIn);
            // The multiplier becomes 2 for a doubled claim, so a PropsNum of 50 grants 100.
            int times = 1;
            if (isDouble)
            {
                times*=2;
            }
            DRSignPack signPack = GetSignPack(currentDay);
            for (int i = 0; i < signPack.PropsId.Length; i++)
            {
                // Coin, power and diamond each go to their own component; every other prop type
                // goes through PropsChange.
                if (GameEntry.Props.GetPropsType(signPack.PropsId[i]) == PropType.Coin)
                {
                    GameEntry.Coin.AddCoin(signPack.PropsNum[i]*times,false,SoundId.GetGold);
                }
                else if (GameEntry.Props.GetPropsType(signPack.PropsId[i]) == PropType.Power)
                {
                    GameEntry.Power.UpdatePower(signPack.PropsNum[i]*times);
                }
                else if (GameEntry.Props.GetPropsType(signPack.PropsId[i]) == PropType.Diamond)
                {
                    GameEntry.Diamond.UpdateDiamond(signPack.PropsNum[i]*times);
                }
                else
                {
                    GameEntry.Props.PropsChange(GameEntry.Props.GetPropsType(signPack.PropsId[i]), signPack.PropsNum[i]*times); //道具类
                }
            }

            // The result dialog shows the row's Description, or DoubleDescription when doubled,
            // followed by a success line.
            ChoseTipData choseTipData = new ChoseTipData();
            choseTipData.Type = ChoseTipType.OKClose;
            if (isDouble)
            {
                choseTipData.Content = string.Format("{0}\n领取成功",signPack.DoubleDescription);
            }
            else
            {
                choseTipData.Content = string.Format("{0}\n领取成功",signPack.Description);
            }
            GameEntry.UI.OpenChoseTip(choseTipData);
        }

        private void ShowTip(string showText)
        {
            GameEntry.UI.OpenNormalTip(showText);
        }

        private void OnSignedBtnClick(string tipInfo)
        {
            GameEntry.UI.OpenNormalTip(tipInfo);
        }

        
        
        #region 时间处理

        private bool IsOneDay(DateTime t1,DateTime t2)
        {
            // Compares calendar dates only; the time of day is ignored.
            return ((t1.Year == t2.Year) && (t1.Month == t2.Month) && (t1.Day == t2.Day));
        }

        /// <summary>
        /// 是否需要清楚签到数据
        /// </summary>
        /// <returns></returns>
        private bool NeedClean()
        {
            // Both dates are cut to midnight before subtracting, and Duration makes the gap
            // non-negative, so a date earlier than the saved one also counts as a gap.
            TimeSpan t1 = new TimeSpan(today.Date.Ticks);
            TimeSpan t2 = new TimeSpan(signTime.Date.Ticks);
            TimeSpan t3 = t1.Subtract(t2).Duration();
            // Also refreshes the signNum field from settings as a side effect.
            signNum = GetSignNum();
            // Clears after a full seven-day cycle or a gap of more than one day. For example, if
            // the last sign-in was on the 10th, today being the 11th keeps the streak, while the
            // 12th clears it.
            if (signNum >= 7 || t3.Days > 1)
            {
                return true;
            }
            return false;
        }

        #endregion

        private int GetSignNum()
        {
            return GameEntry.Setting.GetInt(SettingKey.SignNumStr);
        }

        private string GetSignTime()
        {
            return GameEntry.Setting.GetString(SettingKey.SignTimeStr);
        }
    }
}
