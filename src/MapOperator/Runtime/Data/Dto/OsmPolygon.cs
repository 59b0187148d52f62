using Newtonsoft.Json;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// An outer ring (or line) with the holes cut out of it.
    /// </summary>
    public class OsmPolygon
    {
        [JsonProperty("polygon")] public OsmGeometry Polygon { get; set; } = new OsmGeometry();

        [JsonProperty("holes")] public OsmGeometry[] Holes { get; set; } = new OsmGeometry[0];
    }
}
