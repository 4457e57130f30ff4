/// <summary>
/// What a CelularAutomata cell holds. Empty (the default, so a fresh map holds nothing) is also
/// what GetTypeOfTile answers outside the map. Wall kinds are named by their open side: WallN has
/// floor to its north, WallNE (an outside corner) has floor north and east, CurveNE (an inside
/// corner) has floor only at its north-east diagonal.
/// </summary>
public enum TileTypes
{
    Empty,
    Floor,

    FilledWall,

    WallN,
    WallS,
    WallE,
    WallW,

    WallNE,
    WallNW,
    WallSE,
    WallSW,

    CurveNE,
    CurveNW,
    CurveSE,
    CurveSW,

    ColumnWall,

    SpawnDoor,
    GoalDoor,

    Spawnpoint,
    EnemySpawner,
    Altar,
    StandingLight,
    Decoration,

    SpecialSpotCornerCommon,
    SpecialSpotCornerUncommon
}
