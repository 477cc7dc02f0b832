/// <summary>
/// Lazily created banner singleton that forwards show and hide, by method name, to the native SDK
/// object; its state callback does nothing.
/// </summary>
public class BannerAd
{

    private static BannerAd bannerAd=null;
    public static BannerAd Instance()
    {
        if (bannerAd == null)
            bannerAd = new BannerAd();
        return bannerAd;
    }
    public void ShowBanner()
    {
        VIVO.Instance().VIVOSdk.Call("ShowBanner");
    }

    public void HideBanner()
    {
        VIVO.Instance().VIVOSdk.Call("HideBanner");

    }

    public void BannerAdCallBack(AdCallBackState state)
    {
        
    }

}
