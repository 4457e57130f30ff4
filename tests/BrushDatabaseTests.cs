/*
 * Builds a runtime brush database by writing two records straight into its private record field,
 * then checks each lookup against them. One brush is a tileset brush whose name carries a trailing
 * space, and the other is a plain brush with no tileset.
 */
using Rotorz.Tile;
using UnityEngine;
using Xunit;

// The runtime brush database finds brushes by guid, by trimmed name and by tileset.
public class BrushDatabaseTests
{
    [Fact]
    public void LooksUpBrushesByGuidNameAndTileset()
    {
        EngineHost.Reset();
        Tileset walls = ScriptableObject.CreateInstance<Tileset>();
        TilesetBrush wall = ScriptableObject.CreateInstance<TilesetBrush>();
        // The trailing space here and the leading space in the name lookup below show that names
        // match after trimming.
        wall.name = "Wall ";
        wall.Tileset = walls;
        Brush floor = ScriptableObject.CreateInstance<Brush>();
        floor.name = "Floor";

        RuntimeBrushDatabase database = new GameObject("Brushes").AddComponent<RuntimeBrushDatabase>();
        Inspector.Set(database, "_brushRecords", new[] { new RuntimeBrushRecord("g-wall", wall), new RuntimeBrushRecord("g-floor", floor) });

        // Adding the component is all it takes for it to become the static instance.
        Assert.Same(database, RuntimeBrushDatabase.instance);
        Assert.Same(floor, database.Lookup("g-floor").Brush);
        Assert.Null(database.Lookup("g-unknown"));
        Assert.Same(wall, database.LookupName(" Wall").Brush);
        Assert.Equal(new Brush[] { wall }, database.LookupBrushes(walls));
        // A tileset with no brushes gives an empty result rather than null.
        Assert.Empty(database.LookupBrushes(ScriptableObject.CreateInstance<Tileset>()));
        Assert.Equal("g-wall", database.FindGuid(wall));
        // Only walls is listed, because the plain floor brush has no tileset.
        Assert.Equal(new[] { walls }, database.Tilesets);
    }
}
