using UnityEngine;

namespace Utilities.Grids
{
    /// <summary>
    /// Conversions for square grids laid on the XZ plane and stored row by row: cell to index,
    /// index to cell, and cell to world position and back.
    /// </summary>
    public static class GridHelper
    {
        public static int CellToIndex(int x, int y, int width)
        {
            return y * width + x;
        }

        public static Cell IndexToCell(int index, int cellSize, int width)
        {
            return new Cell(index % width, index / width);
        }

        public static bool IsOutOfBound(int x, int y, int width, int height)
        {
            return x < 0 || y < 0 || x >= width || y >= height;
        }

        /// <summary>
        /// The size of one cell when cellsCount cells span size.
        /// </summary>
        public static float CalculateCellSize(int cellsCount, float size)
        {
            return size / cellsCount;
        }

        /// <summary>
        /// The world position of the cell's min corner.
        /// </summary>
        public static Vector3 CellToWorldPosition(int x, int y, float cellSize)
        {
            return new Vector3(x * cellSize, 0f, y * cellSize);
        }

        public static Vector3 CellToWorldPosition(int x, int y, float cellSize, Vector3 origin)
        {
            return origin + CellToWorldPosition(x, y, cellSize);
        }

        public static Cell WorldToCellPosition(Vector3 position, float cellSize, Vector3 origin)
        {
            return new Cell(Mathf.FloorToInt((position.x - origin.x) / cellSize),
                Mathf.FloorToInt((position.z - origin.z) / cellSize));
        }

        public static Cell WorldToCellPosition(this Vector3 position, float cellSize)
        {
            return WorldToCellPosition(position, cellSize, Vector3.zero);
        }
    }
}
