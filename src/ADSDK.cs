/*
 * Ad SDK entry point, held as a lazily created singleton. Init must run first: it builds the sdk
 * root object, adds ADNetwork for remote loads, and adds a child UnityAndroidComponent for native
 * callbacks. Before ads are set up, the code checks whether a privacy consent flag is stored in
 * PlayerPrefs. If it is not, a code-built consent dialog is shown. Accepting stores the flag,
 * initializes ads and runs the caller's callback, while declining quits the app. The remaining
 * methods log and then forward show and hide requests to the native ad singleton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ADSDK
{
    private static ADSDK adSdk = null;//广告SDK单例
    private GameObject sdk;
    private ADNetwork aDNetwork;

    private UnityAndroidComponent unityAndroid;
    /// <summary>
    /// This is not locked, so the first call is expected to come from Unity's main thread.
    /// </summary>
    public static ADSDK Instance()
    {
        if (adSdk == null)
        {
            adSdk = new ADSDK();
        }
        return adSdk;
    }

    private const string PrivacyKey = "privacy";
    public void Init(Action callback = null)
    {
        sdk = new GameObject("sdk");

        aDNetwork = sdk.AddComponent<ADNetwork>();

        unityAndroid = new GameObject("UnityAndroid").AddComponent<UnityAndroidComponent>();
        unityAndroid.transform.SetParent(this.sdk.transform);

        // Needs sdk and aDNetwork, which are assigned above, because the privacy panel uses both.
        InitAdsAfterConsent(callback);
    }

    void InitAdsAfterConsent(Action callback)
    {

        // An empty stored value means consent has never been given. The confirm button writes "1",
        // so later launches take the else branch.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString(PrivacyKey)))
        {
            OpenPrivacyPanel(() =>
            {
                // Ad initialization is deferred until the user accepts, and it runs before the
                // caller's callback.
                VIVO.Instance().InitAd();
                if (callback != null)
                {
                    callback.Invoke();
                }
            });
        }
        else
        {
            VIVO.Instance().InitAd();
            if (callback != null)
            {
                callback.Invoke();
            }
        }


    }
    /// <summary>
    /// 隐私政策界面
    /// </summary>
    /// <param name="action"></param>
    public void OpenPrivacyPanel(Action action)
    {
        // The whole dialog is built in code at runtime. A dimming background and a title sit under
        // the shared SDK canvas. The scroll view and both buttons are children of the title, so
        // destroying bg and title removes everything.
        GameObject sdkCanvas = GetSdkCanvas();
        int h = Screen.height;
        int w = Screen.width;

        Font font = Resources.GetBuiltinResource<Font>("Arial.ttf");

        GameObject bg = new GameObject("bg");
        bg.transform.SetParent(sdkCanvas.transform);
        RectTransform bgR = bg.AddComponent<RectTransform>();
        bgR.anchorMax = new Vector2(1, 1);
        bgR.anchorMin = new Vector2(0, 0);
        bgR.offsetMin = new Vector2(0, 0);
        bgR.offsetMax = new Vector2(0, 0);
        bg.AddComponent<Image>();
        // Black at 80% opacity, stretched over the whole canvas by the zero offsets above.
        bg.GetComponent<Image>().color = new Color(0, 0, 0, 0.8f);


        GameObject title = new GameObject("title");
        title.transform.SetParent(sdkCanvas.transform);

        title.AddComponent<RectTransform>();
        title.AddComponent<Text>();

        Text tt = title.GetComponent<Text>();
        tt.text = "隐私政策协议";
        tt.fontSize = 60;
        tt.font = font;
        tt.alignment = TextAnchor.MiddleCenter;
        tt.horizontalOverflow = HorizontalWrapMode.Overflow;
        tt.verticalOverflow = VerticalWrapMode.Overflow;
        title.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
        title.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
        // The title is anchored to the top centre and dropped 10% of the screen height. On a
        // 1920-pixel-high screen that is 192 pixels down.
        title.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -(h * 0.1f), 0);


        GameObject privacySv = new GameObject("privacySv");
        privacySv.transform.SetParent(title.transform);
        privacySv.AddComponent<RectTransform>();
        privacySv.AddComponent<ScrollRect>();
        // The bottom-centre pivot means the y offset below measures from the scroll view's bottom
        // edge.
        privacySv.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0);
        // Size is set only in portrait. On a 1080x1920 screen it becomes 864x960.
        if (w < h)
            privacySv.GetComponent<RectTransform>().sizeDelta = new Vector2(w * 0.8f, h * 0.5f);
        // Places the scroll view its own height plus 100 below the title. With 960 that gives y =
        // -1060.
        privacySv.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -(privacySv.GetComponent<RectTransform>().sizeDelta.y + 100), 0);

        GameObject viewPort = new GameObject("viewPort");
        viewPort.transform.SetParent(privacySv.transform);
        viewPort.AddComponent<RectTransform>();
        // The Mask clips the text to the viewport, which fills the scroll view.
        viewPort.AddComponent<Mask>();
        viewPort.AddComponent<CanvasRenderer>();
        viewPort.AddComponent<Image>();
        viewPort.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
        viewPort.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
        viewPort.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        viewPort.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

        GameObject des = new GameObject("des");
        des.transform.SetParent(viewPort.transform);
        des.AddComponent<RectTransform>();
        des.AddComponent<CanvasRenderer>();
        des.AddComponent<Text>();
        // Stretched across the width and pinned to the top. The ContentSizeFitter then grows the
        // height to fit the loaded text, which lets it scroll vertically.
        des.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
        des.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        des.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        des.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        des.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
        des.GetComponent<Text>().fontSize = 30;
        des.GetComponent<Text>().lineSpacing = 1.3f;
        des.GetComponent<Text>().font = font;
        des.GetComponent<Text>().color = Color.black;
        des.AddComponent<ContentSizeFitter>();
        des.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        // The policy text arrives asynchronously, so the panel shows an empty body until the
        // download finishes.
        aDNetwork.LoadRequest("https://cdn.example/Privacy/PrivacyPolicy.json", RemoteType.Text, des);

        GameObject confirm = new GameObject("confirm");
        confirm.transform.SetParent(title.transform);
        confirm.AddComponent<RectTransform>();
        confirm.AddComponent<CanvasRenderer>();
        confirm.AddComponent<Image>();
        confirm.AddComponent<Button>();

        // Sits 100 to the right of centre and 100 below the scroll view's offset. With the 1060
        // example that is y = -1160.
        confirm.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(100, privacySv.GetComponent<RectTransform>().anchoredPosition3D.y - 100, 0);
        confirm.GetComponent<Button>().onClick.AddListener(() =>
        {

            // Runs the continuation before tearing the dialog down and recording consent.
            action();
            UnityEngine.Object.Destroy(bg);
            UnityEngine.Object.Destroy(title);
            PlayerPrefs.SetString(PrivacyKey, "1");

        });

        aDNetwork.LoadRequest("https://cdn.example/SDK/SDKImage_1_0/PrivacyRes/confirm.png", RemoteType.Image, confirm, () =>
       {
           // Resizes the button to the downloaded image once it arrives. Until then the button
           // keeps its default size with no sprite.
           confirm.GetComponent<Image>().SetNativeSize();
       });

        GameObject noConfirm = new GameObject("noConfirm");
        noConfirm.transform.SetParent(title.transform);
        noConfirm.AddComponent<RectTransform>();
        noConfirm.AddComponent<CanvasRenderer>();
        noConfirm.AddComponent<Image>();
        noConfirm.AddComponent<Button>();
        noConfirm.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-100, privacySv.GetComponent<RectTransform>().anchoredPosition3D.y - 100, 0);
        noConfirm.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Declining quits without storing anything, so the dialog appears again on the next
            // launch.
            Application.Quit();
        });

        aDNetwork.LoadRequest("https://cdn.example/SDK/SDKImage_1_0/PrivacyRes/noConfirm.png", RemoteType.Image, noConfirm, () =>
        {
            noConfirm.GetComponent<Image>().SetNativeSize();
        });

        // Wired up last, after content and viewport exist. Only vertical scrolling is allowed.
        privacySv.GetComponent<ScrollRect>().content = des.GetComponent<RectTransform>();
        privacySv.GetComponent<ScrollRect>().viewport = viewPort.GetComponent<RectTransform>();
        privacySv.GetComponent<ScrollRect>().horizontal = false;
    }

    public  GameObject GetSdkCanvas()
    {
        GameObject sdkCanvas = null;
        // Reuses the SDKCanvas child if it exists, so repeated panels share one overlay canvas
        // instead of creating duplicates.
        if (!sdk.transform.Find("SDKCanvas"))
        {
            sdkCanvas = new GameObject("SDKCanvas");
            sdkCanvas.transform.SetParent(sdk.transform);
            Canvas canvas = sdkCanvas.AddComponent<Canvas>();

            sdkCanvas.AddComponent<CanvasScaler>();
            sdkCanvas.AddComponent<GraphicRaycaster>();
            // Overlay mode draws over the game without a camera, and the GraphicRaycaster lets its
            // buttons receive clicks.
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }
        else
        {
            sdkCanvas = sdk.transform.Find("SDKCanvas").gameObject;
        }
        return sdkCanvas;
    }


    public void ShowBanner()
    {
        Debug.Log("打开Banner");
        VIVO.Instance().ShowBanner();
    }

    public void HideBanner()
    {
        Debug.Log("隐藏Banner");
        VIVO.Instance().HideBanner();
    }


    public void ShowInters(InterType interType)
    {
        Debug.Log("打开Inters");
        VIVO.Instance().ShowInters(interType);
    }

    public void ShowNativeExpress()
    {
        Debug.Log("打开NativeExpress");
        VIVO.Instance().ShowNativeExpress();
    }

    public void ShowIcon()
    {
        Debug.Log("打开Icon");
        VIVO.Instance().ShowIcon();
    }

    public void HideIcon()
    {
        Debug.Log("隐藏Icon");
        VIVO.Instance().HideIcon();
    }


    public void ShowRewardVideo(Action<object> callBack,object obj)
    {
        Debug.Log("展示激励视频");
        VIVO.Instance().ShowRewardVideo(callBack, obj);
    }
}
