using MapOperator.Runtime.Geography.Coordinates;
using Newtonsoft.Json;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// A line or ring of points in mercator meters.
    /// </summary>
    public class OsmGeometry
    {
        [JsonProperty("points")] public GeoMetersCoordinates[] Points { get; set; } = new GeoMetersCoordinates[0];
    }
}
