// Working replacement for Rotorz Tile System (Rotorz.Tile): a grid of cells painted with brushes.
using System;
using UnityEngine;

namespace Rotorz.Tile
{
    /// <summary>
    /// RowCount x ColumnCount cells. A painted cell holds a <see cref="TileData"/> and a child object
    /// made from its brush's prefab, placed at the local position (column * CellSize.x, 0,
    /// -row * CellSize.z) (rows run towards -z, columns towards +x, row 0 column 0 at the system's
    /// origin) and turned Rotation * 90 degrees about y.
    /// </summary>
    public class TileSystem : MonoBehaviour
    {
        [SerializeField]
        private int rowCount;

        [SerializeField]
        private int columnCount;

        [SerializeField]
        private Vector3 cellSize = Vector3.one;

        // Row-major, rowCount * columnCount entries; null or Empty for an unpainted cell.
        [SerializeField]
        private TileData[] tiles = new TileData[0];

        public int RowCount
        {
            get { return rowCount; }
        }

        public int ColumnCount
        {
            get { return columnCount; }
        }

        public Vector3 CellSize
        {
            get { return cellSize; }
        }

        /// <summary>
        /// Sizes the system (as Rotorz's tile system builder does), erasing whatever was painted.
        /// </summary>
        public void CreateSystem(float tileWidth, float tileHeight, float tileDepth, int rows, int columns)
        {
            if (rows < 0 || columns < 0) throw new ArgumentOutOfRangeException(rows < 0 ? "rows" : "columns");
            EraseAllTiles();
            rowCount = rows;
            columnCount = columns;
            cellSize = new Vector3(tileWidth, tileHeight, tileDepth);
            tiles = new TileData[rows * columns];
        }

        bool InBounds(int row, int column)
        {
            return row >= 0 && column >= 0 && row < rowCount && column < columnCount;
        }

        /// <summary>The painted tile, or null for an empty cell or one outside the system.</summary>
        public TileData GetTile(int row, int column)
        {
            if (!InBounds(row, column)) return null;
            TileData tile = tiles[row * columnCount + column];
            return tile == null || tile.Empty ? null : tile;
        }

        public TileData GetTile(TileIndex index)
        {
            return GetTile(index.row, index.column);
        }

        /// <summary>
        /// Sets a cell's data to a copy of <paramref name="other"/> (an empty one erases it). The
        /// cell's object is made by the next <see cref="RefreshAllTiles"/>. Throws for a cell
        /// outside the system.
        /// </summary>
        public void SetTileFrom(int row, int column, TileData other)
        {
            if (!InBounds(row, column))
            {
                throw new IndexOutOfRangeException("Tile (" + row + ", " + column + ") is outside the "
                                                   + rowCount + " x " + columnCount + " tile system.");
            }
            EraseTile(row, column);
            if (other == null || other.Empty) return;
            TileData tile = new TileData();
            tile.CopyFrom(other);
            tiles[row * columnCount + column] = tile;
        }

        /// <summary>Empties one cell and destroys its object; cells outside are ignored.</summary>
        public void EraseTile(int row, int column)
        {
            if (!InBounds(row, column)) return;
            int i = row * columnCount + column;
            TileData tile = tiles[i];
            if (tile == null) return;
            DestroyTileObject(tile);
            tiles[i] = null;
        }

        public void EraseAllTiles()
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                if (tiles[i] == null) continue;
                DestroyTileObject(tiles[i]);
                tiles[i] = null;
            }
        }

        /// <summary>
        /// Makes the missing objects of painted cells; with <see cref="RefreshFlags.Force"/> every
        /// painted cell's object is made anew.
        /// </summary>
        public void RefreshAllTiles(RefreshFlags flags)
        {
            bool force = (flags & RefreshFlags.Force) != 0;
            for (int i = 0; i < tiles.Length; i++)
            {
                TileData tile = tiles[i];
                if (tile == null || tile.Empty) continue;
                if (!force && tile.gameObject != null) continue;
                DestroyTileObject(tile);
                BuildTileObject(tile, i / columnCount, i % columnCount);
            }
        }

        internal void PaintTile(Brush brush, int row, int column, int rotation)
        {
            if (!InBounds(row, column)) return;
            EraseTile(row, column);
            TileData tile = new TileData();
            tile.brush = brush;
            tile.Rotation = rotation;
            tile.PaintedRotation = rotation;
            tile.Empty = false;
            tiles[row * columnCount + column] = tile;
            BuildTileObject(tile, row, column);
        }

        void BuildTileObject(TileData tile, int row, int column)
        {
            if (tile.brush == null || tile.brush.prefab == null) return;
            GameObject go = Instantiate(tile.brush.prefab);
            go.name = tile.brush.prefab.name;
            go.transform.SetParent(transform, false);
            go.transform.localPosition = new Vector3(column * cellSize.x, 0f, -row * cellSize.z);
            go.transform.localRotation = Quaternion.Euler(0f, tile.Rotation * 90f, 0f);
            tile.gameObject = go;
        }

        static void DestroyTileObject(TileData tile)
        {
            if (tile.gameObject != null)
            {
                Destroy(tile.gameObject);
            }
            tile.gameObject = null;
        }
    }
}
