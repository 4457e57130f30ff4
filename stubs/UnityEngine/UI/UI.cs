// Stand-in for Unity's engine (UnityEngine.UI): graphics, canvas groups, buttons, sliders, input fields and dropdowns holding their values and events.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        float m_Alpha = 1f;

        public bool interactable = true;
        public bool blocksRaycasts = true;

        /// <summary>Held within 0..1.</summary>
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        [SerializeField]
        float m_FillAmount = 1f;

        public Sprite sprite;

        /// <summary>Held within 0..1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>A click fires onClick unless the button is off or a CanvasGroup above it is not interactable.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return;
            }
            onClick.Invoke();
        }
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField]
        float m_Value;

        public float maxValue = 1f;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Held within 0..maxValue (rounded with wholeNumbers); a change fires onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, 0f, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        /// <summary>Never: the host sets the text and ends the edit in one go.</summary>
        public bool isFocused { get { return false; } }
    }

    public class Dropdown : MonoBehaviour
    {
        [SerializeField]
        int m_Value;

        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        /// <summary>A change fires onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
