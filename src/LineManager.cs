/*
 * Draws lines and quads with immediate-mode GL after the camera renders. Persistent lines join two
 * Transforms and are kept twice: once in a flat list, and once in an index that files each line
 * under both of its ends. AddLine and RemoveLine keep the list and the index in step, and
 * OnPostRender prunes lines whose Transform was destroyed. Temporary lines and quads are queued by
 * callers during a frame, drawn once in OnPostRender, then cleared. All collections are static and
 * shared, and the static entry points go through one component that is found in the scene or added
 * to the main camera.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LineManager : MonoBehaviour
{
    public Material lineMaterial;
    public Material lineMaterialQuad;
    /// <summary>
    /// Set in OnPostRender to the persistent line count taken before that frame's destroyed lines
    /// are pruned.
    /// </summary>
    public int lineAmount;

    /// <summary>
    /// Every persistent line appears here once, in insertion order. OnPostRender walks it backwards
    /// so that RemoveAt does not skip entries.
    /// </summary>
    public static List<LineConnectionTransform> transformLines = new List<LineConnectionTransform>();
    /// <summary>
    /// Emptied at the end of every OnPostRender, so a caller must add a temporary line again each
    /// frame to keep it visible.
    /// </summary>
    public static List<LineConnectionVector3> temporaryLines = new List<LineConnectionVector3>();
    public static List<Quad> temporaryQuads = new List<Quad>();

    /// <summary>
    ///key: from transform
    ///value: list of transform lines that affect the key transform
    /// </summary>
    public static Dictionary<Transform, List<LineConnectionTransform>> transformLinesDictionary = new Dictionary<Transform, List<LineConnectionTransform>>();

    /// <summary>
    /// Hides both kinds of lines but not the temporary quads, and temporary lines are still
    /// discarded each frame while it is false.
    /// </summary>
    public static bool showLines = true;

    /// <summary>
    /// Once set, the instance getter stops searching for or creating a component while Unity tears
    /// objects down.
    /// </summary>
    public static bool isShuttingDown = false;
    void OnApplicationQuit()
    {
        isShuttingDown = true;
    }

    #region singleton
    static LineManager _instance;
    public static LineManager instance
    {
        get
        {
            // During shutdown a missing instance stays null, so static calls made then get null
            // back instead of spawning a new component.
            if (_instance == null && !isShuttingDown)
            {
                _instance = FindObjectOfType<LineManager>();

                if (!_instance)
                {
                    // Added to the main camera so that Unity calls OnPostRender on it, which needs
                    // a camera tagged MainCamera to exist.
                    _instance = Camera.main.gameObject.AddComponent<LineManager>();
                }
            }

            return _instance;
        }
    }

    void Awake()
    {
        if (isShuttingDown)//there is an error because unity tries to get the instance to destroy it
        {
            return;
        }

        // The first Awake claims the slot unless the getter already filled it. Any later instance
        // destroys its whole GameObject, not just this component.
        if (_instance == null)
        {
            _instance = this;
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }
    }
    #endregion

    static void CreateLineMaterial()
    {
        // Used only when no material was assigned in the inspector. It builds an alpha-blended
        // material from a built-in shader, with culling off and depth writes off, and hides it
        // from the hierarchy and from saving.
        if (!instance.lineMaterial)
        {
            Shader shader = Shader.Find("Hidden/Internal-Colored");
            instance.lineMaterial = new Material(shader);
            instance.lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            instance.lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            instance.lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            instance.lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
            instance.lineMaterial.SetInt("_ZWrite", 0);
        }
    }

    #region temporary line
    public static void AddTemporaryLine(Vector3 _from, Vector3 _to, Color _lineColor, float _widthStart = 0.15f, float _widthEnd = 0.15f)
    {
        // The static form routes through the singleton, so the first call may find or create the
        // component.
        instance.DoAddTemporaryLine(_from, _to, _lineColor, _widthStart, _widthEnd);
    }

    public void DoAddTemporaryLine(Vector3 _from, Vector3 _to, Color _lineColor, float _widthStart = 0.15f, float _widthEnd = 0.15f)
    {
        temporaryLines.Add(new LineConnectionVector3(_from, _to, _lineColor, _widthStart, _widthEnd));
    }
    #endregion

    #region connected lines
    /// <summary>
    /// Add a line connection between two transforms. If one of the transforms move the line will follow
    /// Line will be automatically removed if one of the transform objects are destroyed
    /// </summary>
    public static void AddLine(Transform _from, Transform _to, Color _lineColor, float _yOffset = 0, float _widthStart = 0.15f, float _widthEnd = 0.15f)
    {
        instance.DoAddLine(_from, _to, _lineColor, _yOffset, _widthStart, _widthEnd);
    }

    public void DoAddLine(Transform _from, Transform _to, Color _lineColor, float _yOffset = 0, float _widthStart = 0.15f, float _widthEnd = 0.15f)
    {
        // Only _from's list is checked, which is enough because every line is filed under both of
        // its ends. A pair already joined in either direction, such as B to A when A to B exists,
        // is not added again.
        bool _canAdd = true;
        if (transformLinesDictionary.ContainsKey(_from))
        {
            foreach (LineConnectionTransform _lct in transformLinesDictionary[_from].Where(_lct => (_lct.lineTo == _to || _lct.lineFrom == _to) && (_lct.lineTo == _from || _lct.lineFrom == _from)))
            {
                _canAdd = false;
            }
        }
        if (transformLinesDictionary.ContainsKey(_from))
        {
            foreach (LineConnectionTransform _lct in transformLinesDictionary[_from].Where(_lct => (_lct.lineTo == _to || _lct.lineFrom == _to) && (_lct.lineTo == _from || _lct.lineFrom == _from)))
            {
                _canAdd = false;
            }
        }

        if (_canAdd)
        {
            // Arguments are passed in the constructor's order of widthStart, widthEnd, yOffset,
            // which differs from this method's own parameter order.
            LineConnectionTransform _lct = new LineConnectionTransform(_from, _to, _lineColor, _widthStart, _widthEnd, _yOffset);
            transformLines.Add(_lct);

            // The same object goes into both ends' lists, so removing a line by reference works
            // from either side.
            if (transformLinesDictionary.ContainsKey(_from))
            {
                transformLinesDictionary[_from].Add(_lct);
            }
            else
            {
                transformLinesDictionary.Add(_from, new List<LineConnectionTransform>());
                transformLinesDictionary[_from].Add(_lct);
            }

            if (transformLinesDictionary.ContainsKey(_to))
            {
                transformLinesDictionary[_to].Add(_lct);
            }
            else
            {
                transformLinesDictionary.Add(_to, new List<LineConnectionTransform>());
                transformLinesDictionary[_to].Add(_lct);
            }
        }
    }
    #endregion

    /// <summary>
    /// Removes line connection
    /// </summary>
    public static void RemoveLine(Transform _fromTransform, Transform _toTransform)
    {
        // Finds the line that joins the two Transforms in either direction. It looks first in
        // _fromTransform's list, then in _toTransform's list, and falls back to the flat list when
        // neither index holds it. The line is dropped from each index list where it is found.
        LineConnectionTransform _theLineToRemove = null;

        #region remove from dictionary
        if (transformLinesDictionary.ContainsKey(_fromTransform))
        {
            foreach (LineConnectionTransform lineConnectionTransform in transformLinesDictionary[_fromTransform].Where(_lineConnectionTransform => (_lineConnectionTransform.lineFrom == _fromTransform && _lineConnectionTransform.lineTo == _toTransform) || (_lineConnectionTransform.lineFrom == _toTransform && _lineConnectionTransform.lineTo == _fromTransform)))
            {
                _theLineToRemove = lineConnectionTransform;
            }
            if (_theLineToRemove != null)
            {
                transformLinesDictionary[_fromTransform].Remove(_theLineToRemove);
            }
        }
        // If the second search finds nothing, the line found in the first search is still passed
        // to Remove on this list.
        if (transformLinesDictionary.ContainsKey(_toTransform))
        {
            foreach (LineConnectionTransform _lineConnectionTransform in transformLinesDictionary[_toTransform].Where(_lineConnectionTransform => (_lineConnectionTransform.lineFrom == _fromTransform && _lineConnectionTransform.lineTo == _toTransform) || (_lineConnectionTransform.lineFrom == _toTransform && _lineConnectionTransform.lineTo == _fromTransform)))
            {
                _theLineToRemove = _lineConnectionTransform;
            }
            if (_theLineToRemove != null)
            {
                transformLinesDictionary[_toTransform].Remove(_theLineToRemove);
            }
        }
        if (_theLineToRemove == null)
        {
            foreach (LineConnectionTransform _lineConnectionTransform in transformLines.Where(_lineConnectionTransform => (_lineConnectionTransform.lineFrom == _fromTransform && _lineConnectionTransform.lineTo == _toTransform) || (_lineConnectionTransform.lineFrom == _toTransform && _lineConnectionTransform.lineTo == _fromTransform)))
            {
                _theLineToRemove = _lineConnectionTransform;
            }
        }
        #endregion

        if (_theLineToRemove != null)
        {
            // Walks backwards and removes every entry with the same two ends in either order, not
            // just the found object.
            for (int i = transformLines.Count - 1; i > -1; i--)
            {
                if ((transformLines[i].lineTo == _theLineToRemove.lineTo && transformLines[i].lineFrom == _theLineToRemove.lineFrom) || (transformLines[i].lineTo == _theLineToRemove.lineFrom && transformLines[i].lineFrom == _theLineToRemove.lineTo))//if we have found the line
                {
                    transformLines.RemoveAt(i);
                }
            }
        }
    }
    
    public void OnPostRender()
    {
        // The material is created lazily here because rendering is the first point that needs it.
        CreateLineMaterial();
        lineMaterial.SetPass(0);
        lineAmount = transformLines.Count;

        // Pushes the current matrices, and the matching PopMatrix at the end restores them for
        // later rendering.
        GL.PushMatrix();

        if (transformLines.Count > 0 && showLines)
        {
            // GL.QUADS takes vertices in groups of four, so each branch below must emit exactly
            // four vertices per line.
            GL.Begin(GL.QUADS);
            for (int i = transformLines.Count - 1; i > -1; i--)
            {
                // A line is dead when it or either of its Transforms has been destroyed; Unity's
                // overloaded equality makes a destroyed Transform compare equal to null.
                if (transformLines[i] == null || transformLines[i].lineFrom == null || transformLines[i].lineTo == null)
                {
                    // The dead line leaves the surviving transform's index, and each destroyed
                    // transform's key goes; their other lines are all dead and go in this loop too.
                    if (transformLines[i] != null && transformLines[i].lineFrom != null && transformLinesDictionary.ContainsKey(transformLines[i].lineFrom))
                    {
                        transformLinesDictionary[transformLines[i].lineFrom].Remove(transformLines[i]);
                    }
                    if (transformLines[i] != null && transformLines[i].lineTo != null && transformLinesDictionary.ContainsKey(transformLines[i].lineTo))
                    {
                        transformLinesDictionary[transformLines[i].lineTo].Remove(transformLines[i]);
                    }
                    if (transformLines[i] != null)
                    {
                        if (transformLines[i].lineFrom == null) transformLinesDictionary.Remove(transformLines[i].lineFrom);
                        if (transformLines[i].lineTo == null) transformLinesDictionary.Remove(transformLines[i].lineTo);
                    }
                    transformLines.RemoveAt(i);
                }
                else
                {
                    GL.Color(transformLines[i].lineColor);

                    // Each line becomes a flat ribbon: two copies of the from-to segment pushed
                    // 0.1 to each side in the XZ plane. The four vertices go to-end, from-end on
                    // one side, then from-end, to-end on the other, so they trace the quad's
                    // outline in order.
                    Vector4 first = CreateParallelLine(transformLines[i].lineFrom.position, transformLines[i].lineTo.position, 0.1f);

                    GL.TexCoord(new Vector3(0, 0, 0));
                    // Height comes from each endpoint's own y plus yOffset, so the ribbon slopes
                    // when its two ends sit at different heights.
                    GL.Vertex3(first.z, transformLines[i].lineTo.position.y + transformLines[i].yOffset, first.w);
                    GL.TexCoord(new Vector3(1, 0, 0));
                    GL.Vertex3(first.x, transformLines[i].lineFrom.position.y + transformLines[i].yOffset, first.y);

                    Vector4 second = CreateParallelLine(transformLines[i].lineFrom.position, transformLines[i].lineTo.position, -0.1f);
                    GL.TexCoord(new Vector3(1, 1, 0));
                    GL.Vertex3(second.x, transformLines[i].lineFrom.position.y + transformLines[i].yOffset, second.y);
                    GL.TexCoord(new Vector3(0, 1, 0));
                    GL.Vertex3(second.z, transformLines[i].lineTo.position.y + transformLines[i].yOffset, second.w);
                }
            }
            GL.End();
        }

        if (temporaryLines.Count > 0 && showLines)
        {
            GL.Begin(GL.QUADS);
            // Same ribbon build as for persistent lines, with fixed endpoints and no yOffset.
            for (int i = 0; i < temporaryLines.Count; i++)
            {
                GL.Color(temporaryLines[i].lineColor);

                Vector4 first = CreateParallelLine(temporaryLines[i].lineFrom, temporaryLines[i].lineTo, 0.1f);

                GL.TexCoord(new Vector3(0, 0, 0));
                GL.Vertex3(first.z, temporaryLines[i].lineTo.y, first.w);
                GL.TexCoord(new Vector3(1, 0, 0));
                GL.Vertex3(first.x, temporaryLines[i].lineFrom.y, first.y);

                Vector4 second = CreateParallelLine(temporaryLines[i].lineFrom, temporaryLines[i].lineTo, -0.1f);
                GL.TexCoord(new Vector3(1, 1, 0));
                GL.Vertex3(second.x, temporaryLines[i].lineFrom.y, second.y);
                GL.TexCoord(new Vector3(0, 1, 0));
                GL.Vertex3(second.z, temporaryLines[i].lineTo.y, second.w);
            }
            GL.End();
        }

        // Cleared each frame, drawn or not, so lines added while showLines is false do not pile up.
        temporaryLines.Clear();

        if (temporaryQuads.Count > 0)
        {
            // Without a quad material, the quads are drawn with whichever pass was set last, which
            // is the line material.
            if (lineMaterialQuad != null)
            {
                lineMaterialQuad.SetPass(0);
            }
            GL.Begin(GL.QUADS);
            for (int i = 0; i < temporaryQuads.Count; i++)
            {
                Quad _quad = temporaryQuads[i];
                GL.Color(_quad._color);

                GL.TexCoord(new Vector3(0, 0, 0));
                // Corners are sent in the order 1, 2, 4, 3, so corner4 must sit diagonally
                // opposite corner1 for the quad to be drawn without crossing itself.
                GL.Vertex(temporaryQuads[i].corner1);
                GL.TexCoord(new Vector3(1, 0, 0));
                GL.Vertex(temporaryQuads[i].corner2);
                GL.TexCoord(new Vector3(1, 1, 0));
                GL.Vertex(temporaryQuads[i].corner4);
                GL.TexCoord(new Vector3(0, 1, 0));
                GL.Vertex(temporaryQuads[i].corner3);
            }
            GL.End();

            temporaryQuads.Clear();
        }

        GL.PopMatrix();
    }

    /// <summary>
    /// Shifts the origin-to-target segment sideways by offset, perpendicular to it in the XZ plane.
    /// It returns the shifted origin as (x, y) and the shifted target as (z, w), with y and w
    /// holding world z. Height is ignored here.
    /// </summary>
    private Vector4 CreateParallelLine(Vector3 origin, Vector3 target, float offset)
    {
        Vector4 parallelPoints = new Vector4(0, 0, 0, 0);
        float deltaX = origin.x - target.x;
        float deltaY = origin.z - target.z;
        double length = System.Math.Sqrt(System.Math.Pow(deltaX, 2) + System.Math.Pow(deltaY, 2));

        // Example: origin (0,0,0) and target (4,0,3) with offset 0.1 give deltas of -4 and -3 and
        // a length of 5. Both points then move by (+0.06, -0.08), giving (0.06, -0.08) and (4.06,
        // 2.92), which is exactly 0.1 from the original segment.
        parallelPoints.x = (float)(origin.x - offset * deltaY / length);
        parallelPoints.z = (float)(target.x - offset * deltaY / length);
        parallelPoints.y = (float)(origin.z + offset * deltaX / length);
        parallelPoints.w = (float)(target.z + offset * deltaX / length);

        return parallelPoints;
    }
}
