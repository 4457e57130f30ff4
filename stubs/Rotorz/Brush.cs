// Working replacement for Rotorz Tile System (Rotorz.Tile): a brush paints cells with instances of its prefab.
using UnityEngine;

namespace Rotorz.Tile
{
    public class Brush : ScriptableObject
    {
        /// <summary>What a painted cell holds; null paints the cell's data without an object.</summary>
        public GameObject prefab;

        /// <summary>
        /// Paints one cell with this brush, turned rotation quarter turns about y, replacing what
        /// the cell held. Cells outside the system are left alone.
        /// </summary>
        public void PaintWithSimpleRotation(TileSystem system, int row, int column, int rotation)
        {
            system.PaintTile(this, row, column, rotation);
        }
    }

    /// <summary>A brush that belongs to a tileset (tileIndex: its tile in the set).</summary>
    public class TilesetBrush : Brush
    {
        [SerializeField]
        private Tileset tileset;

        public int tileIndex;

        public Tileset Tileset
        {
            get { return tileset; }
            set { tileset = value; }
        }
    }
}
