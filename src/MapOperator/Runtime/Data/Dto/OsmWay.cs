/*
 * An OSM object with polygons under "geometry"; the array starts empty.
 */
using Newtonsoft.Json;

namespace MapOperator.Runtime.Data.Dto
{
    public class OsmWay : OsmObject
    {
        [JsonProperty("geometry")] public OsmPolygon[] Geometry { get; set; } = new OsmPolygon[0];
    }
}
