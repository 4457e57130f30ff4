using System;

/// <summary>
/// A grid position (cellX, cellY). A value type that compares by position, so it can key
/// SpawnableTile.TileDictionary and a new Cell(x, y) finds the tile set on that cell.
/// </summary>
[Serializable]
public struct Cell : IEquatable<Cell>
{
    public int cellX;
    public int cellY;

    public Cell(int x, int y)
    {
        cellX = x;
        cellY = y;
    }

    public bool Equals(Cell other)
    {
        return cellX == other.cellX && cellY == other.cellY;
    }

    public override bool Equals(object obj)
    {
        return obj is Cell && Equals((Cell) obj);
    }

    public override int GetHashCode()
    {
        return (cellX * 73856093) ^ (cellY * 19349663);
    }

    public static bool operator ==(Cell a, Cell b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(Cell a, Cell b)
    {
        return !a.Equals(b);
    }

    public override string ToString()
    {
        return "(" + cellX + ", " + cellY + ")";
    }
}
