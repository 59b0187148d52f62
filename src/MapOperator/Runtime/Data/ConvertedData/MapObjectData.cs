using System.Collections.Generic;
using MapOperator.Runtime.Data.ConvertedData.Interfaces;
using MapOperator.Runtime.Data.Dto;
using Random = Unity.Mathematics.Random;

namespace MapOperator.Runtime.Data.ConvertedData
{
    /// <summary>
    /// An OSM object converted to world space.
    /// </summary>
    public class MapObjectData : IOsmData
    {
        public OsmObject Source { get; }
        public long Id => Source.OsmId;
        public long OsmId => Source.OsmId;
        public Dictionary<string, string> Tags => Source.Tags;
        public UnitySpacePosition UnitySpacePosition { get; }

        public MapObjectData(OsmObject source, UnitySpacePosition unitySpacePosition)
        {
            Source = source;
            UnitySpacePosition = unitySpacePosition;
        }

        /// <summary>
        /// A generator seeded by the object id, so each object always draws the same values.
        /// </summary>
        public Random GetRandom() => Source.GetRandom();
    }
}
