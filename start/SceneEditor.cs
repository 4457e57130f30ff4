using System.IO;
using Rotorz.Tile;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The level editor's scene, as it ran in Unity's editor: the room's three tile systems and its
/// style (for generated levels), the serializer with its brush database and generator, the editor
/// with the floor under the grid that its mouse ray hits, and its canvas: a button per brush, the
/// symmetry dropdown and the buttons for fill, fill sides, undo, the rotations and the camera mode.
/// Levels are saved in the project's Resources/Levels.
/// </summary>
public static partial class Scene
{
    public const int EditorRows = 24, EditorColumns = 24, EditorFloorLayer = 12;

    static partial void EditorScene()
    {
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "Levels"));
        prefabs = Root("Prefabs");
        Transform rig = roots[0].transform; // the CameraRig, above the grid at the editor's 85 degree tilt
        rig.position = new Vector3(23, 45, -27);
        rig.rotation = Quaternion.Euler(85, 0, 0);
        Root("EventSystem").AddComponent<EventSystem>();
        Root("ResourcesManager").AddComponent<ResourcesManager>().FaderManager = Fader();

        SpawnableTile floor = Tile("FloorTile", false), wall = Tile("WallTile", true), curve = Tile("CurvedWallTile", true), spawn = Tile("Spawnpoint", false, typeof(SpawnPoint));
        RoomTileSystems room = Root("Room").AddComponent<RoomTileSystems>();
        room.floorSystem = Grid("FloorSystem", room.gameObject);
        room.blockSystem = Grid("BlockSystem", room.gameObject);
        room.utilSystem = Grid("UtilSystem", room.gameObject);
        room.style.FloorTile = new[] { floor };
        room.style.StraightWallTile = room.style.CurvedInsideTile = room.style.CurvedOutsideTile = new[] { wall };
        room.style.ColumnWallTile = room.style.FilledSpaceTile = room.style.StandingLight = new[] { wall };
        room.style.Spawnpoint = spawn;
        room.style.EnemySpawner = room.style.AltarTile = floor;
        room.style.SpawnDoorTile = room.style.DoorTile = wall;

        GameObject level = Root("LevelSerializer");
        LevelSerializer serializer = level.AddComponent<LevelSerializer>();
        serializer.TempRoomSystems = room;
        serializer.runtimeDb = level.AddComponent<RuntimeBrushDatabase>();
        level.AddComponent<CelularAutomata>();
        LevelEditor editor = Root("LevelEditor").AddComponent<LevelEditor>();
        editor.gameObject.AddComponent<LineRenderer>(); // the marquee's outline
        editor.VisualPreview = new Mesh { name = "VisualPreview" };
        editor.VisualPreviewRotate = new Mesh { name = "VisualPreviewRotate" };
        editor.editorFloorLayer = 1 << EditorFloorLayer;
        LayerMask.SetLayerName(EditorFloorLayer, "EditorFloor");
        // The floor the mouse ray hits: under the grid's 2 by 2 cells, its top level with them.
        GameObject editorFloor = Root("EditorFloor");
        editorFloor.layer = EditorFloorLayer;
        BoxCollider floorBox = editorFloor.AddComponent<BoxCollider>();
        floorBox.center = new Vector3(EditorColumns - 1, -0.5f, 1 - EditorRows);
        floorBox.size = new Vector3(EditorColumns * 2, 1, EditorRows * 2);

        GameObject canvas = Root("EditorCanvas");
        var kinds = new[]
        {
            (tile: floor, type: BrushTypes.Floor, guid: "3f6c1a52e0b94d7e8a1c5b2d9e4f7a10", oriented: false),
            (tile: wall, type: BrushTypes.Block, guid: "8b2e4d61c3a74f09b5d2e6a1c8f3b927", oriented: false),
            (tile: curve, type: BrushTypes.Block, guid: "e41b7c93d2a84f56b0c8a5e7d1f92b36", oriented: true),
            (tile: spawn, type: BrushTypes.Utils, guid: "c5d7a9e2b1f34c68a0e9d3b7f2a6c451", oriented: false),
        };
        RuntimeBrushRecord[] records = new RuntimeBrushRecord[kinds.Length];
        for (int i = 0; i < kinds.Length; i++)
        {
            Brush brush = ScriptableObject.CreateInstance<Brush>();
            brush.name = kinds[i].tile.name.Replace("Tile", string.Empty);
            brush.prefab = kinds[i].tile.gameObject;
            records[i] = new RuntimeBrushRecord(kinds[i].guid, brush);
            LevelEditorBrushButton button = EditorButton(canvas, brush.name + "Brush", brush.name, null).AddComponent<LevelEditorBrushButton>();
            Child("Icon", button.gameObject).AddComponent<Image>();
            button.mBrush = brush;
            button.mType = kinds[i].type;
            button.isOriented = kinds[i].oriented;
            button.isDefault = kinds[i].tile == wall;
        }
        Inspector.Set(serializer.runtimeDb, "_brushRecords", records);

        EditorButton(canvas, "FillButton", "Fill", editor.FillWithBrush);
        EditorButton(canvas, "FillSidesButton", "Fill sides", editor.FillSides);
        EditorButton(canvas, "UndoButton", "Undo", editor.UseUndoCommand);
        for (int i = 0; i < 4; i++)
        {
            int rotation = i;
            EditorButton(canvas, "Rotation" + i + "Button", "Rotate " + i * 90, () => editor.SetRotation(rotation));
        }
        EditorButton(canvas, "CameraModeButton", "Camera mode", editor.SwitchCameraMode);

        // The dropdown's list, always open: each item picks its value.
        TMP_Dropdown symmetry = Child("SymmetryDropdown", canvas).AddComponent<TMP_Dropdown>();
        symmetry.onValueChanged.AddListener(value => editor.ChangeSymmetry(symmetry));
        string[] options = { "None", "Reverse", "X", "Y", "All" };
        for (int i = 0; i < options.Length; i++)
        {
            int value = i;
            EditorButton(symmetry.gameObject, "Symmetry" + options[i], "Symmetry " + options[i], () => symmetry.value = value);
        }
    }

    static TileSystem Grid(string name, GameObject room)
    {
        TileSystem system = Child(name, room).AddComponent<TileSystem>();
        system.CreateSystem(2, 1, 2, EditorRows, EditorColumns);
        return system;
    }

    static GameObject EditorButton(GameObject parent, string name, string text, UnityAction onClick)
    {
        GameObject button = Child(name, parent);
        button.AddComponent<TextMeshProUGUI>().text = text;
        Button ui = button.AddComponent<Button>();
        if (onClick != null) ui.onClick.AddListener(onClick);
        return button;
    }
}
