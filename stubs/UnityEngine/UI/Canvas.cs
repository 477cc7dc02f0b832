// Stand-in of Unity's Canvas, CanvasGroup and CanvasRenderer: nothing is drawn; they keep their
// settings, which the EventSystem reads to order raycasts (sorting order, render mode and
// camera). A root canvas on screen is sized to the screen.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas : Behaviour
    {
        private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        private int m_SortingOrder;
        private bool m_OverrideSorting;
        private Camera m_Camera;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas c = this;
                for (Canvas p = ParentCanvas(); p != null; p = p.ParentCanvas())
                {
                    c = p;
                }
                return c;
            }
        }

        private void OnEnable()
        {
            FitScreen();
        }

        // A root canvas on screen covers the screen, as Unity keeps it (its rect is the screen's
        // already when its parent is no RectTransform).
        internal void FitScreen()
        {
            RectTransform rt = transform as RectTransform;
            RectTransform parent = rt == null ? null : rt.parent as RectTransform;
            if (parent != null && m_RenderMode != RenderMode.WorldSpace && ParentCanvas() == null)
            {
                rt.sizeDelta = new Vector2(Screen.width, Screen.height) - Vector2.Scale(parent.rect.size, rt.anchorMax - rt.anchorMin);
            }
        }

        // The order it is drawn (and hit) in: its own when root or overriding, else its parent's.
        internal int EffectiveSortingOrder()
        {
            Canvas c = this;
            while (!c.m_OverrideSorting)
            {
                Canvas p = c.ParentCanvas();
                if (p == null)
                {
                    break;
                }
                c = p;
            }
            return c.m_SortingOrder;
        }

        // The camera that sees it: none for an overlay root.
        internal Camera EventCamera()
        {
            Canvas root = rootCanvas;
            return root.m_RenderMode == RenderMode.ScreenSpaceOverlay ? null : root.m_Camera;
        }

        private Canvas ParentCanvas()
        {
            Transform p = transform.parent;
            return p == null ? null : p.GetComponentInParent<Canvas>();
        }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public sealed partial class CanvasRenderer : Component
    {
    }
}
