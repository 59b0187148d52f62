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
            factorA = (offset.x * directionB.y - offset.y * directionB.x) / denominator;
            factorB = (offset.x * directionA.y - offset.y * directionA.x) / denominator;
            return true;
        }

        public static bool SegmentSegment(Segment2 a, Segment2 b, out Vector2 point) => GeometryUtility.SegmentsIntersect(a.a, a.b, b.a, b.b, out point);
    }
}
