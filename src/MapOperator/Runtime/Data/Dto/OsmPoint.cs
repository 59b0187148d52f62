/*
 * An OSM object at one position in mercator meters, read from "point".
 */
using MapOperator.Runtime.Geography.Coordinates;
using Newtonsoft.Json;

namespace MapOperator.Runtime.Data.Dto
{
    public class OsmPoint : OsmObject
    {
        [JsonProperty("point")] public GeoMetersCoordinates Point { get; set; }
    }
}
