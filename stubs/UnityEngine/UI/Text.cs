// Stand-in of Unity's Text (with the text enums of UnityEngine): keeps the string and its
// settings; nothing is laid out or drawn.
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleCenter = 4
    }

    public enum HorizontalWrapMode
    {
        Overflow = 1
    }

    public enum VerticalWrapMode
    {
        Overflow = 1
    }
}

namespace UnityEngine.UI
{
    public partial class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }
}
