// Stand-in for Unity's engine (UnityEngine.UI): buttons, sliders, input fields and dropdowns holding their values and events.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [field: SerializeField]
        public bool interactable { get; set; } = true;

        // Its own flag and every CanvasGroup above it allow interaction.
        public virtual bool IsInteractable()
        {
            if (!interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [field: SerializeField]
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // A left click on an active, interactable button fires onClick.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!enabled || !gameObject.activeInHierarchy || !IsInteractable())
            {
                return;
            }
            onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        float m_MinValue = 0f;

        [SerializeField]
        float m_MaxValue = 1f;

        [SerializeField]
        bool m_WholeNumbers;

        [SerializeField]
        float m_Value;

        [field: SerializeField]
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; Set(m_Value); }
        }

        // Clamped to minValue..maxValue (rounded with wholeNumbers); a change fires onValueChanged.
        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                v = Mathf.Round(v);
            }
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [System.Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [field: SerializeField]
        public string text { get; set; } = "";

        [field: SerializeField]
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        [field: System.NonSerialized]
        public bool isFocused { get; private set; }

        // Focus (the host types into a focused field).
        public void ActivateInputField()
        {
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            isFocused = false;
        }
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        int m_Value;

        [field: SerializeField]
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        // A change fires onValueChanged.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value)
                {
                    return;
                }
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
