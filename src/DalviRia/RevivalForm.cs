/*
 * Offers a revive after a loss, with a ten-second countdown driven by a GameEntry.CD timer. If the
 * countdown runs out or the form is closed, GameOverForm opens. Reviving with a Revival prop or by
 * watching a video both stop the timer first. A failed video restarts the timer with the seconds
 * left, and a Continue event does the same.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class RevivalForm : UGuiForm
    {
        public Text CountdownText;
        public Button GoldRevivalBtn;
        public Button AdsRevivalBtn;
        public Button CloseBtn;
        public Text GoldText;
        public Text AdsText;
        /// <summary>
        /// Holds the seconds left plus one, because SetCountdown decrements before displaying: the
        /// first tick shows 10 and the tenth tick reaches 0.
        /// </summary>
        private int CountdownTime = 11;//10s
        /// <summary>
        /// Id of the running timer, needed to remove it; it is replaced each time the countdown
        /// restarts.
        /// </summary>
        private long CountdownId;

        private string gameId = "YOUR_ADS_GAME_ID";
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            SoundExtension.PlaySound(GameEntry.Sound, SoundId.RevivalUI);
            UIExtension.AddClickListener(GoldRevivalBtn, OnGoldRevivalBtnClick);
            UIExtension.AddClickListener(AdsRevivalBtn, OnAdsRevivalBtnClick);
            UIExtension.AddClickListener(CloseBtn, OnCloseBtnClick);
            // Timer of 10 * 1000 with step 1000 that calls SetCountdown; its id is kept for
            // RemoveCDer.
            CountdownId = GameEntry.CD.AddCDer(10 * 1000, SetCountdown, 1000);
            RegisterEvent();
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Resets the count to 11 and removes the timer, so reopening starts a fresh ten-second
            // countdown.
            CountdownTime = 11;
            GoldRevivalBtn.onClick.RemoveAllListeners();
            AdsRevivalBtn.onClick.RemoveAllListeners();
            GameEntry.CD.RemoveCDer(CountdownId); 
            UnRegisterEvent();
        }

        #region  注册事件
        void RegisterEvent()
        {
            GameEntry.SimpleEvent.AddMsg(EventKeyword.Continue, Continue);
        }
        void UnRegisterEvent()
        {
            GameEntry.SimpleEvent.RemoveAllMsg(EventKeyword.Continue, Continue);
        }

        private void SetCountdown(long time)
        {
            CountdownTime--;
            CountdownText.text = string.Format("倒计时:{0}", CountdownTime.ToString());
            // At 0 the form closes itself and opens GameOverForm. Any value from 1 up plays the
            // countdown tick sound.
            if (CountdownTime == 0)
            {
                CountdownTime = 10;
                GameEntry.UI.CloseUIForm(UIForm);
                OpenGameOverForm();
            }
            else if (CountdownTime >= 1)
            {
                SoundExtension.PlaySound(GameEntry.Sound, SoundId.Countdown);
            }
        }
        #endregion
        #region 
        private void OnCloseBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
            OpenGameOverForm();
        }

        private void OpenGameOverForm()
        {
            GameEntry.UI.OpenUIForm(UIType.GameOverForm, false);
        }
        #endregion
        #region 金币复活
        private void OnGoldRevivalBtnClick()
        {
            // The countdown stops before the prop check; the form only closes when UseProp
            // succeeds.
            GameEntry.CD.RemoveCDer(CountdownId);
            if (GameEntry.Props.UseProp(PropType.Revival))
            {
                GameEntry.UI.CloseUIForm(UIForm);
            }
        }
        #endregion

        void Continue(object obj)
        {
          // Restarts with the seconds still shown, e.g. 6 left gives a 6000 timer ticking every
          // 1000.
          CountdownId =  GameEntry.CD.AddCDer(CountdownTime * 1000, SetCountdown, 1000);
        }

        #region 视频复活
        private void OnAdsRevivalBtnClick()
        {
            GameEntry.CD.RemoveCDer(CountdownId);
            // The timer is removed so the countdown cannot expire while the video plays;
            // VideoSuccessful or VideoFail decides what follows.
            GameEntry.Video.PullVideo(VideoType.Revice,  VideoSuccessful, 0, VideoFail);
        }
        void VideoSuccessful(object obj)
        {
            GameEntry.SimpleEvent.SendMsg(EventKeyword.Resurgence);
            GameEntry.UI.CloseUIForm(UIForm);
        }
        private void VideoFail()
        {
            CountdownId = GameEntry.CD.AddCDer(CountdownTime * 1000, SetCountdown, 1000);
        }
        #endregion
        #region 购买(功能未开发)
        private void BuyCoin()
        {
            Debug.Log("购买金币");
        }
        #endregion
    }
}
