using UnityEngine;

namespace MapOperator.Runtime.Utils.Geometry
{
    /// <summary>
    /// The point of a segment nearest to a given point.
    /// </summary>
    public static class Closest
    {
        public static Vector2 PointSegment(Vector2 point, Segment2 segment) => GeometryUtility.ClosestPointOnSegment2(point, segment.a, segment.b);

        public static Vector3 PointSegment(Vector3 point, Segment3 segment) => GeometryUtility.ClosestPointOnSegment3(point, segment.a, segment.b);

        /// <summary>
        /// The factor is the position of the nearest point along a to b, from 0 at a to 1 at b.
        /// </summary>
        public static Vector3 PointSegment(Vector3 point, Vector3 a, Vector3 b, out float factor)
        {
            Vector3 ab = b - a;
            float lengthSqr = ab.sqrMagnitude;
            factor = lengthSqr < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSqr);
            return a + ab * factor;
        }
    }
}
