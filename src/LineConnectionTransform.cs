/*
 * Holds the settings for one persistent line between two Transforms. The line's ends follow those
 * Transforms as they move, with yOffset added to each end's height.
 */
using UnityEngine;

[System.Serializable]
public class LineConnectionTransform
{
    public Transform lineFrom;
    public Transform lineTo;//namely target
    public Color lineColor;
    public float yOffset;
    public float widthStart;
    public float widthEnd;

    public LineConnectionTransform(Transform _linefrom, Transform _lineTo, Color _lineColor, float _widthStart = 0.15f, float _widthEnd = 0.15f, float _yOffset = 0)
    {
        lineFrom = _linefrom;
        lineTo = _lineTo;
        lineColor = _lineColor;
        yOffset = _yOffset;
        widthStart = _widthStart;
        widthEnd = _widthEnd;
    }
}
