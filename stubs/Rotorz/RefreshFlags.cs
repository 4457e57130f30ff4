// Working replacement for Rotorz Tile System (Rotorz.Tile): how TileSystem.RefreshAllTiles rebuilds tiles.
using System;

namespace Rotorz.Tile
{
    [Flags]
    public enum RefreshFlags
    {
        None = 0,
        /// <summary>Rebuild every painted tile's object, not only the missing ones.</summary>
        Force = 1,
        /// <summary>Accepted for the callers; there is no procedural mesh to update.</summary>
        UpdateProcedural = 2
    }
}
