// Stand-in of Unity's ScrollRect: dragging moves the content along the allowed axes, kept inside
// the viewport when it is larger (its normalized position, 0 at the left/bottom and 1 at the
// right/top, clamped to 0..1).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class ScrollRect : UIBehaviour, IDragHandler
    {
        private RectTransform m_Content;
        private RectTransform m_Viewport;
        private bool m_Horizontal = true;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // The view's and the content's extent along an axis, in the view's space.
        private void Extents(int axis, out float viewMin, out float hidden, out float contentMin)
        {
            RectTransform view = ViewRect;
            Rect v = view.rect;
            Rect c = m_Content.rect;
            float a = view.InverseTransformPoint(m_Content.TransformPoint(c.min))[axis];
            float b = view.InverseTransformPoint(m_Content.TransformPoint(c.max))[axis];
            Vector3 min = v.min, size = v.size;
            viewMin = min[axis];
            contentMin = Mathf.Min(a, b);
            hidden = Mathf.Abs(b - a) - size[axis];
        }

        private float GetNormalized(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            float viewMin, hidden, contentMin;
            Extents(axis, out viewMin, out hidden, out contentMin);
            if (hidden <= 0f)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            float viewMin, hidden, contentMin;
            Extents(axis, out viewMin, out hidden, out contentMin);
            Move(axis, viewMin - value * Mathf.Max(hidden, 0f) - contentMin);
        }

        private void Move(int axis, float offset)
        {
            Vector3 p = m_Content.localPosition;
            p[axis] += offset;
            m_Content.localPosition = p;
        }

        /// <summary>
        /// Unlike Unity's ScrollRect, this drag reacts to any pointer button, where Unity uses only
        /// the left one. It also clamps the content at once, where Unity's default elastic movement
        /// lets it overshoot and spring back.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 from, to;
            Vector3 step;
            RectTransform view = ViewRect;
            if (m_Content == null || !IsActive()
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(view, eventData.position - eventData.delta, eventData.pressEventCamera, out from)
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(view, eventData.position, eventData.pressEventCamera, out to))
            {
                return;
            }
            step = to - from;
            // The vertical axis always moves here, since this stub has no vertical switch like
            // Unity's.
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 && !m_Horizontal)
                {
                    continue;
                }
                Move(axis, step[axis]);
                float n = GetNormalized(axis);
                if (n < 0f || n > 1f)
                {
                    SetNormalized(Mathf.Clamp01(n), axis);
                }
            }
        }
    }
}
