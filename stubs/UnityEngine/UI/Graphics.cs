// Stand-in for Unity's engine (UnityEngine.UI): UI graphics (images and texts) as plain data.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField]
        Color m_Color = new Color(1f, 1f, 1f, 1f);

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                if (rt == null)
                {
                    rt = GetComponent<RectTransform>();
                }
                return rt;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        float m_FillAmount = 1f;

        [field: SerializeField]
        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }
    }

    public class Text : MaskableGraphic
    {
        [field: SerializeField]
        public virtual string text { get; set; } = "";
    }
}
