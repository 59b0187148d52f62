using System.Collections;
using System.Collections.Generic;
using MapOperator.Runtime.Geography.PositionMappers;
using UnityEngine;

namespace MapOperator.Runtime.Geography.Tiles
{
    /// <summary>
    /// A rectangle of tiles with an optional border ring around it. StartingTile is the south-west
    /// tile of the rectangle itself (the given tile for BottomLeft), the world origin; Tiles[x, y]
    /// runs from the south-west tile of the border east and north.
    /// </summary>
    public class TileGrid : IEnumerable<UnityTile>
    {
        public GoogleTile ZeroTile { get; }
        public GoogleTile StartingTile { get; }
        public int Width { get; }
        public int Height { get; }
        public Vector2Int Border { get; }
        public int WidthWithBorder => Width + 2 * Border.x;
        public int HeightWithBorder => Height + 2 * Border.y;
        public TileGridAlignment Alignment { get; }
        public UnityTile[,] Tiles { get; }

        public TileGrid(GoogleTile zeroTile, Vector2Int size, Vector2Int border, TileGridAlignment alignment)
        {
            ZeroTile = zeroTile;
            Width = size.x;
            Height = size.y;
            Border = border;
            Alignment = alignment;

            // Google rows grow south, so the south-west tile has the largest Ty.
            int southRow = alignment == TileGridAlignment.TopLeft ? zeroTile.Ty + Height - 1 : zeroTile.Ty;
            StartingTile = new GoogleTile(zeroTile.Tx, southRow, zeroTile.Zoom);

            Tiles = new UnityTile[WidthWithBorder, HeightWithBorder];
            for (int x = 0; x < WidthWithBorder; x++)
            {
                for (int y = 0; y < HeightWithBorder; y++)
                {
                    Tiles[x, y] = new UnityTile(x - border.x, y - border.y, StartingTile.OffsetTile(x - border.x, border.y - y));
                }
            }
        }

        public bool IsBorder(UnityTile tile)
        {
            return tile.Tx < 0 || tile.Ty < 0 || tile.Tx >= Width || tile.Ty >= Height;
        }

        public UnityTile GetTile(GoogleTile googleTile)
        {
            int x = googleTile.Tx - StartingTile.Tx + Border.x;
            int y = StartingTile.Ty - googleTile.Ty + Border.y;
            if (googleTile.Zoom != StartingTile.Zoom || x < 0 || y < 0 || x >= WidthWithBorder || y >= HeightWithBorder)
            {
                return null;
            }

            return Tiles[x, y];
        }

        /// <summary>
        /// World rectangle of the grid without or with its border.
        /// </summary>
        public Rect GetGridBound(IPositionMapper mapper, bool withBorder = false)
        {
            float size = mapper.GetUnityTileSize(StartingTile.GetTsmCoordinate());
            Vector3 origin = mapper.ToUnitySpace(StartingTile.GetMinMeters());
            if (withBorder)
            {
                return new Rect(origin.x - Border.x * size, origin.z - Border.y * size, WidthWithBorder * size, HeightWithBorder * size);
            }

            return new Rect(origin.x, origin.z, Width * size, Height * size);
        }

        public IEnumerator<UnityTile> GetEnumerator()
        {
            foreach (var tile in Tiles)
            {
                yield return tile;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
