// The project's own reward-video callback: hands the reward to the waiting caller, or reports the failure.
using System;
using UnityEngine;

public class RewardVideoAd
{
    private static RewardVideoAd rewardVideoAd = null;

    private Action<object> callBack;
    private object obj;

    /// <summary>
    /// Called instead of the reward when the video fails or closes before rewarding.
    /// </summary>
    public Action FailCallBack;

    public static RewardVideoAd Instance()
    {
        if (rewardVideoAd == null)
        {
            rewardVideoAd = new RewardVideoAd();
        }
        return rewardVideoAd;
    }

    public void SetCallBack(Action<object> callBack, object obj)
    {
        this.callBack = callBack;
        this.obj = obj;
    }

    public void RewardVideoCallback(AdCallBackState state)
    {
        Debug.Log("RewardVideo: " + state);
        if (callBack == null)
        {
            return;
        }

        Action<object> reward = callBack;
        Action fail = FailCallBack;
        switch (state)
        {
            case AdCallBackState.Reward:
                callBack = null;
                FailCallBack = null;
                reward(obj);
                break;
            case AdCallBackState.Fail:
            case AdCallBackState.Close:
            case AdCallBackState.VideoErr:
                callBack = null;
                FailCallBack = null;
                if (fail != null)
                {
                    fail();
                }
                break;
        }
    }
}
