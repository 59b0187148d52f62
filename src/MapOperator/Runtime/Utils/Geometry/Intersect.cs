/*
 * Intersection queries built on GeometryUtility.SegmentsIntersect, adding unclamped factors for
 * infinite lines and a result that also describes collinear overlaps.
 */
using UnityEngine;

namespace MapOperator.Runtime.Utils.Geometry
{
    public static class Intersect
    {
        /// <summary>
        /// Intersection of the lines originA + directionA * factorA and originB + directionB * factorB.
        /// False for parallel lines, with both factors 0.
        /// </summary>
        public static bool LineLineIntersectionFactors(Vector2 originA, Vector2 directionA, Vector2 originB, Vector2 directionB, out float factorA, out float factorB)
        {
            float denominator = directionA.x * directionB.y - directionA.y * directionB.x;
            if (Mathf.Abs(denominator) < 1e-9f)
            {
                factorA = 0f;
                factorB = 0f;
                return false;
            }

            Vector2 offset = originB - originA;
            // Cramer's rule; the factors are in units of each direction vector and unclamped. A
            // from (0,0) along (1,0), B from (2,-1) along (0,1): denominator 1, factorA = 2,
            // factorB = 1, both reaching (2,0).
            factorA = (offset.x * directionB.y - offset.y * directionB.x) / denominator;
            factorB = (offset.x * directionA.y - offset.y * directionA.x) / denominator;
            return true;
        }

        /// <summary>
        /// Whether the segment a1 to a2 crosses the segment b1 to b2.
        /// </summary>
        public static bool SegmentSegment(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2) => GeometryUtility.SegmentsIntersect(a1, a2, b1, b2, out _);

        public static bool SegmentSegment(Segment2 a, Segment2 b, out Vector2 point) => GeometryUtility.SegmentsIntersect(a.a, a.b, b.a, b.b, out point);

        /// <summary>
        /// The crossing point of two segments, or the shared part of two collinear overlapping ones.
        /// </summary>
        public static bool SegmentSegment(Segment2 a, Segment2 b, out Intersections.IntersectionSegmentSegment2 intersection)
        {
            intersection = default;
            // A proper crossing is tried first; PointA and PointB both hold the point so either
            // can be read.
            if (GeometryUtility.SegmentsIntersect(a.a, a.b, b.a, b.b, out var point))
            {
                intersection.Type = Intersections.IntersectionType.Point;
                intersection.PointA = point;
                intersection.PointB = point;
                return true;
            }

            Vector2 direction = a.b - a.a;
            float lengthSqr = direction.sqrMagnitude;
            // Reached only when the crossing test fails, which includes every parallel pair; an
            // overlap needs both of b's endpoints within 1e-5 of a's line, and a zero-length a is
            // rejected.
            if (lengthSqr < 1e-12f || Distance.PointLine(b.a, a.a, direction) > 1e-5f || Distance.PointLine(b.b, a.a, direction) > 1e-5f)
            {
                return false;
            }

            float t0 = Vector2.Dot(b.a - a.a, direction) / lengthSqr;
            float t1 = Vector2.Dot(b.b - a.a, direction) / lengthSqr;
            // b's endpoints as fractions along a, ordered and clipped to [0, 1]; from > to means
            // the collinear segments are disjoint, and touching at one end gives from == to, a
            // zero-length Segment result.
            float from = Mathf.Max(0f, Mathf.Min(t0, t1));
            float to = Mathf.Min(1f, Mathf.Max(t0, t1));
            if (from > to)
            {
                return false;
            }

            intersection.Type = Intersections.IntersectionType.Segment;
            intersection.PointA = a.a + direction * from;
            intersection.PointB = a.a + direction * to;
            return true;
        }
    }
}
