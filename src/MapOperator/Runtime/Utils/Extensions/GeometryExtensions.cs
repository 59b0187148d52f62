/*
 * Draws geometry segments as debug lines. 2D segments are first lifted onto the ground plane
 * through ToVector3XZ.
 */
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Extensions
{
    public static class GeometryExtensions
    {
        public static void DrawSegment3(this Segment3 segment) => Debug.DrawLine(segment.a, segment.b);

        public static void DrawSegment2XZ(this Segment2 segment) => Debug.DrawLine(segment.a.ToVector3XZ(), segment.b.ToVector3XZ());
    }
}
