/*
 * Energy-refill popup that offers a fixed 20 energy for 20 diamonds, or VideoPower energy for
 * watching a video. Each open refreshes the texts and attaches the button listeners, and each
 * close removes them, so listeners do not pile up across opens. A successful purchase or video
 * updates energy through GameEntry.Power, shows a tip and closes the form. If there are too few
 * diamonds, the player is sent to the shop instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class PowerUIForm : UGuiForm
    {
        public Text DiamondPowerText;
        public Button DiamondPowerBtn;
        
        public Text VideoPowerText;
        public Button VideoPowerBtn;
        public Text RemainVideoTimeText;

        public Button CloseBtn;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Hides the parent of the remaining-video count once at init; the count text itself is
            // still rewritten on every open and after each video.
            RemainVideoTimeText.transform.parent.gameObject.SetActive(false);
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            InitUIInfo();
            RegisterBtn();
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
        }
        
        private void RegisterBtn()
        {
            DiamondPowerBtn.AddClickListener(OnClickDiamondBtn);
            VideoPowerBtn.AddClickListener(OnClickVideoBtn);
            CloseBtn.AddClickListener(OnClickCloseBtn);
        }
        private void UnRegisterBtn()
        {
            DiamondPowerBtn.onClick.RemoveAllListeners();
            VideoPowerBtn.onClick.RemoveAllListeners();
            CloseBtn.onClick.RemoveAllListeners();
        }

        
        /// <summary>
        /// 初始化界面显示
        /// </summary>
        private void InitUIInfo()
        {
            DiamondPowerText.text = "20体力";
            VideoPowerText.text = string.Format("{0}体力", PowerComponent.VideoPower);
            // On a new day the count shows 4 rather than the stored TodayVideoPowerRemainTime.
            if (GameDate.IsNewDay)
            {
                UpdateRemainVideoTimes(4);
            }
            else
            {
                UpdateRemainVideoTimes(GameEntry.Video.TodayVideoPowerRemainTime);
            }
        }

        /// <summary>
        /// 响应关闭按钮
        /// </summary>
        private void OnClickCloseBtn()
        {
            GameEntry.UI.CloseUIForm(this);
        }

        /// <summary>
        /// 响应钻石购买
        /// </summary>
        private void OnClickDiamondBtn()
        {
            // UseDiamond reports whether 20 diamonds were spent; energy is granted only in that
            // case.
            if (GameEntry.Diamond.UseDiamond(20))
            {
                GameEntry.UI.OpenNormalTip("成功购买20体力！");
                GameEntry.Power.UpdatePower(20);
                OnClickCloseBtn();
            }
            else
            {
                // On failure the shop form opens with 1 as its user data.
                GameEntry.UI.OpenUIForm(UIType.Shop,1);
            }
        }

        /// <summary>
        /// 响应视频获取
        /// </summary>
        private void OnClickVideoBtn()
        {
            // 获取体力视频
            GameEntry.Video.PullVideo(VideoType.Power, VideoSuccessful, 0, null);
        }

        /// <summary>
        /// 更新视频次数
        /// </summary>
        /// <param name="sum"></param>
        private void UpdateRemainVideoTimes(int sum)
        {
            RemainVideoTimeText.text = sum.ToString();
        }

        private void VideoSuccessful(object obj)
        {
            // Runs as the video callback. The remaining count is read again after energy is
            // granted, so the label matches what the video component reports at that point.
            GameEntry.Power.UpdatePower(PowerComponent.VideoPower);
            UpdateRemainVideoTimes(GameEntry.Video.TodayVideoPowerRemainTime);
            GameEntry.UI.OpenNormalTip(string.Format("成功获得{0}体力！", PowerComponent.VideoPower));
            OnClickCloseBtn();
        }
        
    }
}
