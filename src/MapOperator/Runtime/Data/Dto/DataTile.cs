/*
 * Lists start empty, so a response that lacks a key still leaves an empty list rather than null.
 * MapData.AddTile merges a tile in the order points, buildings, roads, areas, ways. MapData.Save
 * writes a snapshot back in this same shape.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Geography.Coordinates;
using Newtonsoft.Json;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// The OpenStreetMap objects of one map tile, as served by the data endpoint.
    /// </summary>
    public class DataTile
    {
        /// <summary>
        /// Read from the "tile" key; MapData's merge ignores it.
        /// </summary>
        [JsonProperty("tile")] public GoogleGeoTileCoordinate Coords { get; set; }
        [JsonProperty("points")] public List<OsmPoint> Points { get; set; } = new List<OsmPoint>();
        [JsonProperty("ways")] public List<OsmWay> Ways { get; set; } = new List<OsmWay>();
        [JsonProperty("areas")] public List<OsmArea> Areas { get; set; } = new List<OsmArea>();
        [JsonProperty("buildings")] public List<OsmBuilding> Buildings { get; set; } = new List<OsmBuilding>();
        [JsonProperty("roads")] public List<OsmRoad> Roads { get; set; } = new List<OsmRoad>();
    }
}
