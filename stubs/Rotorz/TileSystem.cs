// Working replacement for Rotorz Tile System (Rotorz.Tile): grids of cells painted with brushes, each painted cell with an object made from its brush's prefab.
using System;
using UnityEngine;

namespace Rotorz.Tile
{
    public class Brush : ScriptableObject
    {
        /// <summary>What a painted cell holds; null paints the cell's data without an object.</summary>
        public GameObject prefab;

        /// <summary>Paints one cell, turned rotation quarter turns about y; cells outside are left alone.</summary>
        public void PaintWithSimpleRotation(TileSystem system, int row, int column, int rotation)
        {
            system.Paint(new TileData { brush = this, Rotation = rotation, PaintedRotation = rotation, Empty = false }, row, column);
        }
    }

    public class TilesetBrush : Brush
    {
        public Tileset Tileset;
    }

    public class Tileset : ScriptableObject
    {
    }

    [Flags]
    public enum RefreshFlags { Force = 1, UpdateProcedural = 2 }

    public struct TileIndex
    {
        public int row, column;

        public TileIndex(int row, int column)
        {
            this.row = row;
            this.column = column;
        }
    }

    [Serializable]
    public class TileData
    {
        public Brush brush;
        /// <summary>Quarter turns about y of the tile's object, and those it was painted with (saved to level files).</summary>
        public int Rotation, PaintedRotation;
        public int variationIndex;
        /// <summary>The object made from the brush's prefab (null until built).</summary>
        public GameObject gameObject;
        public bool Empty = true;
    }

    /// <summary>A painted cell's object is a child at (column * width, 0, -row * depth), turned Rotation * 90 degrees about y.</summary>
    public class TileSystem : MonoBehaviour
    {
        [SerializeField]
        int rowCount, columnCount;

        [SerializeField]
        Vector3 cellSize = Vector3.one;

        // Row-major; null for an unpainted cell.
        [SerializeField]
        TileData[] tiles = new TileData[0];

        public int RowCount { get { return rowCount; } }

        public int ColumnCount { get { return columnCount; } }

        /// <summary>Sizes the system (as Rotorz's builder does), erasing whatever was painted.</summary>
        public void CreateSystem(float tileWidth, float tileHeight, float tileDepth, int rows, int columns)
        {
            EraseAllTiles();
            rowCount = rows;
            columnCount = columns;
            cellSize = new Vector3(tileWidth, tileHeight, tileDepth);
            tiles = new TileData[rows * columns];
        }

        bool InBounds(int row, int column) { return row >= 0 && column >= 0 && row < rowCount && column < columnCount; }

        Vector3 LocalPosition(int row, int column) { return new Vector3(column * cellSize.x, 0f, -row * cellSize.z); }

        /// <summary>The cell whose centre is nearest to the point, clamped to the system.</summary>
        public TileIndex ClosestTileIndexFromWorld(Vector3 worldPoint)
        {
            Vector3 local = transform.InverseTransformPoint(worldPoint);
            return new TileIndex(Mathf.Clamp((int)Math.Round(-local.z / cellSize.z), 0, rowCount - 1), Mathf.Clamp((int)Math.Round(local.x / cellSize.x), 0, columnCount - 1));
        }

        /// <summary>The world position of the cell's centre, where its object stands.</summary>
        public Vector3 WorldPositionFromTileIndex(TileIndex index)
        {
            return transform.TransformPoint(LocalPosition(index.row, index.column));
        }

        /// <summary>The painted tile, or null for an empty cell or one outside the system.</summary>
        public TileData GetTile(int row, int column)
        {
            return InBounds(row, column) ? tiles[row * columnCount + column] : null;
        }

        /// <summary>Sets a cell's data to a copy of other (an empty one erases it); the next RefreshAllTiles makes its object.</summary>
        public void SetTileFrom(int row, int column, TileData other)
        {
            if (!InBounds(row, column)) return;
            Erase(row * columnCount + column);
            if (other != null && !other.Empty) tiles[row * columnCount + column] = new TileData { brush = other.brush, Rotation = other.Rotation, PaintedRotation = other.PaintedRotation, variationIndex = other.variationIndex, Empty = false };
        }

        internal void Paint(TileData tile, int row, int column)
        {
            if (!InBounds(row, column)) return;
            Erase(row * columnCount + column);
            tiles[row * columnCount + column] = tile;
            Build(row * columnCount + column);
        }

        public void EraseAllTiles()
        {
            for (int i = 0; i < tiles.Length; i++) Erase(i);
        }

        /// <summary>Makes the missing objects of painted cells; with Force every painted cell's object anew.</summary>
        public void RefreshAllTiles(RefreshFlags flags)
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                TileData tile = tiles[i];
                if (tile == null || (tile.gameObject != null && (flags & RefreshFlags.Force) == 0)) continue;
                if (tile.gameObject != null) Destroy(tile.gameObject);
                Build(i);
            }
        }

        void Build(int i)
        {
            TileData tile = tiles[i];
            tile.gameObject = null;
            if (tile.brush == null || tile.brush.prefab == null) return;
            GameObject go = Instantiate(tile.brush.prefab);
            go.name = tile.brush.prefab.name;
            go.transform.SetParent(transform, false);
            go.transform.localPosition = LocalPosition(i / columnCount, i % columnCount);
            go.transform.localRotation = Quaternion.Euler(0f, tile.Rotation * 90f, 0f);
            tile.gameObject = go;
        }

        void Erase(int i)
        {
            if (tiles[i] != null && tiles[i].gameObject != null) Destroy(tiles[i].gameObject);
            tiles[i] = null;
        }
    }
}
