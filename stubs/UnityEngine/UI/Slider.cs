// Stand-in of Unity's Slider: value kept between 0 and maxValue, onValueChanged on a change;
// pressing or dragging sets the value from the pointer's place along the slider's rect (left to
// right).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public partial class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MaxValue = 1f;
        private float m_Value;

        [NonSerialized]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged => m_OnValueChanged;
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public virtual float value { get { return m_Value; } set { Set(value); } }

        private void Set(float input)
        {
            // The floor is fixed at 0, unlike Unity's Slider, whose minValue can be set.
            float v = Mathf.Clamp(input, 0f, m_MaxValue);
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            UpdateDrag(eventData);
        }

        private void UpdateDrag(PointerEventData eventData)
        {
            RectTransform rt = transform as RectTransform;
            Vector2 local;
            // Unlike Unity, any pointer button moves the value, not only the left one.
            if (!MayPress() || rt == null || rt.rect.width <= 0f
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out local))
            {
                return;
            }
            Set(Mathf.Lerp(0f, m_MaxValue, (local.x - rt.rect.xMin) / rt.rect.width));
        }
    }
}
