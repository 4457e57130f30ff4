/// <summary>
/// The open side of a wall cell. N is grid y + 1 (world +Z) and E is grid x + 1 (world +X). None
/// is for cells that face no single way (floor, filled walls, columns).
/// </summary>
public enum TileDirections
{
    None,
    N,
    S,
    E,
    W,
    NE,
    NW,
    SE,
    SW
}
