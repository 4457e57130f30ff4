/*
 * Starts a game from the menu and checks the scene it leaves behind: the state, active objects,
 * canvases, walls, spawn and camera. StartedGame waits 4 seconds for the menu, presses Attack on
 * the selected Play button and waits 6 seconds for the level. PlayerTests starts from it too. The
 * second test reruns the map generator with each settings entry and counts every tile.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Play builds a generated level and starts the game with the player at a spawn point.
public class PlayTests
{
    public static Commands StartedGame(StringWriter output)
    {
        Commands game = new Commands(output, false);
        game.Execute("wait 4");
        game.Execute("press Attack");
        game.Execute("wait 6");
        return game;
    }

    [Fact]
    public void PlayBuildsTheLevelAndSpawnsThePlayerOnTheFloor()
    {
        StringWriter output = new StringWriter();
        StartedGame(output).Execute("show");
        Assert.Contains("state Running, level 0, player (", output.ToString());
        Assert.True(MenuManager.get.GameplayScene.activeSelf);
        Assert.False(MenuManager.get.MenuScene.activeSelf);
        Assert.Equal(1f, MainCanvas.instance.gameplayCanvas.alpha);
        Assert.Equal(0f, FaderManager.get.loadingCG.alpha);

        // The room's outer ring of walls stands on its last column and row too.
        CelularAutomata map = GameManager.instance.celularAutomata;
        // This is the far corner tile at MapWidth - 1, MapHeight - 1, scaled by tileSize. A ray
        // starting 20 units above it and reaching 30 units down must hit the wall layer.
        Vector3 corner = new Vector3(map.MapWidth - 1, 0, map.MapHeight - 1) * map.tileSize;
        Assert.True(Physics.Raycast(corner + Vector3.up * 20, Vector3.down, 30f, 1 << Scene.WallLayer));

        Transform player = PlayerController.Players[0].transform;
        // The player stands within 0.01 of one of the spawn points and has floor within 2 units
        // below.
        Assert.Contains(SpawnPoint.get, point => Vector3.Distance(point.transform.position, player.position) < 0.01f);
        Assert.True(Physics.Raycast(player.position + Vector3.up, Vector3.down, 2f, 1 << Scene.FloorLayer));

        // The camera follows at height above the player and distance behind it on z, within 1
        // unit.
        Vector3 follow = player.position + new Vector3(0, CameraManager.instance.height, -CameraManager.instance.distance);
        Assert.True(Vector3.Distance(CameraManager.instance.cameraManager.position, follow) < 1f);
    }

    [Fact]
    public void GeneratedMapsHoldTheirPiecesAndClassWallsByTheirOpenSide()
    {
        StartedGame(new StringWriter());
        CelularAutomata automaton = GameManager.instance.celularAutomata;
        foreach (CelularAutomataSettings settings in GameManager.instance.celularAutomataSettings)
        {
            // Each settings entry resizes the map before generating, and the tile counts are then
            // checked against that entry's limits.
            automaton.MapHandler(settings.MaxWidth, settings.MaxHeight, null, settings.WallPct);
            automaton.maxAltars = settings.MaxAltars;
            automaton.maxRandomSpawn = settings.maxRandomSpawn;
            automaton.DoGenerate();
            int[] counts = new int[System.Enum.GetValues(typeof(TileTypes)).Length];
            for (int x = 0; x < automaton.MapWidth; x++)
                for (int y = 0; y < automaton.MapHeight; y++)
                {
                    TileTypes type = automaton.GetTypeOfTile(x, y);
                    counts[(int)type]++;
                    // Every wall and curve tile must equal the type CheckForDirections works out
                    // for its position, so the stored and recomputed classes agree.
                    if (type.ToString().StartsWith("Wall") || type.ToString().StartsWith("Curve"))
                        Assert.Equal(type, automaton.CheckForDirections(x, y));
                }
            Assert.Equal(1, counts[(int)TileTypes.Spawnpoint]);
            Assert.Equal(1, counts[(int)TileTypes.GoalDoor]);
            Assert.Equal(settings.MaxAltars, counts[(int)TileTypes.Altar]);
            Assert.Equal(settings.maxRandomSpawn, counts[(int)TileTypes.EnemySpawner]);
        }
        // A position outside the map reads as Empty.
        Assert.Equal(TileTypes.Empty, automaton.GetTypeOfTile(-1, 0));
    }
}
