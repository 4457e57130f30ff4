using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grows a cave with a cellular automaton and classes every cell into the TileTypes that
/// RoomTileSystems.Instantiator builds. Grid x is world X (east) and grid y is world Z (north).
/// All randomness comes from UnityEngine.Random, so Random.InitState repeats a map.
/// </summary>
public class CelularAutomata : MonoBehaviour
{
    // Settings, copied in by GameManager.SetCelularAutomataSettings.
    public int MAP_WIDTH = 40;
    public int MAP_HEIGHT = 40;
    /// <summary>
    /// Percent (0 to 100) of inner cells that start as wall.
    /// </summary>
    public int WALL_PERCENTAGE = 45;
    public int maxAltars = 2;
    public int maxRandomSpawn = 4;

    public int maxLights = 8;
    public int maxDecorations = 10;
    public int maxSpecialSpots = 4;
    /// <summary>
    /// Chance that a special corner spot is the uncommon kind.
    /// </summary>
    public float uncommonSpotChance = 0.25f;
    public int smoothingIterations = 5;
    /// <summary>
    /// Walking distance, in cells, that altars and enemy spawners keep from the spawn point when
    /// the cave is big enough.
    /// </summary>
    public int minDistanceFromSpawn = 8;
    /// <summary>
    /// World size of one cell on X and Z.
    /// </summary>
    public float tileSize = 2f;

    /// <summary>
    /// The working map, indexed [x, y]: MapWidth by MapHeight. Unity does not serialize it.
    /// </summary>
    [NonSerialized]
    public TileTypes[,] Map;
    public int MapWidth;
    public int MapHeight;
    public int PercentAreWalls = 45;

    /// <summary>
    /// True from DoGenerate until the room has built the map.
    /// </summary>
    public bool IsGenerating { get; private set; }

    /// <summary>
    /// The two outermost rings are always wall, so the cave is closed and the ring the
    /// Instantiator skips (the last column and row) never holds anything but filled wall.
    /// </summary>
    private const int Border = 2;
    private const int GenerationAttempts = 10;

    private Cell spawnPoint;
    private bool hasSpawnPoint;
    private int[,] distanceFromSpawn;
    private bool[,] reserved;

    #region Map handling

    /// <summary>
    /// Sets the size and wall percentage to generate with. The given map is kept when it has that
    /// size, otherwise a new one (all Empty) is made.
    /// </summary>
    public void MapHandler(int mapWidth, int mapHeight, TileTypes[,] map, int percentWalls)
    {
        MapWidth = Mathf.Max(0, mapWidth);
        MapHeight = Mathf.Max(0, mapHeight);
        PercentAreWalls = Mathf.Clamp(percentWalls, 0, 100);

        if (map == null || map.GetLength(0) != MapWidth || map.GetLength(1) != MapHeight)
        {
            map = new TileTypes[MapWidth, MapHeight];
        }

        Map = map;
    }

    /// <summary>
    /// Generates a map from the MAP_ settings and has the room build it. Once built, the level
    /// serializer's GameplayLevelLoaded gets the result, which goes on to start the game.
    /// </summary>
    public void CreateAndSpawnMap()
    {
        MapHandler(MAP_WIDTH, MAP_HEIGHT, Map, WALL_PERCENTAGE);

        LevelSerializer serializer = LevelSerializer.instance;
        if (serializer == null)
        {
            serializer = FindObjectOfType<LevelSerializer>();
        }

        Action<bool, string> levelLoaded = null;
        if (serializer != null)
        {
            levelLoaded = serializer.GameplayLevelLoaded;
        }
        else
        {
            Debug.LogError("[CelularAutomata] Couldn't find Level Serializer, the level won't start");
        }

        GenerateAndBuild(levelLoaded);
    }

    /// <summary>
    /// Generates a map with the current MapWidth, MapHeight and PercentAreWalls and has the room
    /// build it. IsGenerating stays true until the build is done.
    /// </summary>
    public void DoGenerate()
    {
        GenerateAndBuild(null);
    }

    private void GenerateAndBuild(Action<bool, string> levelLoaded)
    {
        if (MapWidth <= 0 || MapHeight <= 0)
        {
            MapHandler(MAP_WIDTH, MAP_HEIGHT, Map, WALL_PERCENTAGE);
        }
        else
        {
            MapHandler(MapWidth, MapHeight, Map, PercentAreWalls);
        }

        IsGenerating = true;
        GenerateMap();

        RoomTileSystems room = GetRoom();
        if (room == null)
        {
            // The map is still generated and can be read, there is just nothing to build it in.
            Debug.LogWarning("[CelularAutomata] No room to build the map in");
            IsGenerating = false;
            if (levelLoaded != null)
            {
                levelLoaded(false, "No room to build the procedural level in");
            }
            return;
        }

        // The loading bar counts the room's build steps from zero for every new map.
        if (ResourcesManager.get != null)
        {
            ResourcesManager.get.currentStep = 0;
        }

        room.StartInstantiator(this, (result, message) =>
        {
            IsGenerating = false;
            if (levelLoaded != null)
            {
                levelLoaded(result, message);
            }
        });
    }

    /// <summary>
    /// The menu's room in the game scene, else the serializer's room (the editor scene), else any
    /// room in the scene.
    /// </summary>
    private RoomTileSystems GetRoom()
    {
        if (MenuManager.get != null && MenuManager.get.roomTileSystems != null)
        {
            return MenuManager.get.roomTileSystems;
        }

        if (LevelSerializer.instance != null && LevelSerializer.instance.TempRoomSystems != null)
        {
            return LevelSerializer.instance.TempRoomSystems;
        }

        return FindObjectOfType<RoomTileSystems>();
    }

    #endregion

    #region Queries

    /// <summary>
    /// The cell's type; Empty outside the map.
    /// </summary>
    public TileTypes GetTypeOfTile(int x, int y)
    {
        if (Map == null || x < 0 || y < 0 || x >= Map.GetLength(0) || y >= Map.GetLength(1))
        {
            return TileTypes.Empty;
        }

        return Map[x, y];
    }

    /// <summary>
    /// The wall shape a cell has from its open neighbours, whatever it holds (a door answers the
    /// wall it sits in). Open cells answer Floor, cells outside the map Empty.
    /// </summary>
    public TileTypes CheckForDirections(int x, int y)
    {
        TileTypes type = GetTypeOfTile(x, y);
        if (type == TileTypes.Empty)
        {
            return TileTypes.Empty;
        }

        if (!IsSolid(type))
        {
            return TileTypes.Floor;
        }

        return WallShape(x, y);
    }

    /// <summary>
    /// The open side of a wall kind; None for every other type.
    /// </summary>
    public TileDirections GetDirection(TileTypes type)
    {
        switch (type)
        {
            case TileTypes.WallN: return TileDirections.N;
            case TileTypes.WallS: return TileDirections.S;
            case TileTypes.WallE: return TileDirections.E;
            case TileTypes.WallW: return TileDirections.W;
            case TileTypes.WallNE:
            case TileTypes.CurveNE: return TileDirections.NE;
            case TileTypes.WallNW:
            case TileTypes.CurveNW: return TileDirections.NW;
            case TileTypes.WallSE:
            case TileTypes.CurveSE: return TileDirections.SE;
            case TileTypes.WallSW:
            case TileTypes.CurveSW: return TileDirections.SW;
        }

        return TileDirections.None;
    }

    /// <summary>
    /// How many of the four edge neighbours are Empty spots (outside the map). Only the outermost
    /// ring has any, and it is always filled wall.
    /// </summary>
    public int GetAdjacentSpots(int x, int y)
    {
        int spots = 0;
        if (GetTypeOfTile(x + 1, y) == TileTypes.Empty) spots++;
        if (GetTypeOfTile(x - 1, y) == TileTypes.Empty) spots++;
        if (GetTypeOfTile(x, y + 1) == TileTypes.Empty) spots++;
        if (GetTypeOfTile(x, y - 1) == TileTypes.Empty) spots++;
        return spots;
    }

    /// <summary>
    /// Walls, doors and what lies outside the map block the way; everything else stands on floor.
    /// </summary>
    private static bool IsSolid(TileTypes type)
    {
        switch (type)
        {
            case TileTypes.Empty:
            case TileTypes.FilledWall:
            case TileTypes.WallN:
            case TileTypes.WallS:
            case TileTypes.WallE:
            case TileTypes.WallW:
            case TileTypes.WallNE:
            case TileTypes.WallNW:
            case TileTypes.WallSE:
            case TileTypes.WallSW:
            case TileTypes.CurveNE:
            case TileTypes.CurveNW:
            case TileTypes.CurveSE:
            case TileTypes.CurveSW:
            case TileTypes.ColumnWall:
            case TileTypes.SpawnDoor:
            case TileTypes.GoalDoor:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Objects standing on the floor that the player has to walk around.
    /// </summary>
    private static bool IsObstacle(TileTypes type)
    {
        return type == TileTypes.Altar || type == TileTypes.StandingLight || type == TileTypes.Decoration;
    }

    private bool IsOpen(int x, int y)
    {
        return !IsSolid(GetTypeOfTile(x, y));
    }

    private bool IsWalkable(int x, int y)
    {
        TileTypes type = GetTypeOfTile(x, y);
        return !IsSolid(type) && !IsObstacle(type);
    }

    /// <summary>
    /// One open side: a straight wall. Two open sides that meet: an outside corner. No open side
    /// but one open diagonal: an inside corner. Open on opposite sides or on three or four: a
    /// free-standing column. Nothing open around: filled.
    /// </summary>
    private TileTypes WallShape(int x, int y)
    {
        bool n = IsOpen(x, y + 1);
        bool s = IsOpen(x, y - 1);
        bool e = IsOpen(x + 1, y);
        bool w = IsOpen(x - 1, y);
        int open = (n ? 1 : 0) + (s ? 1 : 0) + (e ? 1 : 0) + (w ? 1 : 0);

        if (open == 0)
        {
            bool ne = IsOpen(x + 1, y + 1);
            bool nw = IsOpen(x - 1, y + 1);
            bool se = IsOpen(x + 1, y - 1);
            bool sw = IsOpen(x - 1, y - 1);
            int diagonals = (ne ? 1 : 0) + (nw ? 1 : 0) + (se ? 1 : 0) + (sw ? 1 : 0);
            if (diagonals != 1) return TileTypes.FilledWall;
            if (ne) return TileTypes.CurveNE;
            if (nw) return TileTypes.CurveNW;
            if (se) return TileTypes.CurveSE;
            return TileTypes.CurveSW;
        }

        if (open == 1)
        {
            if (n) return TileTypes.WallN;
            if (s) return TileTypes.WallS;
            if (e) return TileTypes.WallE;
            return TileTypes.WallW;
        }

        if (open == 2)
        {
            if (n && e) return TileTypes.WallNE;
            if (n && w) return TileTypes.WallNW;
            if (s && e) return TileTypes.WallSE;
            if (s && w) return TileTypes.WallSW;
        }

        return TileTypes.ColumnWall;
    }

    #endregion

    #region Generation

    /// <summary>
    /// Carves the cave, classes the walls and places the spawn point, doors, altars, spawners,
    /// special spots, lights and decoration.
    /// </summary>
    private void GenerateMap()
    {
        int innerWidth = Mathf.Max(0, MapWidth - 2 * Border);
        int innerHeight = Mathf.Max(0, MapHeight - 2 * Border);
        int innerArea = innerWidth * innerHeight;
        // A cave smaller than this is grown again; the biggest one found is kept.
        int wanted = Mathf.Max(innerArea * 3 / 10, 1 + maxRandomSpawn + 9 * maxAltars + maxLights + maxDecorations);

        bool[,] best = null;
        int bestSize = -1;
        for (int attempt = 0; attempt < GenerationAttempts; attempt++)
        {
            bool[,] walls = RandomFill();
            for (int i = 0; i < smoothingIterations; i++)
            {
                walls = Smooth(walls);
            }

            int size = KeepLargestRegion(walls);
            if (size > bestSize)
            {
                best = walls;
                bestSize = size;
            }

            if (size >= wanted) break;
        }

        if (bestSize <= 0)
        {
            // Nothing open survived: the inner area becomes one plain room.
            for (int x = Border; x < MapWidth - Border; x++)
            {
                for (int y = Border; y < MapHeight - Border; y++)
                {
                    best[x, y] = false;
                }
            }
        }

        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                Map[x, y] = best[x, y] ? TileTypes.FilledWall : TileTypes.Floor;
            }
        }

        // Classing a wall never changes what is solid, so the order of this pass does not matter.
        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                if (Map[x, y] == TileTypes.FilledWall)
                {
                    Map[x, y] = WallShape(x, y);
                }
            }
        }

        PlaceFeatures();
    }

    private bool IsBorder(int x, int y)
    {
        return x < Border || y < Border || x >= MapWidth - Border || y >= MapHeight - Border;
    }

    private bool[,] RandomFill()
    {
        bool[,] walls = new bool[MapWidth, MapHeight];
        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                walls[x, y] = IsBorder(x, y) || UnityEngine.Random.Range(0, 100) < PercentAreWalls;
            }
        }

        return walls;
    }

    /// <summary>
    /// One automaton step: more than four wall neighbours (of eight, outside counts as wall) makes
    /// a wall, fewer than four makes floor, exactly four keeps the cell.
    /// </summary>
    private bool[,] Smooth(bool[,] walls)
    {
        bool[,] next = new bool[MapWidth, MapHeight];
        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                if (IsBorder(x, y))
                {
                    next[x, y] = true;
                    continue;
                }

                int count = 0;
                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        if (dx == 0 && dy == 0) continue;
                        int nx = x + dx;
                        int ny = y + dy;
                        if (nx < 0 || ny < 0 || nx >= MapWidth || ny >= MapHeight || walls[nx, ny])
                        {
                            count++;
                        }
                    }
                }

                if (count > 4) next[x, y] = true;
                else if (count < 4) next[x, y] = false;
                else next[x, y] = walls[x, y];
            }
        }

        return next;
    }

    /// <summary>
    /// Fills every open region but the largest (edge-connected) with wall, so all floor is
    /// reachable. Returns the size of the kept region.
    /// </summary>
    private int KeepLargestRegion(bool[,] walls)
    {
        int[,] region = new int[MapWidth, MapHeight];
        int regionCount = 0;
        int largest = 0;
        int largestSize = 0;
        Queue<Cell> queue = new Queue<Cell>();

        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                if (walls[x, y] || region[x, y] != 0) continue;

                regionCount++;
                int size = 0;
                region[x, y] = regionCount;
                queue.Enqueue(new Cell(x, y));
                while (queue.Count > 0)
                {
                    Cell c = queue.Dequeue();
                    size++;
                    for (int d = 0; d < 4; d++)
                    {
                        int nx = c.cellX + StepX(d);
                        int ny = c.cellY + StepY(d);
                        if (nx < 0 || ny < 0 || nx >= MapWidth || ny >= MapHeight) continue;
                        if (walls[nx, ny] || region[nx, ny] != 0) continue;
                        region[nx, ny] = regionCount;
                        queue.Enqueue(new Cell(nx, ny));
                    }
                }

                if (size > largestSize)
                {
                    largestSize = size;
                    largest = regionCount;
                }
            }
        }

        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                if (!walls[x, y] && region[x, y] != largest)
                {
                    walls[x, y] = true;
                }
            }
        }

        return largestSize;
    }

    // Edge steps in the order N, S, E, W.
    private static int StepX(int d)
    {
        return d == 2 ? 1 : d == 3 ? -1 : 0;
    }

    private static int StepY(int d)
    {
        return d == 0 ? 1 : d == 1 ? -1 : 0;
    }

    #endregion

    #region Features

    private void PlaceFeatures()
    {
        reserved = new bool[MapWidth, MapHeight];
        hasSpawnPoint = false;

        List<Cell> straightWalls = StraightWallsFacingFloor();

        // The spawn door is a random straight wall; the spawn point is the floor in front of it.
        if (straightWalls.Count > 0)
        {
            int pick = UnityEngine.Random.Range(0, straightWalls.Count);
            Cell door = straightWalls[pick];
            straightWalls.RemoveAt(pick);
            spawnPoint = FrontOf(door);
            Map[door.cellX, door.cellY] = TileTypes.SpawnDoor;
            hasSpawnPoint = true;
        }
        else
        {
            List<Cell> floor = CellsOfType(TileTypes.Floor);
            if (floor.Count > 0)
            {
                spawnPoint = floor[UnityEngine.Random.Range(0, floor.Count)];
                hasSpawnPoint = true;
            }
        }

        if (!hasSpawnPoint)
        {
            Debug.LogError("[CelularAutomata] The map has no floor for a spawn point");
            return;
        }

        Map[spawnPoint.cellX, spawnPoint.cellY] = TileTypes.Spawnpoint;
        for (int dx = -1; dx <= 1; dx++)
        {
            for (int dy = -1; dy <= 1; dy++)
            {
                Reserve(spawnPoint.cellX + dx, spawnPoint.cellY + dy);
            }
        }

        distanceFromSpawn = WalkingDistances(spawnPoint);

        PlaceGoalDoor(straightWalls);

        Place(TileTypes.Altar, maxAltars, minDistanceFromSpawn, 5, false, HasOpenSpaceAround);
        Place(TileTypes.EnemySpawner, maxRandomSpawn, minDistanceFromSpawn, 3, false, null);

        List<Cell> spots = Place(TileTypes.SpecialSpotCornerCommon, maxSpecialSpots, 0, 4, true, IsCorner);
        for (int i = 0; i < spots.Count; i++)
        {
            if (UnityEngine.Random.value < uncommonSpotChance)
            {
                Map[spots[i].cellX, spots[i].cellY] = TileTypes.SpecialSpotCornerUncommon;
            }
        }

        Place(TileTypes.StandingLight, maxLights, 0, 5, false, IsAgainstStraightWall);
        Place(TileTypes.Decoration, maxDecorations, 0, 2, false, IsNextToWall);
    }

    /// <summary>
    /// The goal door is the straight wall whose front lies farthest from the spawn point on foot,
    /// picked at random among those at least three quarters as far as the farthest.
    /// </summary>
    private void PlaceGoalDoor(List<Cell> straightWalls)
    {
        int farthest = -1;
        for (int i = 0; i < straightWalls.Count; i++)
        {
            Cell front = FrontOf(straightWalls[i]);
            farthest = Mathf.Max(farthest, distanceFromSpawn[front.cellX, front.cellY]);
        }

        if (farthest < 0)
        {
            Debug.LogError("[CelularAutomata] The map has no wall for a goal door");
            return;
        }

        List<Cell> candidates = new List<Cell>();
        for (int i = 0; i < straightWalls.Count; i++)
        {
            Cell front = FrontOf(straightWalls[i]);
            int distance = distanceFromSpawn[front.cellX, front.cellY];
            if (distance >= 0 && distance * 4 >= farthest * 3)
            {
                candidates.Add(straightWalls[i]);
            }
        }

        Cell door = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        Map[door.cellX, door.cellY] = TileTypes.GoalDoor;
        Cell doorFront = FrontOf(door);
        Reserve(doorFront.cellX, doorFront.cellY);
    }

    /// <summary>
    /// Turns up to count free floor cells into type. The rules loosen pass by pass (first spacing
    /// from each other, then the distance from the spawn, then what suits the type unless it is
    /// required) so the count is met whenever there is free floor. Obstacles are never placed where
    /// they would cut any floor off from the spawn point.
    /// </summary>
    private List<Cell> Place(TileTypes type, int count, int minDistance, int spacing, bool suitRequired,
                             Func<int, int, bool> suits)
    {
        List<Cell> placed = new List<Cell>();
        if (count <= 0) return placed;

        for (int pass = 0; pass < 4 && placed.Count < count; pass++)
        {
            if (pass == 3 && (suits == null || suitRequired)) break;

            List<Cell> candidates = CellsOfType(TileTypes.Floor);
            Shuffle(candidates);

            for (int i = 0; i < candidates.Count && placed.Count < count; i++)
            {
                Cell c = candidates[i];
                if (Map[c.cellX, c.cellY] != TileTypes.Floor || reserved[c.cellX, c.cellY]) continue;
                if (distanceFromSpawn[c.cellX, c.cellY] < 0) continue;
                if (pass < 3 && suits != null && !suits(c.cellX, c.cellY)) continue;
                if (pass < 2 && distanceFromSpawn[c.cellX, c.cellY] < minDistance) continue;
                if (pass < 1 && IsNear(c, placed, spacing)) continue;

                Map[c.cellX, c.cellY] = type;
                if (IsObstacle(type) && !AllWalkableReachable())
                {
                    Map[c.cellX, c.cellY] = TileTypes.Floor;
                    continue;
                }

                placed.Add(c);
            }
        }

        if (placed.Count < count)
        {
            Debug.LogWarning("[CelularAutomata] Placed " + placed.Count + " of " + count + " " + type);
        }

        return placed;
    }

    private List<Cell> StraightWallsFacingFloor()
    {
        List<Cell> walls = new List<Cell>();
        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                TileTypes type = Map[x, y];
                if (type != TileTypes.WallN && type != TileTypes.WallS &&
                    type != TileTypes.WallE && type != TileTypes.WallW) continue;

                Cell front = FrontOf(new Cell(x, y));
                if (GetTypeOfTile(front.cellX, front.cellY) == TileTypes.Floor)
                {
                    walls.Add(new Cell(x, y));
                }
            }
        }

        return walls;
    }

    /// <summary>
    /// The cell on the open side of a straight wall (of the wall shape a door sits in).
    /// </summary>
    private Cell FrontOf(Cell wall)
    {
        switch (GetDirection(CheckForDirections(wall.cellX, wall.cellY)))
        {
            case TileDirections.N: return new Cell(wall.cellX, wall.cellY + 1);
            case TileDirections.S: return new Cell(wall.cellX, wall.cellY - 1);
            case TileDirections.E: return new Cell(wall.cellX + 1, wall.cellY);
            case TileDirections.W: return new Cell(wall.cellX - 1, wall.cellY);
        }

        return wall;
    }

    private List<Cell> CellsOfType(TileTypes type)
    {
        List<Cell> cells = new List<Cell>();
        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                if (Map[x, y] == type)
                {
                    cells.Add(new Cell(x, y));
                }
            }
        }

        return cells;
    }

    private void Reserve(int x, int y)
    {
        if (x >= 0 && y >= 0 && x < MapWidth && y < MapHeight)
        {
            reserved[x, y] = true;
        }
    }

    private static void Shuffle(List<Cell> cells)
    {
        for (int i = cells.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            Cell swap = cells[i];
            cells[i] = cells[j];
            cells[j] = swap;
        }
    }

    private static bool IsNear(Cell c, List<Cell> others, int spacing)
    {
        for (int i = 0; i < others.Count; i++)
        {
            if (Mathf.Abs(others[i].cellX - c.cellX) < spacing && Mathf.Abs(others[i].cellY - c.cellY) < spacing)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Edge-step walking distance from start over walkable cells; -1 where it cannot be reached.
    /// </summary>
    private int[,] WalkingDistances(Cell start)
    {
        int[,] distances = new int[MapWidth, MapHeight];
        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                distances[x, y] = -1;
            }
        }

        Queue<Cell> queue = new Queue<Cell>();
        distances[start.cellX, start.cellY] = 0;
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            Cell c = queue.Dequeue();
            for (int d = 0; d < 4; d++)
            {
                int nx = c.cellX + StepX(d);
                int ny = c.cellY + StepY(d);
                if (!IsWalkable(nx, ny) || distances[nx, ny] >= 0) continue;
                distances[nx, ny] = distances[c.cellX, c.cellY] + 1;
                queue.Enqueue(new Cell(nx, ny));
            }
        }

        return distances;
    }

    private bool AllWalkableReachable()
    {
        int[,] distances = WalkingDistances(spawnPoint);
        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                if (IsWalkable(x, y) && distances[x, y] < 0)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// All eight neighbours can be walked on.
    /// </summary>
    private bool HasOpenSpaceAround(int x, int y)
    {
        for (int dx = -1; dx <= 1; dx++)
        {
            for (int dy = -1; dy <= 1; dy++)
            {
                if ((dx != 0 || dy != 0) && !IsWalkable(x + dx, y + dy))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Wall on two edge sides that meet (north and east, say) and open on the other two.
    /// </summary>
    private bool IsCorner(int x, int y)
    {
        bool n = IsOpen(x, y + 1);
        bool s = IsOpen(x, y - 1);
        bool e = IsOpen(x + 1, y);
        bool w = IsOpen(x - 1, y);
        return (!n && !e && s && w) || (!n && !w && s && e) || (!s && !e && n && w) || (!s && !w && n && e);
    }

    /// <summary>
    /// Exactly one edge side is wall, and that wall is a straight one.
    /// </summary>
    private bool IsAgainstStraightWall(int x, int y)
    {
        int walls = 0;
        bool straight = false;
        for (int d = 0; d < 4; d++)
        {
            TileTypes type = GetTypeOfTile(x + StepX(d), y + StepY(d));
            if (!IsSolid(type)) continue;
            walls++;
            straight = type == TileTypes.WallN || type == TileTypes.WallS ||
                       type == TileTypes.WallE || type == TileTypes.WallW;
        }

        return walls == 1 && straight;
    }

    /// <summary>
    /// Any of the eight neighbours is solid.
    /// </summary>
    private bool IsNextToWall(int x, int y)
    {
        for (int dx = -1; dx <= 1; dx++)
        {
            for (int dy = -1; dy <= 1; dy++)
            {
                if ((dx != 0 || dy != 0) && IsSolid(GetTypeOfTile(x + dx, y + dy)))
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion
}
