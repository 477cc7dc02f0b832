// Stand-in of the TT (Pangle) ad SDK's Unity manager that ProcedureManager calls: the phone identifiers it is asked for are empty, the banner is only logged.
using UnityEngine;

public partial class TTAdManager
{
    public static TTAdManager Instance { get; } = new TTAdManager();

    public string GetAdUserId() => "";
    public string GetPhoneIMEI() => "";
    public string GetRomVirtualCode() => "";

    public void AddBannerButtomCenter()
    {
        Debug.Log("TTAdManager: banner at the bottom centre");
    }
}
