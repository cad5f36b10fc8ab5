// Stand-in for Unity UI's controls (Selectable, Scrollbar, ScrollRect): state and events, no pointer handling.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float m_Value, m_Size = 0.2f;
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        // Clamped to 0..1; a change calls onValueChanged.
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public float size
        {
            get => m_Size;
            set => m_Size = Mathf.Clamp01(value);
        }

        /// <summary>
        /// Read-only here, while Unity's Scrollbar also lets the whole event be replaced through a
        /// setter.
        /// </summary>
        public ScrollEvent onValueChanged
        {
            get => m_OnValueChanged;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
    }
}
