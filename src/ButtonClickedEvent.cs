/*
 * Declares a serializable, parameterless UnityEvent type that components can hold as fields.
 */
using UnityEngine.Events;

[System.Serializable]
public class ButtonClickedEvent : UnityEvent { }
