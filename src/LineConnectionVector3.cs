/*
 * Holds the settings for one line between two fixed world points. The line does not follow any
 * object and is drawn for only one frame.
 */
using UnityEngine;

[System.Serializable]
public class LineConnectionVector3
{
    public Vector3 lineFrom;
    public Vector3 lineTo;//namely target
    public Color lineColor;
    public float widthStart;
    public float widthEnd;

    public LineConnectionVector3(Vector3 _linefrom, Vector3 _lineTo, Color _lineColor, float _widthStart = 0.15f, float _widthEnd = 0.15f)
    {
        lineFrom = _linefrom;
        lineTo = _lineTo;
        lineColor = _lineColor;
        widthStart = _widthStart;
        widthEnd = _widthEnd;
    }
}
