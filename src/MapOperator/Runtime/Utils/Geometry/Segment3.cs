using System;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Geometry
{
    /// <summary>
    /// A 3D line segment from a to b.
    /// </summary>
    [Serializable]
    public struct Segment3
    {
        public Vector3 a;
        public Vector3 b;

        public Segment3(Vector3 a, Vector3 b)
        {
            this.a = a;
            this.b = b;
        }

        public Vector3 Direction => (b - a).normalized;
        public Vector3 Center => (a + b) * 0.5f;
        public float Length => Vector3.Distance(a, b);

        /// <summary>
        /// The point at fraction t of the way from a to b (not clamped).
        /// </summary>
        public Vector3 GetPoint(float t) => GeometryUtility.PointOnSegment3(a, b, t);

        public Vector3 ClosestPoint(Vector3 point) => GeometryUtility.ClosestPointOnSegment3(point, a, b);

        /// <summary>
        /// The segment projected on the ground plane (x, z).
        /// </summary>
        public Segment2 ToSegment2XZ() => new Segment2(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

        public override string ToString() => $"{a} -> {b}";
    }
}
