// Stand-in of Unity's Graphic, MaskableGraphic and VertexHelper: the base of the UI visuals keeps
// its colour, material and raycastTarget; nothing is drawn, so no mesh is ever built. The
// EventSystem raycasts against active graphics with raycastTarget set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;

        private Color m_Color = Color.white;
        private Material m_Material;
        private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultMaterial == null)
                {
                    s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                }
                return s_DefaultMaterial;
            }
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        protected bool useLegacyMeshGeneration { get; set; }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }

        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return true;
        }
    }

    public abstract partial class MaskableGraphic : Graphic
    {
    }

    public partial class VertexHelper
    {
        public void Clear()
        {
        }
    }
}
