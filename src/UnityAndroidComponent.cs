using UnityEngine;
using UnityGameFramework.Runtime;

public class UnityAndroidComponent : GameFrameworkComponent
{

    /// <summary>
    /// Escape or Home asks the native side to confirm quitting.
    /// </summary>
    private void Update()
    {
        // Each press is polled per frame and forwarded.
        if (Input.GetKeyDown(KeyCode.Escape)|| Input.GetKeyDown(KeyCode.Home))
        {
            VIVO.Instance().ConfirmQuit();
        }
    }

    /// <summary>
    /// Decodes a native callback string into an ad type and a callback state. The first two
    /// '_'-separated parts are parsed as integers. A missing '_' throws an index error, and
    /// non-numeric parts make int.Parse throw. Inters and Icon callbacks are accepted but ignored.
    /// </summary>
    public void AndroidToUnity(string str)
    {
        string[] strs = str.Split('_');
        AnroidToUnityType type = (AnroidToUnityType)int.Parse(strs[0]);
        AdCallBackState state = (AdCallBackState)(int.Parse(strs[1]));
        switch (type)
        {
            case AnroidToUnityType.Banner: BannerAd.Instance().BannerAdCallBack(state);break;
            case AnroidToUnityType.NativeExpress: NativeExpressAd.Instacne().NativeExpressCallBack(state);break;
            case AnroidToUnityType.RewardVideo: RewardVideoAd.Instance().RewardVideoCallback(state);break;
            case AnroidToUnityType.Inters:
            case AnroidToUnityType.Icon:break;
            
            default:
                break;
        }
    }
}
