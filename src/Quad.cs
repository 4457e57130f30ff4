using UnityEngine;

/// <summary>
/// A coloured quad that LineManager draws once from temporaryQuads. Corners 1 and 2 lie on one
/// side and 3 and 4 match them on the opposite side.
/// </summary>
public class Quad
{
    public Vector3 corner1;
    public Vector3 corner2;
    public Vector3 corner3;
    public Vector3 corner4;
    public Color _color;

    public Quad(Vector3 _corner1, Vector3 _corner2, Vector3 _corner3, Vector3 _corner4, Color _quadColor)
    {
        corner1 = _corner1;
        corner2 = _corner2;
        corner3 = _corner3;
        corner4 = _corner4;
        _color = _quadColor;
    }
}
