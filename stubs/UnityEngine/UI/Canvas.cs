// Stand-in for Unity's engine (UnityEngine): canvases and canvas groups as plain data.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        [field: SerializeField]
        public bool interactable { get; set; } = true;

        [field: SerializeField]
        public bool blocksRaycasts { get; set; } = true;
    }
}
