using UnityEngine;

namespace MapOperator.Runtime.Collision
{
    /// <summary>
    /// Square cells over a rectangle of the ground plane; cells covered by placed objects are
    /// blocked so other objects are not placed there.
    /// </summary>
    public class CollisionGrid
    {
        private readonly bool[,] _blocked;

        public Rect Bound { get; }
        public float CellSize { get; }
        public int Width => _blocked.GetLength(0);
        public int Height => _blocked.GetLength(1);

        public CollisionGrid(Rect bound, float cellSize)
        {
            Bound = bound;
            CellSize = Mathf.Max(0.01f, cellSize);
            _blocked = new bool[Mathf.Max(1, Mathf.CeilToInt(bound.width / CellSize)), Mathf.Max(1, Mathf.CeilToInt(bound.height / CellSize))];
        }

        /// <summary>
        /// Blocks the cells whose centres lie in the rectangle of the given half extents, turned by
        /// the angle (degrees, clockwise seen from above, as a rotation about the up axis).
        /// </summary>
        public void Block(Vector2 center, Vector2 halfExtents, float angle)
        {
            float radians = angle * Mathf.Deg2Rad;
            float cos = Mathf.Cos(radians);
            float sin = Mathf.Sin(radians);
            float reach = halfExtents.magnitude;
            int minX = ToCell(center.x - reach - Bound.xMin, Width);
            int maxX = ToCell(center.x + reach - Bound.xMin, Width);
            int minY = ToCell(center.y - reach - Bound.yMin, Height);
            int maxY = ToCell(center.y + reach - Bound.yMin, Height);
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    Vector2 d = CellCenter(x, y) - center;
                    float localX = d.x * cos - d.y * sin;
                    float localY = d.x * sin + d.y * cos;
                    if (Mathf.Abs(localX) <= halfExtents.x && Mathf.Abs(localY) <= halfExtents.y)
                    {
                        _blocked[x, y] = true;
                    }
                }
            }
        }

        public bool IsBlocked(Vector2 position)
        {
            int x = Mathf.FloorToInt((position.x - Bound.xMin) / CellSize);
            int y = Mathf.FloorToInt((position.y - Bound.yMin) / CellSize);
            return x < 0 || y < 0 || x >= Width || y >= Height || _blocked[x, y];
        }

        public Vector2 CellCenter(int x, int y) => new Vector2(Bound.xMin + (x + 0.5f) * CellSize, Bound.yMin + (y + 0.5f) * CellSize);

        private int ToCell(float offset, int count) => Mathf.Clamp(Mathf.FloorToInt(offset / CellSize), 0, count - 1);
    }
}
