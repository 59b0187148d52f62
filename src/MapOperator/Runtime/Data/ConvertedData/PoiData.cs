using System.Collections.Generic;
using UnityEngine;

namespace MapOperator.Runtime.Data.ConvertedData
{
    /// <summary>
    /// A point of interest attached to a map object: its id, the OSM id it came from, a position on
    /// the map plane and its tags.
    /// </summary>
    public class PoiData
    {
        public long Id { get; }
        public long OsmId { get; }
        public Vector3 Position { get; }
        public Dictionary<string, string> Tags { get; }

        public PoiData(long id, long osmId, Vector3 position, Dictionary<string, string> tags)
        {
            Id = id;
            OsmId = osmId;
            Position = position;
            Tags = tags ?? new Dictionary<string, string>();
        }
    }
}
