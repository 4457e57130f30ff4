// Stand-in for the HSV colour picker (ColorPicker): plain stand-in, a component holding the current colour and firing onValueChanged when it changes.
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ColorChangedEvent : UnityEvent<Color>
{
}

public class ColorPicker : MonoBehaviour
{
    public ColorChangedEvent onValueChanged = new ColorChangedEvent();

    [SerializeField]
    Color currentColor = Color.white;

    /// <summary>Setting a different colour (the host does, for a user picking one) fires onValueChanged.</summary>
    public Color CurrentColor
    {
        get { return currentColor; }
        set
        {
            if (value.Equals(currentColor)) return;
            currentColor = value;
            onValueChanged.Invoke(value);
        }
    }
}
