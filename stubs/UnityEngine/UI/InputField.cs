// Stand-in of Unity's InputField and Dropdown: the text typed into the field; the chosen index
// of the dropdown, with onValueChanged on a change (its list of options is not kept).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class InputField : Selectable
    {
        private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public partial class Dropdown : Selectable
    {
        [Serializable]
        public partial class DropdownEvent : UnityEvent<int>
        {
        }

        private int m_Value;

        [NonSerialized]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged => m_OnValueChanged;

        public int value
        {
            get
            {
                return m_Value;
            }
            set
            {
                if (m_Value != value)
                {
                    m_Value = value;
                    m_OnValueChanged.Invoke(value);
                }
            }
        }
    }
}
