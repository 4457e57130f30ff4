// Working replacement for Rotorz Tile System (Rotorz.Tile): what a painted cell holds.
using System;
using UnityEngine;

namespace Rotorz.Tile
{
    [Serializable]
    public class TileData
    {
        public Brush brush;
        /// <summary>Quarter turns about y that the tile's object uses.</summary>
        public int Rotation;
        /// <summary>Quarter turns that the tile was painted with (saved to level files).</summary>
        public int PaintedRotation;
        public int variationIndex;
        /// <summary>The object made from the brush's prefab for this cell (null until built).</summary>
        public GameObject gameObject;

        [SerializeField]
        private bool empty = true;

        /// <summary>True for a cell that holds nothing.</summary>
        public bool Empty
        {
            get { return empty; }
            set { empty = value; }
        }

        internal void CopyFrom(TileData other)
        {
            brush = other.brush;
            Rotation = other.Rotation;
            PaintedRotation = other.PaintedRotation;
            variationIndex = other.variationIndex;
            empty = other.empty;
        }
    }
}
