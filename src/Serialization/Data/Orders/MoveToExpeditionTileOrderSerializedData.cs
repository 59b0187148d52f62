/*
 * Saves a move-to-expedition-tile order as the target tile's coordinates, on top of the shared
 * order fields.
 */
using Expedition;
using Gameplay.Units.Orders;
using MapOperator.Runtime.Geography.Coordinates;
using Newtonsoft.Json;

namespace Serialization.Data.Orders
{
    public class MoveToExpeditionTileOrderSerializedData : OrderSerializedData
    {
        [JsonProperty]
        public GoogleGeoTileCoordinate TileCoords { get; private set; }

        [JsonConstructor]
        private MoveToExpeditionTileOrderSerializedData()
        {
        }

        public MoveToExpeditionTileOrderSerializedData(MoveToExpeditionTileOrder moveOrder) : base(moveOrder)
        {
            TileCoords = moveOrder.Tile.Coords;
        }

        /// <summary>
        /// Looks the tile up by zoom level and coordinates. If it is missing or is not an
        /// ExpeditionTilerTile, this returns null, and DeserializeOrder then yields no order.
        /// </summary>
        protected override Order Deserialize()
        {
            var tile = ExpeditionGridController.ExpeditionTilesManager.GetTiles(TileCoords.Zoom)
                .GetTile(TileCoords) as ExpeditionTilerTile;

            return tile == null
                ? null
                : new MoveToExpeditionTileOrder(tile, false);
        }
    }
}
