using System.Collections.Generic;
using Newtonsoft.Json;

namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// An OpenStreetMap object with its id and tags. Objects made by the game get negative ids.
    /// </summary>
    public abstract class OsmObject
    {
        [JsonProperty("id")] public long OsmId { get; set; }

        [JsonProperty("tags")] public Dictionary<string, string> Tags { get; set; } = new Dictionary<string, string>();

        [JsonIgnore] public long ID => OsmId;
    }
}
