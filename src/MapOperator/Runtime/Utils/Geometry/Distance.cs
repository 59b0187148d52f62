/*
 * Point-to-segment distances go through the closest point on the segment; the point-to-line
 * distance measures to the infinite line.
 */
using UnityEngine;

namespace MapOperator.Runtime.Utils.Geometry
{
    public static class Distance
    {
        public static float PointSegment(Vector2 point, Segment2 segment)
        {
            return Vector2.Distance(point, GeometryUtility.ClosestPointOnSegment2(point, segment.a, segment.b));
        }

        public static float PointSegment(Vector3 point, Segment3 segment)
        {
            return Vector3.Distance(point, GeometryUtility.ClosestPointOnSegment3(point, segment.a, segment.b));
        }

        public static float PointLine(Vector2 point, Vector2 origin, Vector2 direction)
        {
            Vector2 d = direction.normalized;
            Vector2 offset = point - origin;
            // The 2D cross product with the unit direction is the perpendicular distance; a zero
            // direction normalizes to zero and always gives 0.
            return Mathf.Abs(offset.x * d.y - offset.y * d.x);
        }
    }
}
