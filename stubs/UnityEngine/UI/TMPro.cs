// Stand-in for TextMesh Pro (TMPro), part of the engine's UI: texts, input fields and dropdowns as plain data.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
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

    public class TMP_Dropdown : Selectable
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
