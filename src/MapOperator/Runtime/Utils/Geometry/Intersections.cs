using UnityEngine;

namespace MapOperator.Runtime.Utils.Geometry
{
    public static class Intersections
    {
        /// <summary>
        /// Where two segments meet: a point (PointA), or an overlap from PointA to PointB.
        /// </summary>
        public struct IntersectionSegmentSegment2
        {
            public IntersectionType Type;
            public Vector2 PointA;
            public Vector2 PointB;
        }

        public enum IntersectionType
        {
            None,
            Point,
            Segment
        }
    }
}
