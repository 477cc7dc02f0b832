/*
 * Extension helpers for the UI layer. They tween CanvasGroup alpha and Slider values frame by
 * frame, capture the screen at end of frame, look up open forms by data-table id, build payloads
 * for tip, choice and pass-level forms, and add button or toggle listeners that play the click
 * sound. OpenUIFormWithBg chains these steps: it captures the screen, stores the texture in a
 * UIBaseData and opens the form, whose UGuiForm.OnOpen puts that texture on its bg material.
 */
using System.Collections;
using UnityEngine;
using UnityGameFramework.Runtime;
using DG.Tweening;
using UnityEngine.UI;
using System;
using Object = UnityEngine.Object;

namespace DalviRia
{
    public static class UIExtension
    {
        //淡入淡出扩展方法
        public static IEnumerator FadeToAlpha(this CanvasGroup canvasGroup, float alpha, float duration)
        {
            //时间
            float time = 0f;
            //记录原始透明度
            float originalAlpha = canvasGroup.alpha;
            //判断时间是否超过duration，如果超过就直接退出
            while (time < duration)
            {
                //把时间加上每帧的事件间隔，进行累加计算
                time += Time.deltaTime;
                // 通过线性插值Mathf.Lerp计算当前透明度
                canvasGroup.alpha = Mathf.Lerp(originalAlpha, alpha, time / duration);
                // Each frame adds deltaTime; e.g. fading from 1 to 0 over 0.5 s at 0.02 s per
                // frame gives alpha 0.96 after the first step.
                yield return new WaitForEndOfFrame();
            }
            // Sets the exact target, which also covers a duration of zero or less where the loop
            // never runs.
            canvasGroup.alpha = alpha;
        }

        /// <summary>
        /// Same scheme as FadeToAlpha for a Slider; Mathf.Lerp clamps its factor, so the last frame
        /// cannot overshoot the target.
        /// </summary>
        public static IEnumerator SmoothValue(this Slider slider, float value, float duration)
        {
            float time = 0f;
            float originalValue = slider.value;

            while (time < duration)
            {
                time += Time.deltaTime;
                slider.value = Mathf.Lerp(originalValue, value, time / duration);
                yield return new WaitForEndOfFrame();
            }
            slider.value = value;
        }

        //开启协程拍照打开界面
        public static IEnumerator CatchScreen(Func<Texture, int> action)
        {
            // ReadPixels reads the current render target, so the wait lets the frame finish
            // rendering before the copy.
            yield return new UnityEngine.WaitForEndOfFrame();
            // A new full-screen texture is made on every call and handed to the callback, which
            // owns it from then on.
            Texture2D p2d = new Texture2D(Screen.width, Screen.height);
            p2d.ReadPixels(new Rect(Vector2.zero, new Vector2(Screen.width, Screen.height)), 0, 0);
            p2d.Apply();
            // The Func overload discards the callback's return value.
            action.Invoke(p2d);
        }

        /// <summary>
        /// Same capture as the overload above, for callbacks without a return value.
        /// </summary>
        public static IEnumerator CatchScreen(Action<Texture> action)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            Texture2D p2d = new Texture2D(Screen.width, Screen.height);
            p2d.ReadPixels(new Rect(Vector2.zero, new Vector2(Screen.width, Screen.height)), 0, 0);
            p2d.Apply();
            action.Invoke(p2d);
        }

        /// <summary>
        /// 是否存在界面。
        /// </summary>
        /// <param name="uiComponent">界面组件。</param>
        /// <param name="uiFormId">界面编号。</param>
        /// <param name="uiGroupName">界面组名称。</param>
        /// <returns>是否存在界面。</returns>
        public static bool HasUIForm(this UIComponent uiComponent, UIFormId uiFormId, string uiGroupName = null)
        {
            // Forwards the enum's numeric value to the int overload.
            return uiComponent.HasUIForm((int)uiFormId, uiGroupName);
        }

        /// <summary>
        /// 是否存在界面。
        /// </summary>
        /// <param name="uiComponent">界面组件。</param>
        /// <param name="uiFormId">界面编号。</param>
        /// <param name="uiGroupName">界面组名称。</param>
        /// <returns>是否存在界面。</returns>
        public static bool HasUIForm(this UIComponent uiComponent, int uiFormId, string uiGroupName = null)
        {
            // Unknown ids give false rather than an exception.
            DRUIForm drUIForm = GameEntry.DataTable.GetDataTable<DRUIForm>().GetDataRow(uiFormId);
            if (drUIForm == null)
            {
                return false;
            }

            // Forms are matched by the name AssetUtility.GetUIFormAsset builds from the row, not
            // by id.
            string uiFormAssetName = AssetUtility.GetUIFormAsset(drUIForm.AssetName);

            // A null or empty group name searches all groups; a named group that does not exist
            // gives false.
            if (string.IsNullOrEmpty(uiGroupName))
            {
                return uiComponent.HasUIForm(uiFormAssetName);
            }

            GameFramework.UI.IUIGroup uiGroup = uiComponent.GetUIGroup(uiGroupName);
            if (uiGroup == null)
            {
                return false;
            }

            return uiGroup.HasUIForm(uiFormAssetName);
        }

        /// <summary>
        /// Enum overload that forwards the numeric value of the id.
        /// </summary>
        public static UGuiForm GetUIForm(this UIComponent uiComponent, UIFormId uiFormId, string uiGroupName = null)
        {
            return uiComponent.GetUIForm((int)uiFormId, uiGroupName);
        }

        /// <summary>
        /// 获取界面。
        /// </summary>
        /// <param name="uiComponent">界面组件。</param>
        /// <param name="uiFormId">界面编号。</param>
        /// <param name="uiGroupName">界面组名称。</param>
        /// <returns>要获取的界面。</returns>
        public static UGuiForm GetUIForm(this UIComponent uiComponent, int uiFormId, string uiGroupName = null)
        {
            DRUIForm drUIForm = GameEntry.DataTable.GetDataTable<DRUIForm>().GetDataRow(uiFormId);
            if (drUIForm == null)
            {
                return null;
            }

            string uiFormAssetName = AssetUtility.GetUIFormAsset(drUIForm.AssetName);

            UnityGameFramework.Runtime.UIForm uiForm = null;

            if (string.IsNullOrEmpty(uiGroupName))
            {
                uiForm = uiComponent.GetUIForm(uiFormAssetName);
                if (uiForm == null)
                {
                    return null;
                }

                // The explicit cast throws if the form's logic is not a UGuiForm.
                return (UGuiForm)uiForm.Logic;
            }

            GameFramework.UI.IUIGroup uiGroup = uiComponent.GetUIGroup(uiGroupName);
            if (uiGroup == null)
            {
                return null;
            }

            uiForm = (UnityGameFramework.Runtime.UIForm)uiGroup.GetUIForm(uiFormAssetName);
            if (uiForm == null)
            {
                return null;
            }

            return (UGuiForm)uiForm.Logic;
        }

        /// <summary>
        /// 关闭界面。
        /// </summary>
        /// <param name="uiComponent">界面组件。</param>
        /// <param name="uiForm">要关闭的界面。</param>
        public static void CloseUIForm(this UIComponent uiComponent, UGuiForm uiForm)
        {
            // Closes the framework UIForm that owns this logic component.
            uiComponent.CloseUIForm(uiForm.UIForm);
        }

        /// <summary>
        /// 打开界面。
        /// </summary>
        /// <param name="uiComponent">界面组件。</param>
        /// <param name="assetName">界面资源名称。</param>
        /// <param name="userData">用户自定义数据。</param>
        public static int? OpenUIForm(this UnityGameFramework.Runtime.UIComponent uiComponent, string assetName, object userData = null)
        {
            // Forwards with the fixed arguments 50 and false and returns that call's result.
            return uiComponent.OpenUIForm(assetName, 50, false, userData);
        }

        /// <summary>
        /// 打开一个带有模糊背景的界面，该界面path的路径有UI/Bg
        /// </summary>
        public static void OpenUIFormWithBg(this UIComponent uiComponent, string assetName, object userData = null)
        {
            // The coroutine runs on the UIComponent, so the screenshot is taken at the end of the
            // current frame, before the new form exists, and the form is opened only after the
            // capture.
            uiComponent.StartCoroutine(UIExtension.CatchScreen((tex) =>
            {
                UIBaseData data;

                // Without userData, a bare UIBaseData is created just to carry the texture;
                // otherwise userData must be a UIBaseData, since the result of the as cast is used
                // directly.
                if (userData == null)
                {
                    data = new UIBaseData();
                    data.SetFuzzyTex(tex);
                }
                else
                {
                    data = userData as UIBaseData;
                    data.SetFuzzyTex(tex);
                }

                // The open call's result becomes the callback's return value.
                return uiComponent.OpenUIForm(assetName, data);
            }));
        }

       
        /// <summary>
        /// 打开简单提示窗口
        /// </summary>
        /// <param name="uiComponent"></param>
        /// <param name="str"></param>
        public static void OpenNormalTip(this UIComponent uiComponent, string str)
        {
            var assetName = AssetUtility.GetUIFormAsset(UIType.NormalTipForm);
            //显示弹窗时关闭当前显示的弹窗
            if (uiComponent.HasUIForm(assetName))
            {
                // An open tip is closed first so the new text replaces it.
                uiComponent.CloseUIForm(uiComponent.GetUIForm(assetName));
            }
            else if (uiComponent.IsLoadingUIForm(assetName))
            {
                // A tip that is still loading is left alone, and this call shows nothing.
                return;
            }


            NormalTipData normalTipData = new NormalTipData();
            // string.Format turns a null str into an empty string.
            normalTipData.Describe = string.Format("{0}", str);
            // Every tip gets the same fixed values: 1.0 for Duration and (0, 500, 0) for BornPos.
            normalTipData.Duration = 1.0f;
            normalTipData.BornPos = new Vector3(0, 500, 0);
            uiComponent.OpenUIForm(UIType.NormalTipForm, normalTipData);
        }
       
        public static void OpenChoseTip(this UIComponent uiComponent, ChoseTipData choseTipData)
        {
            // Opens by the bare form name through the two-argument OpenUIForm above.
            GameEntry.UI.OpenUIForm(UIType.ChoseTipForm, choseTipData);
        }


      
        public static void OpenPassLevelForm(this UIComponent uiComponent,bool isPass)
        {

            PassLevelData passLevel = new PassLevelData();
            // isPass is stored through SetPass before the open call, so it is already set when the
            // data reaches the form.
            passLevel.SetPass(isPass);
            uiComponent.OpenUIForm(UIType.PassLevelForm, passLevel);

        }


        public static void OpenCallBackUIForm(this UIComponent uiComponent, string str, Action success, Action fail)
        {
            ChoseTipData tipData = new ChoseTipData();
            tipData.Content = str;
            // YesNo shows only the left and right buttons; ChoseTipForm.RightBtn runs success and
            // LeftBtn runs fail, each followed by closing the dialog.
            tipData.Type = ChoseTipType.YesNo;
            tipData.Lfunc = fail;
            tipData.Rfunc = success;
            tipData.isNeedTitle = false;
            GameEntry.UI.OpenChoseTip(tipData);
        }

        public static void OpenCallBackUIForm(this UIComponent uiComponent, string str, Action<string> success, string successStr, Action fail)
        {
            ChoseTipData tipData = new ChoseTipData();
            tipData.Content = str;
            tipData.Type = ChoseTipType.YesNo;
            tipData.Lfunc = fail;
            // ChoseTipForm.RightBtn calls R2func with Str, so success receives successStr.
            tipData.R2func = success;
            tipData.Str = successStr;
            tipData.isNeedTitle = false;
            GameEntry.UI.OpenChoseTip(tipData);
        }

        private static bool IsHasUIForm(this UIComponent uiComponent, string assest)
        {
            var assetName = AssetUtility.GetUIFormAsset(assest);
            // True while the form is either open or still loading.
            if (uiComponent.HasUIForm(assetName) || uiComponent.IsLoadingUIForm(assetName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 为按钮组件添加按钮点击播放自带音效的方法
        /// </summary>
        /// <param name="btn">需要添加方法的按钮</param>
        /// <param name="action">按钮要执行的方法</param>
        public static void AddClickListener(this Button btn, System.Action action, bool isPlayAni = true)
        {
            // A null button is ignored.
            if (btn != null)
            {
                // The scale is captured once at registration; later presses shrink from and return
                // to this value.
                Vector3 tempScale = btn.transform.localScale;
                // RemoveAllListeners clears only runtime listeners, so each call replaces what a
                // previous call added, while listeners set up in the Inspector stay.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    if (isPlayAni)
                    {
                        // Animated press: shrink to 80% over 0.06 s (a scale of 1 becomes 0.8).
                        // Only when that tween completes does it scale back, play the click sound
                        // and run the action.
                        btn.transform.DOScale(tempScale * 0.8f, 0.06f).OnComplete(() =>
                        {
                            btn.transform.DOScale(tempScale, 0.06f);
                            GameEntry.Sound.PlaySound(SoundId.BtnClick);
                            action?.Invoke();
                        });
                    }
                    else 
                    {
                        // Without the animation, the sound and action run on the click itself.
                        GameEntry.Sound.PlaySound(SoundId.BtnClick);
                        action?.Invoke();
                    }
                });
            }
        }
        /// <summary>
        /// 为按钮组件添加按钮点击播放自带音效的方法
        /// </summary>
        /// <param name="btn">需要添加方法的按钮</param>
        /// <param name="action">按钮要执行的方法</param>
        /// <param name="para">按钮执行方法需要的参数</param>
        public static void AddClickListener<T>(this Button btn, System.Action<T> action, T para, bool isPlayAni = true)
        {
            if (btn != null)
            {
                Vector3 tempScale = btn.transform.localScale;
                // para is captured at registration, so the action always receives the value passed
                // here, not one read at click time.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    if (isPlayAni)
                    {
                        btn.transform.DOScale(tempScale * 0.8f, 0.06f).OnComplete(() => {
                            btn.transform.DOScale(tempScale, 0.06f);
                            GameEntry.Sound.PlaySound(SoundId.BtnClick);
                            action?.Invoke(para);
                        });
                    }
                    else 
                    {
                        // Unlike the parameterless overload, the non-animated branch also tweens
                        // back to the stored scale.
                        btn.transform.DOScale(tempScale, 0.06f);
                        GameEntry.Sound.PlaySound(SoundId.BtnClick);
                        action?.Invoke(para);
                    }
                });
            }
        }
        /// <summary>
        /// 为按钮组件添加按钮点击播放自带音效的方法
        /// </summary>
        /// <param name="btn">需要添加方法的按钮</param>
        /// <param name="action">按钮要执行的方法</param>
        /// <param name="para1">按钮执行方法需要的参数1</param>
        /// <param name="para2">按钮执行方法需要的参数2</param>
        public static void AddClickListener<T, K>(this Button btn, System.Action<T, K> action, T para1, K para2, bool isPlayAni = true)
        {
            if (btn != null)
            {
                Vector3 tempScale = btn.transform.localScale;
                // Same flow as the single-parameter overload, with both arguments fixed at
                // registration.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    if (isPlayAni)
                    {
                        btn.transform.DOScale(tempScale * 0.8f, 0.06f).OnComplete(() =>
                        {
                            btn.transform.DOScale(tempScale, 0.06f);
                            GameEntry.Sound.PlaySound(SoundId.BtnClick);
                            action?.Invoke(para1, para2);
                        });
                    }
                    else
                    {
                        btn.transform.DOScale(tempScale, 0.06f);
                        GameEntry.Sound.PlaySound(SoundId.BtnClick);
                        action?.Invoke(para1, para2);
                    }
                });
            }
        }
        /// <summary>
        /// 为按钮组件添加按钮点击播放自带音效的方法
        /// </summary>
        /// <param name="btn">需要添加方法的按钮</param>
        /// <param name="action">按钮要执行的方法</param>
        /// <param name="para1">按钮执行方法需要的参数1</param>
        /// <param name="para2">按钮执行方法需要的参数2</param>
        /// <param name="para3">按钮执行方法需要的参数3</param>
        public static void AddClickListener<T, K, M>(this Button btn, System.Action<T, K, M> action, T para1, K para2, M para3, bool isPlayAni = true)
        {
            if (btn != null)
            {
                Vector3 tempScale = btn.transform.localScale;
                // Same flow, with all three arguments fixed at registration.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    if (isPlayAni)
                    {
                        btn.transform.DOScale(tempScale * 0.8f, 0.06f).OnComplete(() =>
                        {
                            btn.transform.DOScale(tempScale, 0.06f);
                            GameEntry.Sound.PlaySound(SoundId.BtnClick);
                            action?.Invoke(para1, para2, para3);
                        });
                    }
                    else 
                    {
                        btn.transform.DOScale(tempScale, 0.06f);
                        GameEntry.Sound.PlaySound(SoundId.BtnClick);
                        action?.Invoke(para1, para2, para3);
                    }
                });
            }
        }

        /// <summary>
        /// 为开关添加监听器
        /// </summary>
        /// <param name="toggle">开关</param>
        /// <param name="action">开关执行的方法</param>
        /// <param name="para">开关执行方法需要的参数</param>
        public static void AddClickListener<T>(this Toggle toggle, System.Action<bool, T> action, T para)
        {
            if (toggle != null)
            {
                // Replaces earlier runtime listeners on this toggle, as the button overloads do.
                toggle.onValueChanged.RemoveAllListeners();
                toggle.onValueChanged.AddListener((isChange) =>
                {
                    // Only a change to on plays the sound and runs the action, so action always
                    // receives true; turning the toggle off does nothing.
                    if (isChange)
                    {
                        GameEntry.Sound.PlaySound(SoundId.BtnClick);
                        action?.Invoke(isChange, para);
                    }
                });
            }
        }
    }
}
