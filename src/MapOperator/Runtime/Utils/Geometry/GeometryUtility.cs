/*
 * Low-level helpers shared by the geometry classes: interpolation, closest points on segments,
 * shoelace area, even-odd containment and segment crossing. Rings are point lists whose last point
 * joins back to the first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Geometry
{
    public static class GeometryUtility
    {
        public static Vector2 PointOnSegment2(Vector2 a, Vector2 b, float t) => a + (b - a) * t;

        public static Vector3 PointOnSegment3(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        public static Vector2 ClosestPointOnSegment2(Vector2 point, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float lengthSqr = ab.sqrMagnitude;
            if (lengthSqr < 1e-12f)
            {
                return a;
            }

            // t is the projection of the point onto ab in segment lengths, clamped to stay on the
            // segment; a=(0,0), b=(2,0), point (3,1) gives t=1.5, clamped to 1, so b is returned.
            float t = Mathf.Clamp01(Vector2.Dot(point - a, ab) / lengthSqr);
            return a + ab * t;
        }

        public static Vector3 ClosestPointOnSegment3(Vector3 point, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float lengthSqr = ab.sqrMagnitude;
            if (lengthSqr < 1e-12f)
            {
                return a;
            }

            float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSqr);
            return a + ab * t;
        }

        /// <summary>
        /// Shoelace signed area: positive for counter-clockwise rings.
        /// </summary>
        public static float SignedArea(IReadOnlyList<Vector2> ring)
        {
            double sum = 0;
            // j trails i by one around the ring, so the first pass pairs the last point with the
            // first and closes the ring.
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                sum += (double)ring[j].x * ring[i].y - (double)ring[i].x * ring[j].y;
            }

            return (float)(sum * 0.5);
        }

        /// <summary>
        /// Even-odd point in polygon test.
        /// </summary>
        public static bool PointInPolygon(Vector2 point, IReadOnlyList<Vector2> ring)
        {
            bool inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                Vector2 pi = ring[i];
                Vector2 pj = ring[j];
                // Counts crossings of a ray cast in +x: an edge counts only when it straddles the
                // point's y, and the strict comparison stops a vertex shared by two edges counting
                // twice; straddling edges never have equal y, so the division is safe.
                if ((pi.y > point.y) != (pj.y > point.y) && point.x < (pj.x - pi.x) * (point.y - pi.y) / (pj.y - pi.y) + pi.x)
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        public static bool SegmentsIntersect(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 intersection)
        {
            intersection = Vector2.zero;
            Vector2 r = a2 - a1;
            Vector2 s = b2 - b1;
            float denominator = r.x * s.y - r.y * s.x;
            // Parallel and collinear segments report no intersection, even when they overlap.
            if (Mathf.Abs(denominator) < 1e-9f)
            {
                return false;
            }

            Vector2 qp = b1 - a1;
            // t and u are the fractions along a and b where the lines meet; both must lie in [0,
            // 1], endpoints included.
            float t = (qp.x * s.y - qp.y * s.x) / denominator;
            float u = (qp.x * r.y - qp.y * r.x) / denominator;
            if (t < 0f || t > 1f || u < 0f || u > 1f)
            {
                return false;
            }

            intersection = a1 + r * t;
            return true;
        }
    }
}
