using MapOperator.Runtime.Data.Dto;
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// An object made from an OSM point, which it keeps.
    /// </summary>
    public class OsmPointsObject : SimpleMapObject
    {
        public OsmPoint OsmPoint { get; }

        public OsmPointsObject(OsmPoint osmPoint, Vector3 position) : base(osmPoint.OsmId, position)
        {
            OsmPoint = osmPoint;
        }
    }
}
