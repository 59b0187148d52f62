/*
 * One cell of the pathfinding grid: its grid indices, the map tile it stands for, the A* costs and
 * the back-link used to rebuild a path.
 */
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;
using Zenject;

namespace Expedition.Pathfinding
{
    public class ExpeditionTilePathNode
    {
        public readonly int X;
        public readonly int Y;

        public int GCost;
        public int HCost;
        /// <summary>
        /// Equals GCost + HCost only after CalculateFCost runs; changing either cost without
        /// calling it leaves FCost stale.
        /// </summary>
        public int FCost;

        public bool IsWalkable;
        public readonly bool IsInZone;
        public GoogleGeoTileCoordinate TileCoords { get; private set; }
        public ExpeditionTilePathNode CameFromNode;

        public ExpeditionTilePathNode(int x, int y, GoogleGeoTileCoordinate coord)
        {
            TileCoords = coord;
            X = x;
            Y = y;

            IsWalkable = true;
            // Fixed at construction from the tile coordinate; Load skips zone tiles, so they keep
            // the walkable default.
            IsInZone = ExpeditionGrid.IsInZone(TileCoords);
        }

        public void CalculateFCost()
        {
            FCost = GCost + HCost;
        }

        /// <summary>
        /// Marks whether the tile can be walked through; the area type is not kept.
        /// </summary>
        public void Validate(ExpeditionTileValidator.TileAreaType areaType, bool isWalkable)
        {
            IsWalkable = isWalkable;
        }

        public override string ToString()
        {
            return X + "," + Y;
        }
    }
}
