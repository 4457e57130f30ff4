/*
 * Runs the level editor scene through Commands and checks painting, mirroring, undo, camera modes,
 * saving and loading, mesh combining and procedural generation. It then checks the serializer's
 * fallback to brush names and the limits of the undo queue. Painted is the main measure: it counts
 * the tiles that have a game object, optionally only those at one rotation. Run requires every
 * command to be accepted, while Typed.Run is used where the printed output matters.
 */
using System.IO;
using Rotorz.Tile;
using UnityEngine;
using Xunit;

// The level editor's scene with its runtime brush database, then the rules it rests on.
public class EditorTests
{
    /// <summary>
    /// Visits every cell of the system. A rotation of -1, the default, counts tiles at any
    /// rotation, and any other value counts only tiles painted at that rotation.
    /// </summary>
    static int Painted(TileSystem system, int rotation = -1)
    {
        int painted = 0;
        for (int row = 0; row < system.RowCount; row++)
            for (int column = 0; column < system.ColumnCount; column++)
            {
                TileData tile = system.GetTile(row, column);
                if (tile != null && tile.gameObject != null && (rotation < 0 || tile.PaintedRotation == rotation)) painted++;
            }
        return painted;
    }

    static void Run(Commands editor, params string[] lines)
    {
        // Fails on the first command Execute rejects, so later asserts never run on a script that
        // was only partly carried out.
        foreach (string line in lines) Assert.True(editor.Execute(line));
    }

    [Fact]
    public void EditorPaintsUndoesMovesItsCameraAndSavesAndLoadsLevels()
    {
        StringWriter output = new StringWriter();
        Commands editor = new Commands(output, true);
        RoomTileSystems room = Object.FindObjectOfType<RoomTileSystems>();
        // This is the file that Save writes for the room name set below, and finally deletes it
        // even when an assert fails.
        string file = Path.Combine(Application.dataPath, "Resources", "Levels", "EditorTest.json");
        try
        {
            // Fill paints the whole floor, and Fill Sides then paints walls at rotation 1.
            Run(editor, "wait 0.5", "click FloorBrush", "click FillButton", "wait 0.5", "click WallBrush", "click Rotation1Button", "click FillSidesButton", "wait 0.5");
            Run(editor, "set Room RoomName EditorTest", "call Room Save", "set Room JsonToLoad Levels/EditorTest");
            Assert.Equal(Scene.EditorRows * Scene.EditorColumns, Painted(room.floorSystem));
            // The wall fill covers every cell except an 18 by 18 block, all of it at rotation 1.
            Assert.Equal(Scene.EditorRows * Scene.EditorColumns - 18 * 18, Painted(room.blockSystem, 1));
            // A single undo removes the whole wall fill and leaves the floor in place.
            Run(editor, "click UndoButton");
            Assert.Equal(Scene.EditorRows * Scene.EditorColumns, Painted(room.floorSystem));
            Assert.Equal(0, Painted(room.blockSystem));

            Transform camera = Camera.main.transform;
            Vector3 pose = camera.position;
            Run(editor, "click CameraModeButton");
            Assert.True(Camera.main.orthographic);
            // Toggling the camera mode twice returns to perspective at the same position.
            Run(editor, "click CameraModeButton", "click SymmetryX");
            Assert.False(Camera.main.orthographic);
            Assert.Equal(pose, camera.position);
            Assert.True(LevelEditor.instance.symX);
            // Dragging with mouse button 2 for 200 pixels to the right moves the camera between 2
            // and 4 units along x.
            Run(editor, "mouse 960 540", "mousedown 2", "wait 0.1", "mouse 1160 540", "wait 0.5", "mouseup 2");
            Assert.InRange(camera.position.x - pose.x, 2f, 4f);

            // The serialized blocks are kept so each reload below can be compared against them.
            string level = LevelSerializer.instance.SerializeBlocksToJSON();
            Run(editor, "call Room Save");
            JSONObject saved = new JSONObject(File.ReadAllText(file));
            // The saved file holds brs and brsNs fields and one map entry per cell.
            Assert.True(saved.HasField("brs") && saved.HasField("brsNs"));
            Assert.Equal(Scene.EditorRows * Scene.EditorColumns, saved["map"].Count);
            // Clearing empties the floor, so the load below has to rebuild it.
            Run(editor, "call Room Clear");
            Assert.Equal(0, Painted(room.floorSystem));
            Run(editor, "set Room JsonToLoad Levels/EditorTest", "call Room Load");
            Assert.Equal(level, LevelSerializer.instance.SerializeBlocksToJSON());
            // The inspector save and load must round-trip the level just as the file does.
            Run(editor, "call LevelSerializer InspectorSaveToJson", "call Room Clear", "call LevelSerializer InspectorLoadFromJson");
            Assert.Equal(level, LevelSerializer.instance.SerializeBlocksToJSON());
        }
        finally
        {
            File.Delete(file);
        }

        // Combining hides every original floor renderer, and uncombining shows them again.
        LevelSerializer.instance.CombineObjects(room);
        Assert.All(room.floorSystem.GetComponentsInChildren<MeshRenderer>(), renderer => Assert.False(renderer.enabled));
        LevelSerializer.instance.UncombineMesh();
        Assert.All(room.floorSystem.GetComponentsInChildren<MeshRenderer>(), renderer => Assert.True(renderer.enabled));

        // After two seconds of generation, the specific-map flag is off and a spawn point sits in
        // this room.
        Run(editor, "call LevelSerializer GenerateProcedural", "wait 2");
        Assert.False(LevelSerializer.doingLoadingOfSpecificMap);
        Assert.Contains(SpawnPoint.get, point => point.GetComponentInParent<RoomTileSystems>() == room);
        // Nothing was printed, so no command reported an exception.
        Assert.Empty(output.ToString());
    }

    [Fact]
    public void TheMousePaintsRectanglesWithTheirMirrorsAndUndoTakesThemBack()
    {
        StringWriter output = new StringWriter();
        Commands editor = new Commands(output, true);
        TileSystem blocks = Object.FindObjectOfType<RoomTileSystems>().blockSystem;
        // Fill with no brush chosen fails with a null reference that shows in the output, and the
        // test carries on afterwards.
        Assert.Contains("Exception: System.NullReferenceException", Typed.Run(editor, output, "click FillButton"));

        // Row 17, columns 5 to 8, and their X mirrors, columns 15 to 18.
        Typed.Run(editor, output, "click SymmetryX", "wait 0.5", "mouse 700 300", "mousedown 0", "wait 0.1", "mouse 830 300", "wait 0.1", "mouseup 0", "wait 0.1");
        // Four cells plus their four mirrors make 8.
        Assert.Equal(8, Painted(blocks));
        Assert.All(new[] { 5, 8, 15, 18 }, column => Assert.NotNull(blocks.GetTile(17, column)));

        // The curved wall at row 5, column 20, turned once; its Y mirror at row 18 turned twice.
        Typed.Run(editor, output, "click CurvedWallBrush", "click Rotation1Button", "click SymmetryY", "wait 0.5", "mouse 1300 800", "mousedown 0", "mouseup 0", "wait 0.1");
        Assert.Equal(1, blocks.GetTile(5, 20).PaintedRotation);
        Assert.Equal(2, blocks.GetTile(18, 20).PaintedRotation);
        // The wait lets the undo throttle pass. The undo then removes both curved walls, including
        // the mirror, and leaves the 8 block tiles.
        Typed.Run(editor, output, "wait 0.3", "click UndoButton");
        Assert.Equal(8, Painted(blocks));
        Assert.Null(blocks.GetTile(5, 20));
    }

    [Fact]
    public void SavedLevelsLoadBackAndFindBrushesByNameWhenTheGuidIsUnknown()
    {
        // The output is discarded, because only the resulting state is checked.
        new Commands(TextWriter.Null, true);
        RoomTileSystems room = Object.FindObjectOfType<RoomTileSystems>();
        LevelSerializer serializer = LevelSerializer.instance;
        Brush wall = serializer.runtimeDb.LookupName("Wall").Brush;
        // The last argument is the rotation in quarter turns: the wall's 3 becomes 270 degrees
        // below.
        serializer.runtimeDb.LookupName("Floor").Brush.PaintWithSimpleRotation(room.floorSystem, 0, 1, 2);
        wall.PaintWithSimpleRotation(room.blockSystem, 3, 4, 3);
        serializer.runtimeDb.LookupName("Spawnpoint").Brush.PaintWithSimpleRotation(room.utilSystem, 23, 23, 1);
        string json = serializer.SerializeMapToJson();

        room.Clear();
        // Replacing the wall's guid with an unknown one makes the load find that brush by name.
        // The map then serializes exactly as before, so the real guid is written again.
        Assert.True(serializer.DeserializeblocksFromJson(json.Replace(serializer.runtimeDb.FindGuid(wall), "a-moved-brush"), room));
        Assert.Equal(json, serializer.SerializeMapToJson());
        Assert.Same(wall, room.blockSystem.GetTile(3, 4).brush);
        // Rotation 3 gives 3 × 90 = 270 degrees about y, checked with a small tolerance.
        Assert.InRange(room.blockSystem.GetTile(3, 4).gameObject.transform.localEulerAngles.y, 269.9f, 270.1f);
    }

    [Fact]
    public void UndoKeepsTheNewestFiftyStatesAndIsThrottled()
    {
        Commands editor = new Commands(TextWriter.Null, true);
        LevelEditor levelEditor = LevelEditor.instance;
        Run(editor, "wait 0.5");
        // After the scene loads, the queue holds exactly one state, the empty level.
        string empty = Assert.Single(levelEditor.undoQueue);
        // Two fills in a row add only one state, because saves are throttled.
        Run(editor, "click FillButton", "click FillButton");
        Assert.Equal(2, levelEditor.undoQueue.Count);
        // Sixty saves 0.2 s apart fill the queue to its cap of 50 and drop the oldest states, the
        // empty one among them.
        for (int i = 0; i < 60; i++)
        {
            Run(editor, "wait 0.2");
            levelEditor.SaveUndoCommand();
        }
        Assert.Equal(50, levelEditor.undoQueue.Count);
        Assert.DoesNotContain(empty, levelEditor.undoQueue);

        // Two quick undos pop only one state, and after a 0.3 s wait another undo pops one more.
        Run(editor, "click UndoButton", "click UndoButton");
        Assert.Equal(49, levelEditor.undoQueue.Count);
        Run(editor, "wait 0.3", "click UndoButton");
        Assert.Equal(48, levelEditor.undoQueue.Count);
    }
}
