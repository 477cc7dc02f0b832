// Stand-in of Unity's Toggle and ToggleGroup: a click flips isOn; a change of isOn calls
// onValueChanged. Toggles of a group are exclusive: one turned on turns the others off, and the
// last one on stays on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public partial class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        [NonSerialized]
        private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged => m_OnValueChanged;
        public ToggleGroup group { get { return m_Group; } set { SetGroup(value, true); } }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            SetGroup(null, false);
            base.OnDisable();
        }

        private void SetGroup(ToggleGroup newGroup, bool setMember)
        {
            if (m_Group != null)
            {
                m_Group.m_Toggles.Remove(this);
            }
            if (setMember)
            {
                m_Group = newGroup;
            }
            if (newGroup != null && IsActive())
            {
                if (!newGroup.m_Toggles.Contains(this))
                {
                    newGroup.m_Toggles.Add(this);
                }
                if (m_IsOn)
                {
                    newGroup.NotifyToggleOn(this, true);
                }
            }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            // This stub has no allowSwitchOff, so a grouped toggle that is the only one on can
            // never be turned off. Unity behaves the same only while allowSwitchOff is left false.
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()
                && (m_IsOn || !m_Group.AnyTogglesOn()))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>
        /// Any pointer button flips it here, whereas Unity's Toggle reacts to the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (MayPress())
            {
                isOn = !isOn;
            }
        }
    }

    public partial class ToggleGroup : UIBehaviour
    {
        [NonSerialized]
        internal List<Toggle> m_Toggles = new List<Toggle>();

        // As Unity does on start: one toggle on at most, and one at least.
        protected virtual void Start()
        {
            Toggle first = m_Toggles.Find(t => t.isOn);
            if (first != null)
            {
                NotifyToggleOn(first, true);
            }
            else if (m_Toggles.Count > 0)
            {
                m_Toggles[0].isOn = true;
            }
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.Set(false, sendCallback);
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }
    }
}
