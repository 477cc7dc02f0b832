// Stand-in of Unity's asset types (TextAsset, Texture, Texture2D, RenderTexture, Sprite, Shader, Material, Font, AudioClip): nothing is drawn or played; they keep what is set on them.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        // the text without a UTF-8 byte order mark
        public string text => new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF');
    }

    public partial class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width => m_Width;
        public virtual int height => m_Height;
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        // stand-in only: not decoded; the size is read from a PNG header (else 0 x 0)
        internal static Texture2D FromPng(byte[] b)
        {
            bool png = b != null && b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
            return new Texture2D(png ? b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19] : 0, png ? b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23] : 0);
        }

        /// <summary>
        /// Nothing is copied here; Unity's ReadPixels reads pixels from the active render target
        /// into this texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Does nothing here; Unity's Apply uploads the changed pixels to the graphics card.
        /// </summary>
        public void Apply()
        {
        }
    }

    public partial class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored; Unity uses it for the bits of the depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public sealed partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    public sealed partial class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader under the name asked for; Unity's Find gives null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        private Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            m_Values = new Dictionary<string, object>(source.m_Values);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        private T Get<T>(string name)
        {
            object v;
            return m_Values.TryGetValue(name, out v) && v is T t ? t : default(T);
        }

        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetInt(string name, int value) => m_Values[name] = value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetVectorArray(string name, Vector4[] values) => m_Values[name] = values.Clone();
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public Vector4 GetVector(string name) => Get<Vector4>(name);

        internal override Object CloneAsset()
        {
            Material m = (Material)base.CloneAsset();
            m.m_Values = new Dictionary<string, object>(m_Values);
            return m;
        }
    }

    public partial class Font : Object
    {
    }

    public sealed partial class AudioClip : Object
    {
    }
}
