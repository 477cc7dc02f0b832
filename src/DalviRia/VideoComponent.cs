// The project's own reward-video component: a video through ADSDK, the reward handed to the caller.
using System;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class VideoComponent : GameFrameworkComponent
    {
        /// <summary>
        /// 今日剩余的体力视频次数
        /// </summary>
        public int TodayVideoPowerRemainTime
        {
            // Read-only here; within this class only PullVideo lowers it.
            get { return GameEntry.Setting.GetInt(SettingKey.TodayVideoPowerRemainTimes); }
        }

        /// <summary>
        /// 今日看商店视频的次数
        /// </summary>
        public int TodayShopVideoLookSum
        {
            get { return GameEntry.Setting.GetInt(SettingKey.TodayShopVideoSum); }
            set { GameEntry.Setting.SetInt(SettingKey.TodayShopVideoSum, value); }
        }

        /// <summary>
        /// 播放激励视频，获得奖励时回调onSuccess(userData)，失败时回调onFail
        /// </summary>
        public void PullVideo(VideoType videoType, Action<object> onSuccess, object userData, Action onFail)
        {
            // RewardVideoAd calls this on a Fail, Close or VideoErr report. It clears this
            // callback, together with the reward callback, on any of those reports or on Reward.
            RewardVideoAd.Instance().FailCallBack = onFail;
            ADSDK.Instance().ShowRewardVideo(obj =>
            {
                // Only Power videos spend the daily count, and never below 0; the update happens
                // before onSuccess, which therefore sees the lowered count.
                if (videoType == VideoType.Power && TodayVideoPowerRemainTime > 0)
                {
                    GameEntry.Setting.SetInt(SettingKey.TodayVideoPowerRemainTimes, TodayVideoPowerRemainTime - 1);
                }
                onSuccess(obj);
            }, userData);
        }
    }
}
