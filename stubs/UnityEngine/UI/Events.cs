// Stand-in for Unity's engine (UnityEngine.Events, UnityEngine.EventSystems): events that call their runtime listeners in order, and the event system and pointer data the host hands to IPointer handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>The runtime listeners (Instantiate does not copy them).</summary>
    [Serializable]
    public class UnityEventBase<TAction> where TAction : Delegate
    {
        [NonSerialized]
        List<TAction> listeners;

        public void AddListener(TAction call) { (listeners ??= new List<TAction>()).Add(call); }

        public void RemoveListener(TAction call) { listeners?.Remove(call); }

        public void RemoveAllListeners() { listeners?.Clear(); }

        protected TAction[] Calls { get { return listeners == null ? new TAction[0] : listeners.ToArray(); } }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (UnityAction call in Calls) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Calls) call(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> call in Calls) call(arg0, arg1, arg2); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>The last event system enabled.</summary>
        public static EventSystem current { get; private set; }

        /// <summary>Host: the UI object under the pointer, if any.</summary>
        public GameObject pointerOver;

        void OnEnable() { current = this; }

        /// <summary>
        /// Reads only the field the host sets, unlike Unity, which asks the current input module.
        /// </summary>
        public bool IsPointerOverGameObject() { return pointerOver != null; }
    }

    public class PointerEventData
    {
        /// <summary>
        /// This constructor ignores its event system argument, and the class holds no pointer data,
        /// unlike Unity's, which keeps the event system and carries position and button fields.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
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
