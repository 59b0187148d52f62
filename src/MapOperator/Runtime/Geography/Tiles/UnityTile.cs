using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;

namespace MapOperator.Runtime.Geography.Tiles
{
    /// <summary>
    /// A tile of a TileGrid: Tx and Ty are its column and row counted from the grid's starting
    /// tile, which is the world origin; border tiles have them below zero or past the size.
    /// </summary>
    public class UnityTile
    {
        public int Tx { get; }
        public int Ty { get; }
        public GoogleTile GoogleTile { get; }

        public UnityTile(int tx, int ty, GoogleTile googleTile)
        {
            Tx = tx;
            Ty = ty;
            GoogleTile = googleTile;
        }

        public TmsGeoTileCoordinate GetTsmCoordinate() => GoogleTile.GetTsmCoordinate();

        /// <summary>
        /// Centre of the tile in world space for the given tile size.
        /// </summary>
        public Vector3 GetWorldPosition(float tileSize) => new Vector3((Tx + 0.5f) * tileSize, 0f, (Ty + 0.5f) * tileSize);

        public override string ToString() => $"{Tx},{Ty} ({GoogleTile})";
    }
}
