using System.Collections.Generic;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Geometry
{
    /// <summary>
    /// Ramer-Douglas-Peucker line simplification.
    /// </summary>
    public static class SimplifyLine
    {
        /// <summary>
        /// Keeps the points that lie farther than the tolerance from the simplified line. Without
        /// high quality, points closer than the tolerance to the previous kept point are dropped first.
        /// </summary>
        public static List<Vector2> Simplify(IList<Vector2> points, double tolerance, bool highQuality = false)
        {
            // The input is copied, so the caller's list is never changed, and fewer than three
            // points come back as a new list.
            var input = new List<Vector2>(points);
            if (input.Count < 3)
            {
                return input;
            }

            if (!highQuality)
            {
                // The radial pass always keeps the first and last point, so the line's endpoints
                // stay fixed.
                input = RadialDistance(input, (float)tolerance);
            }

            // Points are marked rather than collected, so the result keeps the input order
            // whatever order the spans are processed in.
            var keep = new bool[input.Count];
            keep[0] = true;
            keep[input.Count - 1] = true;
            // The spans to split are kept on an explicit stack, so depth does not grow with the
            // point count as recursion would.
            var stack = new Stack<(int, int)>();
            stack.Push((0, input.Count - 1));
            while (stack.Count > 0)
            {
                var (first, last) = stack.Pop();
                float maxDistance = 0f;
                int index = -1;
                for (int i = first + 1; i < last; i++)
                {
                    float distance = Distance.PointSegment(input[i], new Segment2(input[first], input[last]));
                    if (distance > maxDistance)
                    {
                        maxDistance = distance;
                        index = i;
                    }
                }

                // index stays -1 when the span has no inner points or all of them lie on the
                // segment; either way the span needs no split.
                if (index >= 0 && maxDistance > tolerance)
                {
                    keep[index] = true;
                    stack.Push((first, index));
                    stack.Push((index, last));
                }
            }

            var result = new List<Vector2>();
            for (int i = 0; i < input.Count; i++)
            {
                if (keep[i])
                {
                    result.Add(input[i]);
                }
            }

            return result;
        }

        private static List<Vector2> RadialDistance(List<Vector2> points, float tolerance)
        {
            var result = new List<Vector2> { points[0] };
            // Only inner points are tested here; the last point is appended after the loop even
            // when it is within tolerance.
            for (int i = 1; i < points.Count - 1; i++)
            {
                if (Vector2.Distance(points[i], result[result.Count - 1]) > tolerance)
                {
                    result.Add(points[i]);
                }
            }

            result.Add(points[points.Count - 1]);
            return result;
        }
    }
}
