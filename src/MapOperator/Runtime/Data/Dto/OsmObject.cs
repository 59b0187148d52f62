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

        [JsonIgnore]
        public long ID
        {
            get => OsmId;
            set => OsmId = value;
        }

        /// <summary>
        /// A generator seeded by the id, so the object always draws the same values.
        /// </summary>
        public Unity.Mathematics.Random GetRandom() => Unity.Mathematics.Random.CreateFromIndex((uint)(OsmId ^ (OsmId >> 32)));

        /// <summary>
        /// A copy with its own tag dictionary; geometry arrays are shared.
        /// </summary>
        public OsmObject Clone()
        {
            var copy = (OsmObject)MemberwiseClone();
            copy.Tags = Tags != null ? new Dictionary<string, string>(Tags) : new Dictionary<string, string>();
            return copy;
        }
    }
}
