// Working replacement for Rotorz Tile System (Rotorz.Tile): the row and column of a cell.
using System;

namespace Rotorz.Tile
{
    [Serializable]
    public struct TileIndex : IEquatable<TileIndex>
    {
        public int row;
        public int column;

        public TileIndex(int row, int column)
        {
            this.row = row;
            this.column = column;
        }

        public bool Equals(TileIndex other)
        {
            return row == other.row && column == other.column;
        }

        public override bool Equals(object obj)
        {
            return obj is TileIndex && Equals((TileIndex)obj);
        }

        public override int GetHashCode()
        {
            return row * 397 ^ column;
        }

        public static bool operator ==(TileIndex a, TileIndex b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(TileIndex a, TileIndex b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + row + ", " + column + ")";
        }
    }
}
