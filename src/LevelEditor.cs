/*
 * Runs an in-scene tile editor: each frame a mouse ray picks a cell on the active tile system, up
 * to four mirrored previews follow it, and a press-and-release paints the marquee rectangle with
 * the current brush at every shown preview. Update does nothing until SetBrush has supplied a
 * brush. Each paint path first asks SaveUndoCommand for a JSON snapshot of the blocks, so
 * UseUndoCommand can pop the newest one and restore the layout from before the last edit.
 * LateUpdate pans the camera apart from painting.
 */
using UnityEngine;
using UnityEngine.UI;
using Rotorz.Tile;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using TMPro;

public class LevelEditor : MonoBehaviour
{
    public Camera editorCamera;
    public RoomTileSystems roomSystem;
    private bool usingbrush1 = true;
    private TileSystem _currentSystem;
    private BrushTypes _usingBrushTypes;

    private Brush _brush;
    /// <summary>
    /// Cell and rotation of the last marquee paint; the -1 values mean nothing has been painted
    /// since the brush was last chosen.
    /// </summary>
    private TileIndex _lastPainted;
    private int _lastPaintedRotation;
    public LayerMask editorFloorLayer;
    Vector3 originalPos;
    Quaternion originalRotation;
    public bool symX;
    public bool symY;
    public bool symReverse;
    TileIndex index;
    int currentRotation;
    private LevelSerializer mapSerializer;
    private float lastTimeIndexed;
    /// <summary>
    /// Set in Awake; brush buttons reach the editor through it.
    /// </summary>
    public static LevelEditor instance;
    [HideInInspector]
    public List<string> undoQueue = new List<string>();
    public string persistedJsonData;
    TileIndex originalMarqueePosition;
    private bool marqueeMode = true;
    public UnityEngine.Mesh VisualPreview;
    public UnityEngine.Mesh VisualPreviewRotate;
    bool doingMarquee = true;
    [HideInInspector]
    public bool usingOrientedBrush;
    [HideInInspector]
    public float lastTimeUndoSaved;
    [HideInInspector]
    public float lastTimeUndoUsed;

    [HideInInspector]
    public EventSystem eventSystem;
    private LineRenderer lR;

    private void Awake()
    {
        editorCamera = Camera.main;
        roomSystem = FindObjectOfType<RoomTileSystems>();
        mapSerializer = FindObjectOfType<LevelSerializer>();
        instance = this;

        if(eventSystem == null)
        { 
            eventSystem = FindObjectOfType<EventSystem>();
        }

        // Without a LevelSerializer the previews, their line renderers and lR are left unset.
        if (mapSerializer == null)
            return;


        // The previews must exist before line renderers can be added to them below.
        CreateVisualHelpers();

        positionShowerLineRenderers = new LineRenderer[4];
        for (int i = 0; i < positionShower.Length; i++)
        {
            positionShowerLineRenderers[i] = positionShower[i].gameObject.AddComponent<LineRenderer>();
        }

        // Update draws preview 0's marquee outline with this object's own LineRenderer, not the
        // one added to its preview.
        lR = GetComponent<LineRenderer>();
    }

    private void Start()
    {
        // Backdating the last hit makes the cell count as stale until the first raycast lands on
        // the floor.
        lastTimeIndexed = Time.time - 0.3f;

        if (roomSystem == null) 
        {
            roomSystem = FindObjectOfType<RoomTileSystems>();
        }
        _currentSystem = roomSystem.blockSystem;
        _usingBrushTypes = BrushTypes.Block;
        _lastPainted = new TileIndex(-1, -1);
        _lastPaintedRotation = -1;
        // Backdating past the 0.15-second gate lets the next call store the starting layout as the
        // first snapshot; setting lastTimeUndoUsed to now then holds undo off for 0.25 seconds.
        lastTimeUndoSaved = Time.time - 1f;
        SaveUndoCommand();
        lastTimeUndoUsed = Time.time;
    }

    private void CreateVisualHelpers()
    {
        GameObject parent =  new GameObject();
        parent.name = "Visual Helpers";

        for (int i = 0; i < positionShower.Length; i++)
        {
            GameObject _positionShower = new GameObject();
            _positionShower.name = "PosShower" + i;
            _positionShower.transform.SetParent(parent.transform);
            MeshFilter mf = _positionShower.AddComponent<MeshFilter>();
            MeshRenderer mr = _positionShower.AddComponent<MeshRenderer>();

            mf.mesh = VisualPreview;
            mr.sharedMaterial = Resources.Load<Material>("previewMat");
            positionShower[i] = _positionShower.transform;
            _positionShower.SetActive(false);
        }
    }

    public void ClearUndoCommands() 
    {
        undoQueue.Clear();
    }

    /// <summary>
    /// At most one snapshot is taken per 0.15 seconds, so a burst of edits shares the snapshot from
    /// before the first of them; a 51st entry pushes out the oldest.
    /// </summary>
    public void SaveUndoCommand()
    {
        if (Get.IntervalElapsedSince(lastTimeUndoSaved, 0.15f) && LevelSerializer.instance != null)
        {
            lastTimeUndoSaved = Time.time;
            string u = LevelSerializer.instance.SerializeBlocksToJSON();
            undoQueue.Add(u);
            if (undoQueue.Count > 50)
                undoQueue.RemoveAt(0);
        }
    }

    public bool CanUseUndoCommand()
    {
        return undoQueue.Count > 0;
    }

    /// <summary>
    /// Pops the newest snapshot and rebuilds the blocks of roomSystem from it; because snapshots
    /// are taken before each paint, this restores the layout from before the last edit. A call
    /// within 0.25 seconds of the previous undo does nothing and leaves the queue untouched.
    /// </summary>
    public void UseUndoCommand()
    {
        if (CanUseUndoCommand() && LevelSerializer.instance != null
            && undoQueue.Count > 0 && Get.IntervalElapsedSince(lastTimeUndoUsed, 0.25f))
        {
            lastTimeUndoUsed = Time.time;
            string u = undoQueue[undoQueue.Count - 1];
            undoQueue.RemoveAt(undoQueue.Count - 1);
            LevelSerializer.instance.DeserializeblocksFromJson(u, roomSystem);
        }
    }

    /// <summary>
    /// Paints every cell of the active system, giving a non-oriented brush currentRotation and an
    /// oriented one rotation 0.
    /// </summary>
    public void FillWithBrush()
    {
        SaveUndoCommand();
        for (int i = 0; i < _currentSystem.RowCount; i++)
        {
            for (int j = 0; j < _currentSystem.ColumnCount; j++)
            {
                _brush.PaintWithSimpleRotation(_currentSystem, i, j, !usingOrientedBrush ? currentRotation : 0);
            }
        }


    }

    /// <summary>
    /// Paints a border three cells thick: on a 10 by 10 grid that is rows 0-2 and 7-9 plus columns
    /// 0-2 and 7-9, with the corner blocks painted twice.
    /// </summary>
    public void FillSides()
    {
        SaveUndoCommand();

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < _currentSystem.ColumnCount; j++)
            {
                _brush.PaintWithSimpleRotation(_currentSystem, i, j, !usingOrientedBrush ? currentRotation : 0);
            }
        }

        for (int i = _currentSystem.RowCount - 3; i < _currentSystem.RowCount; i++)
        {
            for (int j = 0; j < _currentSystem.ColumnCount; j++)
            {
                _brush.PaintWithSimpleRotation(_currentSystem, i, j, !usingOrientedBrush ? currentRotation : 0);
            }
        }

        for (int i = 0; i < _currentSystem.RowCount; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                _brush.PaintWithSimpleRotation(_currentSystem, i, j, !usingOrientedBrush ? currentRotation : 0);
            }
        }

        for (int i = 0; i < _currentSystem.RowCount; i++)
        {
            for (int j = _currentSystem.ColumnCount - 3; j < _currentSystem.ColumnCount; j++)
            {
                _brush.PaintWithSimpleRotation(_currentSystem, i, j, !usingOrientedBrush ? currentRotation : 0);
            }
        }

    }

    void ForceZeroMainCamera()
    {
        Camera.main.transform.localPosition = Vector3.zero;
        Camera.main.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Clearing the last-painted cell and rotation keeps the next single-cell click from being
    /// skipped as a repeat. The brush type picks which tile system of roomSystem gets painted.
    /// </summary>
    public void SetBrush(Brush _b, BrushTypes _bType = BrushTypes.Block, bool _oriented = false)
    {
        _brush = _b;
        usingOrientedBrush = _oriented;
        _lastPaintedRotation = -1;
        _lastPainted = new TileIndex(-1, -1); 
        _currentSystem = LevelSerializer.instance.GetSystem(_bType, roomSystem);

        for (int i = 0; i < positionShower.Length; i++)
        {
            positionShower[i].localScale = new Vector3(2, 1, 2);
        }
    }

    /// <summary>
    /// Negative odd values also count as odd, since -3 % 2 is -1.
    /// </summary>
    public bool IsOdd(int value)
    {
        if (value == 0)
            return false;

        return !(value % 2 == 0);
    }
    /// <summary>
    /// Maps a rotation number 0-3 to its mirrored number: diff 3 with useOdd false serves the X
    /// mirror, diff 3 with useOdd true the Y mirror, and diff 2 the reversed cell. Diagonal brushes
    /// follow their own rule: X maps 0,1,2,3 to 1,0,3,2, Y maps them to 3,2,1,0, and reversing adds
    /// two modulo four, so 3 becomes 1.
    /// </summary>
    int getSymNumber(int mNumber, int diff, bool useOdd = true, bool diagonal = false)
    {
        if (diagonal)
        {
            if (diff == 3)
            {
                if (IsOdd(mNumber) && useOdd)
                {
                    if (mNumber + 1 <= 3)
                        return mNumber + 1;
                    else
                        return 0;
                }
                else if (!IsOdd(mNumber) && !useOdd)
                {
                    if (mNumber + 1 <= 3)
                        return mNumber + 1;
                    else
                        return 0;
                }
            }

            if (mNumber + diff > 3)
            {
                int rN = ((mNumber + diff) - 4);
                rN = Mathf.Abs(rN);
                return rN;
            }

            return mNumber + diff;
        }

        if (!useOdd || (diff == 2 && (mNumber == 3 || mNumber == 1)))
        {
            if (!IsOdd(mNumber))
                return mNumber;
            return (mNumber == 1) ? 3 : 1;
        }
        else
        {
            if (IsOdd(mNumber))
                return mNumber;

            return (mNumber == 0) ? 2 : 0;
        }
    }

    /// <summary>
    /// Mirrors a row (horizontal true) or a column across the grid's middle. With 10 columns,
    /// column 2 lies left of 5 and maps to 5 + (4 - 2) = 7, and column 7 maps back to 4 - (7 - 5) =
    /// 2, so an even count gives count - 1 - position.
    /// </summary>
    int GetSymmetry(int mPosition, bool horizontal = false)
    {
        int count = horizontal ? _currentSystem.RowCount : _currentSystem.ColumnCount;

        bool furtherLeft = false;
        if (mPosition < count / 2)
        {
            furtherLeft = true;
        }

        if (furtherLeft)
        {
            int center = ((count / 2) - 1);
            int diff = center - mPosition;
            int symmetryIndx = (count / 2);
            return (symmetryIndx + diff);
        }
        else
        {
            int center = (count / 2);
            int diff = mPosition - center;
            int symmetryIndx = ((count / 2) - 1);
            return (symmetryIndx - diff);
        }
    }

    /// <summary>
    /// The cell under the mouse comes from the editor camera's ray on the editor floor, except while
    /// the pointer is over the UI or within 0.3 seconds of a dialog or dropdown change, and counts
    /// for 0.3 seconds after the ray last found it. Preview 0 stands on that cell, 1 on its X mirror,
    /// 2 on its Y mirror and 3 on its reversed cell, each shown when its symmetry is on. A press
    /// marks the marquee's first corner; the release paints the rectangle up to the cell under the
    /// mouse at each shown preview, skipping a one-cell repeat of the last paint.
    /// </summary>
    private void Update()
    {
        // A null brush also ends the frame, so nothing happens before SetBrush.
        if (_brush == null || eventSystem.IsPointerOverGameObject() || !Get.IntervalElapsedSince(DialogManager.lastDialogTime, 0.3f))
            return;

        Ray ray = editorCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, editorFloorLayer))
        {
            // A miss leaves index at the last cell hit, and that cell stays in use until the
            // 0.3-second check below stops the frame.
            index = _currentSystem.ClosestTileIndexFromWorld(hit.point);
            lastTimeIndexed = Time.time;
        }

        if (Get.IntervalElapsedSince(lastTimeIndexed, 0.3f))
            return;

        if (marqueeMode && Input.GetMouseButtonDown(0))
        {
            // The press cell stays as corner a of every preview's rectangle until the release.
            originalMarqueePosition = index;
            doingMarquee = true;
        }

        int rotation = usingOrientedBrush ? currentRotation : 0;
        bool[] shown = { true, symX, symY, symReverse };
        int[] rotations = new int[positionShower.Length];
        // The outline shows only while the left button stays down after a press.
        bool held = doingMarquee && Input.GetMouseButton(0);
        for (int i = 0; i < positionShower.Length; i++)
        {
            // a and b are this preview's mirrored press cell and current cell, so a mirrored
            // marquee gets mirrored corners.
            TileIndex a = Mirror(originalMarqueePosition, i), b = Mirror(index, i);
            // X mirrors keep even rotations, Y mirrors keep odd ones, reversing turns by two.
            rotations[i] = i == 0 ? rotation : getSymNumber(rotation, i == 3 ? 2 : 3, i != 1, isDiagonal(_brush));
            positionShower[i].gameObject.SetActive(shown[i]);
            positionShower[i].position = _currentSystem.WorldPositionFromTileIndex(b);
            positionShower[i].rotation = GetRotationFromNumber(rotations[i]);
            positionShower[i].GetComponent<MeshFilter>().mesh = usingOrientedBrush ? VisualPreviewRotate : VisualPreview;

            LineRenderer line = i == 0 ? lR : positionShowerLineRenderers[i];
            // Five points trace a closed outline: a, then a's row with b's column, then b, then
            // b's row with a's column, and back to a.
            line.positionCount = held && shown[i] ? 5 : 0;
            if (line.positionCount > 0)
                line.SetPositions(new[] { a, new TileIndex(a.row, b.column), b, new TileIndex(b.row, a.column), a }.Select(_currentSystem.WorldPositionFromTileIndex).ToArray());
        }

        if (!doingMarquee || !Input.GetMouseButtonUp(0))
            return;

        doingMarquee = false;
        // A release on the same single cell with the same rotation as the last paint is ignored,
        // so clicking again in place stores no new snapshot.
        if (originalMarqueePosition.Equals(index) && _lastPainted.Equals(index) && _lastPaintedRotation == rotation)
            return;

        // The snapshot comes before painting, so undo returns to the layout from before this
        // rectangle.
        SaveUndoCommand();
        for (int i = 0; i < positionShower.Length; i++)
        {
            TileIndex a = Mirror(originalMarqueePosition, i), b = Mirror(index, i);
            // A hidden preview fails the loop test at once. Min and max order the corners: with 10
            // columns and X symmetry, a drag from (1,2) to (3,4) also paints rows 1-3, columns
            // 5-7.
            for (int row = Math.Min(a.row, b.row); shown[i] && row <= Math.Max(a.row, b.row); row++)
                for (int column = Math.Min(a.column, b.column); column <= Math.Max(a.column, b.column); column++)
                    _brush.PaintWithSimpleRotation(_currentSystem, row, column, rotations[i]);
        }
        // Keeps the release cell and rotation for the repeat check above.
        _lastPainted = index;
        _lastPaintedRotation = rotation;
    }

    /// <summary>
    /// The cell that preview n stands on: bit 1 mirrors the column, bit 2 the row.
    /// </summary>
    TileIndex Mirror(TileIndex cell, int n)
    {
        return new TileIndex((n & 2) != 0 ? GetSymmetry(cell.row, true) : cell.row, (n & 1) != 0 ? GetSymmetry(cell.column) : cell.column);
    }

    /// <summary>
    /// While editMode is on, a mouse within 5% of any screen edge turns panning on. From then on, a
    /// middle-button press records the origin, and while the button is held each frame moves the
    /// camera by the offset from that origin as a fraction of the screen times panSpeed, with
    /// screen X going to world X and screen Y to world Z. Dragging a quarter of the screen to the
    /// right moves about 0.25 units per frame at panSpeed 1.
    /// </summary>
    private void LateUpdate()
    {
        if (editMode)
        {
            Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            float safeMouseX = Screen.width * 0.05f;
            float safeMouseX2 = Screen.width - (Screen.width * 0.05f);
            float safeMouseY = Screen.height * 0.05f;
            float safeMouseY2 = Screen.height - (Screen.height * 0.05f);

            if (mousePosition.x < safeMouseX || mousePosition.x > safeMouseX2 || mousePosition.y < safeMouseY || mousePosition.y > safeMouseY2)
            {
                isPanning = true;
            }

            if (isPanning)
            {
                if (Input.GetMouseButtonDown(2))
                {
                    mouseOrigin = Input.mousePosition;
                    return;
                }

                if (!Input.GetMouseButton(2))
                    return;

                Vector3 test = editorCamera.ScreenToViewportPoint(Input.mousePosition - mouseOrigin);
                Vector3 move = new Vector3(test.x * panSpeed, 0, test.y * panSpeed);
                editorCamera.transform.Translate(move, Space.World);
            }
        }
    } 

    public void SetRotation(int _rotation)
    {
        currentRotation =_rotation; 
    }
    
    /// <summary>
    /// After entry 0 (none), the dropdown entries are: 1 reversed cell only, 2 X mirror, 3 Y
    /// mirror, 4 all three. Stamping lastDialogTime makes Update ignore the mouse for 0.3 seconds,
    /// so the click that picked an entry does not paint.
    /// </summary>
    public void ChangeSymmetry(TMP_Dropdown symChanger)
    {
        symX = false;
        symY = false;
        symReverse = false;
        
        switch (symChanger.value)
        {
            case 1:
                symReverse = true;
                break;
            case 2:
                symX = true;
                break;
            case 3:
                symY = true;
                break;
            case 4:
                symX = true;
                symY = true;
                symReverse = true;
                break; 
        }

        DialogManager.lastDialogTime = Time.time;
    }

    public Dropdown symDropdown; 
    private bool isPanning;
    private Vector3 mouseOrigin;
    private Vector3 mouseDifference;
    private float panSpeed = 1;

    /// <summary>
    /// Leaving perspective saves its pose. The orthographic view then looks straight down from 30
    /// units above that position, and switching back restores the saved position with an 85-degree
    /// tilt.
    /// </summary>
    public void SwitchCameraMode()
    {
        if (!editorCamera.orthographic)
        {
            originalPos = editorCamera.transform.position;
            originalRotation = editorCamera.transform.rotation;
        }

        editorCamera.orthographic = !editorCamera.orthographic;
        editorCamera.transform.rotation = Quaternion.Euler(!editorCamera.orthographic? 85 : 90, 0, 0);
        editorCamera.transform.position = !editorCamera.orthographic? originalPos : new Vector3(originalPos.x, originalPos.y + 30, originalPos.z);            
    }

    private LineRenderer[] positionShowerLineRenderers = new LineRenderer[4];
    public Transform[] positionShower = new Transform[4];

    /// <summary>
    /// Case-insensitive name match; such brushes use the diagonal rotation rule in getSymNumber.
    /// </summary>
    bool isDiagonal(Brush _brush)
    {
        return _brush.name.ToLower().Contains("diagonal") || _brush.name.ToLower().Contains("corner") || _brush.name.ToLower().Contains("curve") ;
    }

    /// <summary>
    /// n quarter turns about Y, so 3 gives 270 degrees.
    /// </summary>
    Quaternion GetRotationFromNumber(int n)
    {
        return Quaternion.Euler(new Vector3(0, 90 * n, 0));
    }
    public bool editMode = true;
}
