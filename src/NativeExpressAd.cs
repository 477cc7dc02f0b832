// The project's own native-express ad callback: logs the state the native side reports.
using UnityEngine;

public class NativeExpressAd
{
    private static NativeExpressAd nativeExpressAd = null;

    public static NativeExpressAd Instacne()
    {
        if (nativeExpressAd == null)
        {
            nativeExpressAd = new NativeExpressAd();
        }
        return nativeExpressAd;
    }

    public void NativeExpressCallBack(AdCallBackState state)
    {
        Debug.Log("NativeExpress: " + state);
    }
}
