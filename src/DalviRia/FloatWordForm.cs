/*
 * Shows either a floating score text or one Good/Great/Perfect image at a screen position, then
 * slides it upward while fading it out and closes the form when the fade ends. OnInit caches the
 * canvas rectangle, and OnOpen takes a FloatWordFormData. OnOpen converts the data's screen point
 * into that rectangle's local space and then picks the text path (TextMove) or the image path
 * (SetWordImg then ImgMove). OnClose restores the images' colour, because the fade leaves their
 * alpha at zero.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
namespace DalviRia
{
    public class FloatWordForm : UGuiForm
    {
        /// <summary>
        /// Rectangle that screen points are mapped into; it is taken from the form's grandparent in
        /// OnInit.
        /// </summary>
        RectTransform CanvaRect;
        /// <summary>
        /// Payload kept from OnOpen so SetWordImg can read Height and Time for the tween.
        /// </summary>
        FloatWordFormData data;
        public Text text;
        public Image GoodImg;
        public Image GreatImg;
        public Image PerfectImg;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The form must sit exactly two levels below the RectTransform used as the mapping
            // space.
            CanvaRect = transform.parent.parent.GetComponent<RectTransform>();
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Without data nothing is positioned or animated.
            if (userData == null)
            {
                return;
            }
            data = userData as FloatWordFormData;
            ResetWordImg();
            if (data.FloatWordType == FloatWordType.Score)
            {
                text.text = data.Word;
                // Resets the alpha that an earlier TextMove faded to 0, so a reused instance
                // becomes visible again.
                text.color = Color.white;
                Vector2 pos;
                // If the conversion fails, the text keeps its previous anchored position.
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(CanvaRect, data.Pos, data.UICamera, out pos))
                    text.rectTransform.anchoredPosition = pos;
                TextMove(data.Height, data.Time);
            }
            else
            {
                Vector2 pos;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(CanvaRect, data.Pos, data.UICamera, out pos))
                {
                    GoodImg.rectTransform.anchoredPosition = pos;
                    GreatImg.rectTransform.anchoredPosition = pos;
                    PerfectImg.rectTransform.anchoredPosition = pos;
                }
                SetWordImg(data.FloatWordType);
            }
        }
        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }
        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // ImgMove fades the image alpha to 0, so it is put back to opaque white here. The
            // score text is reset in OnOpen instead.
            GoodImg.GetComponent<Image>().color = Color.white;
            GreatImg.GetComponent<Image>().color = Color.white;
            PerfectImg.GetComponent<Image>().color = Color.white;
        }
        /// <summary>
        /// Hides all three images and shows only the one matching the type. Any other type leaves
        /// every image hidden and starts no tween.
        /// </summary>
        void SetWordImg(FloatWordType floatWordType)
        {
            ResetWordImg();
            switch (floatWordType)
            {
                case FloatWordType.Good:
                    GoodImg.gameObject.SetActive(true);
                    ImgMove(GoodImg, data.Height, data.Time);
                    break;
                case FloatWordType.Great:
                    GreatImg.gameObject.SetActive(true);
                    ImgMove(GreatImg, data.Height, data.Time);
                    break;
                case FloatWordType.Perfect:
                    PerfectImg.gameObject.SetActive(true);
                    ImgMove(PerfectImg, data.Height, data.Time);
                    break;
            }
        }
        void ResetWordImg()
        {
            GoodImg.gameObject.SetActive(false);
            GreatImg.gameObject.SetActive(false);
            PerfectImg.gameObject.SetActive(false);
        }
        void TextMove(float moveValue, float moveTime)
        {
            // The move is in world units. For example, at y 100 with Height 50 and Time 0.5, the
            // text reaches y 150 in 0.5 s. The fade has the same duration, so the close callback
            // fires as the move ends.
            text.transform.DOMoveY(text.transform.position.y + moveValue, moveTime);
            text.DOFade(0, moveTime).OnComplete(() =>
            {
                GameEntry.UI.CloseUIForm(UIForm);
            });
        }
        void ImgMove(Image img, float moveValue, float moveTime)
        {
            // Same upward move and fade-then-close as TextMove, applied to the chosen image.
            img.transform.DOMoveY(img.transform.position.y + moveValue, moveTime);
            img.DOFade(0, moveTime).OnComplete(() =>
            {
                GameEntry.UI.CloseUIForm(UIForm);
            });
        }
    }
}
