// Stand-in of Unity's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer) and ColorUtility: nothing is drawn, each keeps what is set on it.
// Reading `material` gives the renderer its own copy of the material it holds unless that is the copy it made, as Unity does (assigning `material` makes no copy); a renderer with no material answers a blank one.
using System.Globalization;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        private Material m_Material;
        [System.NonSerialized]
        private Material m_Instance;

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
            }
        }

        public Material material
        {
            get
            {
                if (m_Material == null || !ReferenceEquals(m_Material, m_Instance))
                {
                    m_Material = m_Material == null ? new Material((Shader)null) { name = "Default-Material" } : new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Instance = m_Material;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
            }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
    }

    public partial class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public partial class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length));
        }
    }

    public static partial class ColorUtility
    {
        // "#RRGGBB" or "#RRGGBBAA"
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            uint v;
            if (htmlString == null || !htmlString.StartsWith("#") || (htmlString.Length != 7 && htmlString.Length != 9)
                || !uint.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
            {
                return false;
            }
            if (htmlString.Length == 7)
            {
                v = v << 8 | 0xFF;
            }
            color = new Color((v >> 24) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}

namespace UnityEngine.Rendering
{
    // the namespace exists because Ball, GuideComponent and EntityBase import it
    public enum ShadowCastingMode
    {
    }
}
