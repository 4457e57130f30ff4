using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Grows a cave with a cellular automaton and classes its cells into the TileTypes that
/// RoomTileSystems.Instantiator builds. Grid x is world X, grid y is world Z. All randomness
/// comes from UnityEngine.Random, so Random.InitState repeats a map.
/// </summary>
public class CelularAutomata : MonoBehaviour
{
    public int MAP_WIDTH = 40;
    public int MAP_HEIGHT = 40;
    public int WALL_PERCENTAGE = 45;
    public int maxAltars = 2;
    public int maxRandomSpawn = 4;
    public int maxLights = 8;
    public int maxDecorations = 10;
    public int maxSpecialSpots = 4;
    public float tileSize = 2f;

    [NonSerialized]
    public TileTypes[,] Map;
    public int MapWidth;
    public int MapHeight;
    public int PercentAreWalls = 45;

    public bool IsGenerating { get; private set; }

    private static readonly int[] stepX = { 0, 0, 1, -1 };
    private static readonly int[] stepY = { 1, -1, 0, 0 };
    private Cell spawn;

    /// <summary>
    /// Sets the size and wall percentage to generate with; the map is kept if it has that size.
    /// </summary>
    public void MapHandler(int mapWidth, int mapHeight, TileTypes[,] map, int percentWalls)
    {
        MapWidth = mapWidth;
        MapHeight = mapHeight;
        PercentAreWalls = percentWalls;
        bool fits = map != null && map.GetLength(0) == mapWidth && map.GetLength(1) == mapHeight;
        Map = fits ? map : new TileTypes[mapWidth, mapHeight];
    }

    public void CreateAndSpawnMap()
    {
        MapHandler(MAP_WIDTH, MAP_HEIGHT, Map, WALL_PERCENTAGE);
        Generate(LevelSerializer.instance.GameplayLevelLoaded);
    }

    public void DoGenerate()
    {
        Generate(null);
    }

    /// <summary>
    /// IsGenerating stays true until the room has built the map.
    /// </summary>
    private void Generate(Action<bool, string> levelLoaded)
    {
        IsGenerating = true;
        GenerateMap();
        ResourcesManager.get.currentStep = 0;
        LevelSerializer.instance.TempRoomSystems.StartInstantiator(this, (result, message) =>
        {
            IsGenerating = false;
            if (levelLoaded != null) levelLoaded(result, message);
        });
    }

    public TileTypes GetTypeOfTile(int x, int y)
    {
        if (Map == null || x < 0 || y < 0 || x >= Map.GetLength(0) || y >= Map.GetLength(1)) return TileTypes.Empty;
        return Map[x, y];
    }

    /// <summary>
    /// The wall kind a solid cell has from its open sides (a door answers the wall it sits in):
    /// one open side is a straight wall, two that meet an outside corner, none but one open
    /// diagonal an inside curve, none otherwise filled, any other open sides a column.
    /// </summary>
    public TileTypes CheckForDirections(int x, int y)
    {
        if (GetTypeOfTile(x, y) == TileTypes.Empty) return TileTypes.Empty;
        if (Open(x, y)) return TileTypes.Floor;

        bool n = Open(x, y + 1), s = Open(x, y - 1), e = Open(x + 1, y), w = Open(x - 1, y);
        int open = (n ? 1 : 0) + (s ? 1 : 0) + (e ? 1 : 0) + (w ? 1 : 0);
        if (open == 1) return n ? TileTypes.WallN : s ? TileTypes.WallS : e ? TileTypes.WallE : TileTypes.WallW;
        if (open == 2 && n != s) return n ? (e ? TileTypes.WallNE : TileTypes.WallNW) : (e ? TileTypes.WallSE : TileTypes.WallSW);
        if (open > 0) return TileTypes.ColumnWall;

        bool ne = Open(x + 1, y + 1), nw = Open(x - 1, y + 1), se = Open(x + 1, y - 1), sw = Open(x - 1, y - 1);
        if ((ne ? 1 : 0) + (nw ? 1 : 0) + (se ? 1 : 0) + (sw ? 1 : 0) != 1) return TileTypes.FilledWall;
        return ne ? TileTypes.CurveNE : nw ? TileTypes.CurveNW : se ? TileTypes.CurveSE : TileTypes.CurveSW;
    }

    public TileDirections GetDirection(TileTypes type)
    {
        switch (type)
        {
            case TileTypes.WallN: return TileDirections.N;
            case TileTypes.WallS: return TileDirections.S;
            case TileTypes.WallE: return TileDirections.E;
            case TileTypes.WallW: return TileDirections.W;
            case TileTypes.WallNE: case TileTypes.CurveNE: return TileDirections.NE;
            case TileTypes.WallNW: case TileTypes.CurveNW: return TileDirections.NW;
            case TileTypes.WallSE: case TileTypes.CurveSE: return TileDirections.SE;
            case TileTypes.WallSW: case TileTypes.CurveSW: return TileDirections.SW;
        }
        return TileDirections.None;
    }

    /// <summary>
    /// How many edge neighbours lie outside the map.
    /// </summary>
    public int GetAdjacentSpots(int x, int y)
    {
        int spots = 0;
        for (int d = 0; d < 4; d++)
        {
            if (GetTypeOfTile(x + stepX[d], y + stepY[d]) == TileTypes.Empty) spots++;
        }
        return spots;
    }

    /// <summary>
    /// Floor and what stands on it; walls, doors and the outside are not open.
    /// </summary>
    private bool Open(int x, int y)
    {
        TileTypes type = GetTypeOfTile(x, y);
        return type == TileTypes.Floor || type > TileTypes.GoalDoor;
    }

    /// <summary>
    /// Random fill and smoothing, up to ten times until the largest open region (the only one
    /// kept) is big enough; the two outer rings stay wall.
    /// </summary>
    private void GenerateMap()
    {
        bool[,] best = null;
        int bestSize = -1;
        for (int attempt = 0; attempt < 10 && bestSize < (MapWidth - 4) * (MapHeight - 4) / 3; attempt++)
        {
            bool[,] walls = new bool[MapWidth, MapHeight];
            for (int x = 0; x < MapWidth; x++)
                for (int y = 0; y < MapHeight; y++)
                    walls[x, y] = Border(x, y) || Random.Range(0, 100) < PercentAreWalls;

            for (int i = 0; i < 5; i++)
            {
                bool[,] next = new bool[MapWidth, MapHeight];
                for (int x = 0; x < MapWidth; x++)
                    for (int y = 0; y < MapHeight; y++)
                        next[x, y] = Border(x, y) || WallsAround(walls, x, y) > 4 || (WallsAround(walls, x, y) == 4 && walls[x, y]);
                walls = next;
            }

            int size = KeepLargestRegion(walls);
            if (size > bestSize)
            {
                best = walls;
                bestSize = size;
            }
        }

        for (int x = 0; x < MapWidth; x++)
            for (int y = 0; y < MapHeight; y++)
                Map[x, y] = best[x, y] ? TileTypes.FilledWall : TileTypes.Floor;
        for (int x = 0; x < MapWidth; x++)
            for (int y = 0; y < MapHeight; y++)
                if (best[x, y]) Map[x, y] = CheckForDirections(x, y);

        PlaceFeatures();
    }

    private bool Border(int x, int y)
    {
        return x < 2 || y < 2 || x >= MapWidth - 2 || y >= MapHeight - 2;
    }

    private static int WallsAround(bool[,] walls, int x, int y)
    {
        int count = 0;
        for (int dx = -1; dx <= 1; dx++)
            for (int dy = -1; dy <= 1; dy++)
                if ((dx != 0 || dy != 0) && walls[x + dx, y + dy]) count++;
        return count;
    }

    /// <summary>
    /// Walls up every open region but the largest (edge-connected) and returns its size.
    /// </summary>
    private int KeepLargestRegion(bool[,] walls)
    {
        int[,] region = new int[MapWidth, MapHeight];
        int regions = 0, largest = 0, largestSize = 0;
        Queue<Cell> queue = new Queue<Cell>();
        for (int x = 0; x < MapWidth; x++)
            for (int y = 0; y < MapHeight; y++)
            {
                if (walls[x, y] || region[x, y] != 0) continue;
                int size = 0;
                region[x, y] = ++regions;
                queue.Enqueue(new Cell(x, y));
                while (queue.Count > 0)
                {
                    Cell c = queue.Dequeue();
                    size++;
                    for (int d = 0; d < 4; d++)
                    {
                        int nx = c.cellX + stepX[d], ny = c.cellY + stepY[d];
                        if (walls[nx, ny] || region[nx, ny] != 0) continue;
                        region[nx, ny] = regions;
                        queue.Enqueue(new Cell(nx, ny));
                    }
                }
                if (size > largestSize)
                {
                    largestSize = size;
                    largest = regions;
                }
            }

        for (int x = 0; x < MapWidth; x++)
            for (int y = 0; y < MapHeight; y++)
                if (region[x, y] != largest) walls[x, y] = true;
        return largestSize;
    }

    /// <summary>
    /// The spawn door is a random straight wall with the spawn point in front of it, the goal
    /// door the straight wall farthest from it. Then altars, spawners, lights and decoration go on
    /// floor whose eight neighbours are plain floor, away from the spawn point (altars and
    /// spawners on any floor if that runs out), and special spots in floor corners.
    /// </summary>
    private void PlaceFeatures()
    {
        List<Cell> straight = new List<Cell>();
        for (int x = 0; x < MapWidth; x++)
            for (int y = 0; y < MapHeight; y++)
                if (Map[x, y] >= TileTypes.WallN && Map[x, y] <= TileTypes.WallW) straight.Add(new Cell(x, y));
        if (straight.Count < 2)
        {
            Debug.LogError("[CelularAutomata] The map has no walls for its doors");
            return;
        }

        Cell door = straight[Random.Range(0, straight.Count)];
        TileTypes side = Map[door.cellX, door.cellY];
        spawn = new Cell(door.cellX + (side == TileTypes.WallE ? 1 : side == TileTypes.WallW ? -1 : 0),
                         door.cellY + (side == TileTypes.WallN ? 1 : side == TileTypes.WallS ? -1 : 0));
        Map[door.cellX, door.cellY] = TileTypes.SpawnDoor;
        Map[spawn.cellX, spawn.cellY] = TileTypes.Spawnpoint;

        Cell goal = door;
        foreach (Cell c in straight)
        {
            if (c != door && (goal == door || FromSpawn(c) > FromSpawn(goal))) goal = c;
        }
        Map[goal.cellX, goal.cellY] = TileTypes.GoalDoor;

        Place(TileTypes.Altar, maxAltars, true);
        Place(TileTypes.EnemySpawner, maxRandomSpawn, true);
        Place(TileTypes.StandingLight, maxLights, false);
        Place(TileTypes.Decoration, maxDecorations, false);

        int spots = maxSpecialSpots;
        foreach (Cell c in ShuffledFloor())
        {
            int x = c.cellX, y = c.cellY;
            if (spots <= 0) break;
            if (Open(x, y + 1) == Open(x, y - 1) || Open(x + 1, y) == Open(x - 1, y)) continue;
            Map[x, y] = Random.value < 0.25f ? TileTypes.SpecialSpotCornerUncommon : TileTypes.SpecialSpotCornerCommon;
            spots--;
        }
    }

    /// <summary>
    /// A piece with plain floor all around never cuts the walkable floor in two.
    /// </summary>
    private void Place(TileTypes type, int count, bool required)
    {
        List<Cell> floor = ShuffledFloor();
        for (int pass = 0; pass < (required ? 2 : 1); pass++)
            foreach (Cell c in floor)
            {
                if (count <= 0) return;
                if (Map[c.cellX, c.cellY] != TileTypes.Floor) continue;
                if (pass == 0 && (FromSpawn(c) < 8 || !FloorAround(c.cellX, c.cellY))) continue;
                Map[c.cellX, c.cellY] = type;
                count--;
            }
        if (count > 0) Debug.LogWarning("[CelularAutomata] " + count + " " + type + " found no place");
    }

    private int FromSpawn(Cell c)
    {
        return Mathf.Abs(c.cellX - spawn.cellX) + Mathf.Abs(c.cellY - spawn.cellY);
    }

    private bool FloorAround(int x, int y)
    {
        for (int dx = -1; dx <= 1; dx++)
            for (int dy = -1; dy <= 1; dy++)
                if (GetTypeOfTile(x + dx, y + dy) != TileTypes.Floor && (dx != 0 || dy != 0)) return false;
        return true;
    }

    private List<Cell> ShuffledFloor()
    {
        List<Cell> cells = new List<Cell>();
        for (int x = 0; x < MapWidth; x++)
            for (int y = 0; y < MapHeight; y++)
                if (Map[x, y] == TileTypes.Floor) cells.Add(new Cell(x, y));
        for (int i = cells.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            Cell swap = cells[i];
            cells[i] = cells[j];
            cells[j] = swap;
        }
        return cells;
    }
}
