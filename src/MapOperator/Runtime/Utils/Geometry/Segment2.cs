using System;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Geometry
{
    /// <summary>
    /// A 2D line segment from a to b.
    /// </summary>
    [Serializable]
    public struct Segment2
    {
        public Vector2 a;
        public Vector2 b;

        public Segment2(Vector2 a, Vector2 b)
        {
            this.a = a;
            this.b = b;
        }

        public Vector2 Direction => (b - a).normalized;
        public Vector2 Center => (a + b) * 0.5f;
        public float Length => Vector2.Distance(a, b);

        /// <summary>
        /// The point at fraction t of the way from a to b (not clamped).
        /// </summary>
        public Vector2 GetPoint(float t) => GeometryUtility.PointOnSegment2(a, b, t);

        /// <summary>
        /// Count evenly spaced points from a to b, both included (a alone for a count of 1).
        /// </summary>
        public Vector2[] GetPoints(int count)
        {
            if (count <= 0)
            {
                return new Vector2[0];
            }

            var points = new Vector2[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = count == 1 ? a : GetPoint(i / (float)(count - 1));
            }

            return points;
        }

        public Vector2 ClosestPoint(Vector2 point) => GeometryUtility.ClosestPointOnSegment2(point, a, b);

        public float Distance(Vector2 point) => Vector2.Distance(point, ClosestPoint(point));

        public override string ToString() => $"{a} -> {b}";
    }
}
