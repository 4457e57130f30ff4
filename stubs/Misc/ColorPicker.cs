// Stand-in for the HSV colour picker (ColorPicker): plain stand-in, a component holding the current colour and firing onValueChanged when it changes.
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ColorChangedEvent : UnityEvent<Color>
{
}

/// <summary>The picker's current colour. Setting a different colour (the host does this for a
/// user picking one) fires onValueChanged with it.</summary>
public class ColorPicker : MonoBehaviour
{
    public ColorChangedEvent onValueChanged = new ColorChangedEvent();

    [SerializeField]
    private Color currentColor = new Color(1f, 1f, 1f, 1f);

    public Color CurrentColor
    {
        get { return currentColor; }
        set
        {
            if (value.r == currentColor.r && value.g == currentColor.g && value.b == currentColor.b && value.a == currentColor.a)
            {
                return;
            }
            currentColor = value;
            if (onValueChanged != null)
            {
                onValueChanged.Invoke(currentColor);
            }
        }
    }
}
