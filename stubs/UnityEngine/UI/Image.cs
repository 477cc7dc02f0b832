// Stand-in of Unity's Image and RawImage: keep the sprite (texture), fill amount and hit-test
// threshold; SetNativeSize sizes the rect to the sprite.
namespace UnityEngine.UI
{
    public partial class Image : MaskableGraphic
    {
        private Sprite m_Sprite;
        private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public float alphaHitTestMinimumThreshold { get; set; }

        // A placeholder sprite has no size; the rect keeps its own then.
        public virtual void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Sprite == null || rt == null || m_Sprite.rect.width <= 0f || m_Sprite.rect.height <= 0f)
            {
                return;
            }
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = m_Sprite.rect.size;
        }

        // No pixels are kept, so every point inside counts as opaque.
        public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return alphaHitTestMinimumThreshold <= 1f;
        }
    }

    public partial class RawImage : MaskableGraphic
    {
        private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }
}
