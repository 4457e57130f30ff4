// Stand-in for Unity's engine (UnityEngine.EventSystems): the event system and pointer event data the host hands to IPointer handlers.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;

        // The last event system that was enabled.
        public static EventSystem current
        {
            get { return s_Current; }
            set { s_Current = value; }
        }

        void OnEnable()
        {
            s_Current = this;
        }

        void OnDisable()
        {
            if (ReferenceEquals(s_Current, this))
            {
                s_Current = null;
            }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public InputButton button { get; set; }
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
