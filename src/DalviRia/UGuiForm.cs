/*
 * Base class for the game's UGUI forms. OnInit gives each form its own overriding Canvas, a
 * CanvasGroup and a GraphicRaycaster, stretches it, copies the bg material and lowers a top child
 * by the screen cutout. OnOpen then puts the UIBaseData background texture on that copied
 * material, and OnClose clears the data. OnDepthChanged moves every child canvas so the root's
 * sorting order follows the group depth and in-group depth set by the framework.
 */
using System.Collections;
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// UGUI界面基类。
    /// </summary>
    public abstract class UGuiForm : UnityGameFramework.Runtime.UIFormLogic
    {


        /// <summary>
        /// The root canvas's sorting order as authored, read once in OnInit and added back on every
        /// depth change.
        /// </summary>
        public int OriginalDepth { get; private set; }
        public const int DepthFactor = 100;
        static Font s_MainFont = null;
        Canvas m_CachedCanvas = null;
        CanvasGroup m_CanvasGroup = null;
        Material dimMat = null;
        UIBaseData data = null;

        public int Depth
        {
            get
            {
                return m_CachedCanvas.sortingOrder;
            }
        }

        /// <summary>
        /// 关闭自身。
        /// </summary>
        public void Close()
        {
            GameEntry.UI.CloseUIForm(this);
        }

        /// <summary>
        /// 播放UI声音。
        /// </summary>
        /// <param name="uiSoundId">UI声音编号。</param>
        public void PlayUISound(int uiSoundId)
        {
            GameEntry.Sound.PlaySound(uiSoundId);
        }

        /// <summary>
        /// 设置主字体。
        /// </summary>
        /// <param name="mainFont">主字体。</param>
        public static void SetMainFont(Font mainFont)
        {
            // A null font logs an error and keeps the previous main font.
            if (mainFont == null)
            {
                Log.Error("Main font is invalid.");
                return;
            }

            s_MainFont = mainFont;

            GameObject go = new GameObject();
            Text text = go.AddComponent<Text>();
            text.font = mainFont;
            Destroy(go);
        }

        /// <summary>
        /// 界面初始化。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_CachedCanvas = gameObject.GetOrAddComponent<Canvas>();
            m_CachedCanvas.overrideSorting = true;
            // Recorded after overrideSorting is enabled and before any depth change, so it holds
            // the prefab's own order.
            OriginalDepth = m_CachedCanvas.sortingOrder;
            m_CanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
            var rectTransform = GetComponent<RectTransform>();
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.anchoredPosition3D = Vector3.zero;

            gameObject.GetOrAddComponent<GraphicRaycaster>();
            
            Image bg = rectTransform.Find("bg")?.GetComponent<Image>();
            if (bg != null)
            {
                // A copy of the material, so setting its texture in OnOpen changes only this
                // form's background and not the shared asset.
                bg.material = dimMat = Instantiate(bg.material);
            }
            // Runs once per form instance: the top child moves down by root height times
            // CutOutRatio, e.g. 1920 × 0.05 = 96 units.
            if (GameDate.CutOutRatio != 0 && CachedTransform.Find("top") != null)
            {
               var t = GameEntry.UI.InstanceRoot.GetComponent<RectTransform>().rect.height * GameDate.CutOutRatio;
               CachedTransform.Find("top").localPosition -= new Vector3(0, t, 0);
            }
 
        }

        /// <summary>
        /// 界面打开。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            if (userData != null && userData is UIBaseData)
            {
                // data is not reset when userData is not a UIBaseData, so it keeps the previous
                // object, whose texture Clear has already set to null.
                data = userData as UIBaseData;
            }
            if (data != null && data.FuzzyTex != null && dimMat != null)
            {
                dimMat.SetTexture("_MainTex", data.FuzzyTex);
            }
        }

        /// <summary>
        /// 界面关闭。
        /// </summary>
        /// <param name="isShutdown">是否是关闭界面管理器时触发。</param>
        /// <param name="userData">用户自定义数据。</param>
        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            if (data != null)
            {
                data.Clear();
            }
        }

       

        public override void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {

            var oldDepth = Depth;
            base.OnDepthChanged(uiGroupDepth, depthInUIGroup);
            // Example: group depth 2, in-group depth 3, OriginalDepth 5 and a root at 5 give 2000
            // + 300 - 5 + 5 = 2300, putting the root at 2305; a later in-group depth of 4 then
            // adds 100. The root always ends at 1000 × group + 100 × in-group + OriginalDepth, and
            // child canvases keep their offsets from it.
            var deltaDepth = UGuiGroupHelper.DepthFactor * uiGroupDepth + DepthFactor * depthInUIGroup - oldDepth + OriginalDepth;
            // The true argument includes inactive children, and the root canvas itself is in the
            // list.
            Canvas[] canvases = GetComponentsInChildren<Canvas>(true);
            for (int i = 0; i < canvases.Length; i++)
            {
                canvases[i].sortingOrder += deltaDepth;
            }

        }

        IEnumerator CatchScreen()
        {
            yield return new WaitForEndOfFrame();
        }
    }
}
