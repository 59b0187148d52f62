using MapOperator.Runtime.Data.Dto;
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// An object made from an OSM point, which it keeps.
    /// </summary>
    public class OsmPointsObject : MapObject
    {
        public OsmPoint OsmPoint { get; }
        public Vector3 Position { get; }

        public OsmPointsObject(OsmPoint osmPoint, Vector3 position)
        {
            OsmPoint = osmPoint;
            Position = position;
        }

        public override long ID => OsmPoint.OsmId;
    }
}
