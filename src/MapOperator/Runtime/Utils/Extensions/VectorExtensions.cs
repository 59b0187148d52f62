using System.Collections.Generic;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Extensions
{
    /// <summary>
    /// Conversions between the ground plane (x, z of the world) and 2D vectors.
    /// </summary>
    public static class VectorExtensions
    {
        public static Vector3 ToVector3XZ(this Vector2 v, float y = 0f) => new Vector3(v.x, y, v.y);

        public static Vector3 ToVector3XZ(this Vector2Int v, float y = 0f) => new Vector3(v.x, y, v.y);

        /// <summary>
        /// The point put on the ground plane (height set to y).
        /// </summary>
        public static Vector3 ToVector3XZ(this Vector3 v, float y = 0f) => new Vector3(v.x, y, v.z);

        public static Vector2 ToVector2XZ(this Vector3 v) => new Vector2(v.x, v.z);

        public static Vector2 ToVector2XY(this Vector3 v) => new Vector2(v.x, v.y);

        public static List<Vector2> ToVectors2XZ(this IEnumerable<Vector3> points)
        {
            var result = new List<Vector2>();
            foreach (var point in points)
            {
                result.Add(new Vector2(point.x, point.z));
            }

            return result;
        }

        public static List<Vector3> ToVectors3XZ(this IEnumerable<Vector2> points, float y = 0f)
        {
            var result = new List<Vector3>();
            foreach (var point in points)
            {
                result.Add(new Vector3(point.x, y, point.y));
            }

            return result;
        }

        public static Vector3[] ToVectors3XZAsArray(this IEnumerable<Vector2> points, float y = 0f) => points.ToVectors3XZ(y).ToArray();

        public static Vector3 SetX(this Vector3 v, float x) => new Vector3(x, v.y, v.z);

        public static Vector3 SetY(this Vector3 v, float y) => new Vector3(v.x, y, v.z);

        public static Vector3 SetZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);

        public static Vector2 SetX(this Vector2 v, float x) => new Vector2(x, v.y);

        public static Vector2 SetY(this Vector2 v, float y) => new Vector2(v.x, y);

        /// <summary>
        /// The rotation about the y axis that turns the forward axis from this ground point (x, z)
        /// towards the target.
        /// </summary>
        public static Quaternion LookAt(this Vector2 from, Vector2 target) => (target - from).GetRotation();

        /// <summary>
        /// The rotation about the y axis that turns the forward axis along this ground direction
        /// (x, z); no rotation for a zero direction.
        /// </summary>
        public static Quaternion GetRotation(this Vector2 direction)
        {
            return direction == Vector2.zero ? Quaternion.identity : Quaternion.LookRotation(direction.ToVector3XZ());
        }

        /// <summary>
        /// The rotation that turns the forward axis from this point towards the target.
        /// </summary>
        public static Quaternion LookAt(this Vector3 from, Vector3 target)
        {
            Vector3 direction = target - from;
            return direction == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(direction);
        }

        /// <summary>
        /// The vector turned 90 degrees counter-clockwise.
        /// </summary>
        public static Vector2 Perp(this Vector2 v) => new Vector2(-v.y, v.x);

        /// <summary>
        /// The vector turned 90 degrees clockwise.
        /// </summary>
        public static Vector2 RotateCw90(this Vector2 v) => new Vector2(v.y, -v.x);

        public static Vector2 RotateCcw90(this Vector2 v) => new Vector2(-v.y, v.x);

        /// <summary>
        /// The point turned clockwise by the angle in degrees around the pivot, matching a
        /// rotation about the world's up axis when the point is (x, z).
        /// </summary>
        public static Vector2 RotateAroundPivot(this Vector2 point, Vector2 pivot, float angle)
        {
            float radians = -angle * Mathf.Deg2Rad;
            float sin = Mathf.Sin(radians);
            float cos = Mathf.Cos(radians);
            Vector2 d = point - pivot;
            return pivot + new Vector2(d.x * cos - d.y * sin, d.x * sin + d.y * cos);
        }

        public static void DrawWireCircleXZ(this Vector3 center, float radius, int segments = 24)
        {
            Vector3 previous = center + new Vector3(radius, 0f, 0f);
            for (int i = 1; i <= segments; i++)
            {
                float angle = i * 2f * Mathf.PI / segments;
                Vector3 next = center + new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
                Debug.DrawLine(previous, next);
                previous = next;
            }
        }
    }
}
