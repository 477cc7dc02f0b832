// The project's own bridge to the phone's ad SDK: each call goes to the native object by the same name.
using System;
using UnityEngine;

public class VIVO
{
    private static VIVO vivo = null;

    public AndroidJavaObject VIVOSdk;

    public static VIVO Instance()
    {
        if (vivo == null)
        {
            vivo = new VIVO();
            vivo.VIVOSdk = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        }
        return vivo;
    }

    public void InitAd()
    {
        VIVOSdk.Call("InitAd");
    }

    public void ShowBanner()
    {
        VIVOSdk.Call("ShowBanner");
    }

    public void HideBanner()
    {
        VIVOSdk.Call("HideBanner");
    }

    public void ShowInters(InterType interType)
    {
        VIVOSdk.Call("ShowInters", (int)interType);
    }

    public void ShowNativeExpress()
    {
        VIVOSdk.Call("ShowNativeExpress");
    }

    public void ShowIcon()
    {
        VIVOSdk.Call("ShowIcon");
    }

    public void HideIcon()
    {
        VIVOSdk.Call("HideIcon");
    }

    /// <summary>
    /// The reward reaches callBack(obj) through RewardVideoAd when the native side reports it.
    /// </summary>
    public void ShowRewardVideo(Action<object> callBack, object obj)
    {
        RewardVideoAd.Instance().SetCallBack(callBack, obj);
        VIVOSdk.Call("ShowRewardVideo");
    }

    public void ConfirmQuit()
    {
        VIVOSdk.Call("ConfirmQuit");
    }
}
