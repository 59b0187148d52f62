using UnityEngine;

namespace MapOperator.Runtime.Utils.Extensions
{
    public static class RectExtensions
    {
        /// <summary>
        /// A square of the given size centred on the position.
        /// </summary>
        public static Rect FromPosition(this Vector2 position, float size) => FromPosition(position, new Vector2(size, size));

        /// <summary>
        /// A rect of the given size centred on the position.
        /// </summary>
        public static Rect FromPosition(this Vector2 position, Vector2 size) => new Rect(position - size * 0.5f, size);

        /// <summary>
        /// The ground-plane (x, z) footprint of the bounds.
        /// </summary>
        public static Rect ToRect(this Bounds bounds) => Rect.MinMaxRect(bounds.min.x, bounds.min.z, bounds.max.x, bounds.max.z);

        /// <summary>
        /// Draws the outline of a ground-plane (x, z) rect with gizmo lines at height 0.
        /// </summary>
        public static void DrawRect(this Rect rect)
        {
            Vector3 a = new Vector3(rect.xMin, 0f, rect.yMin);
            Vector3 b = new Vector3(rect.xMax, 0f, rect.yMin);
            Vector3 c = new Vector3(rect.xMax, 0f, rect.yMax);
            Vector3 d = new Vector3(rect.xMin, 0f, rect.yMax);
            Gizmos.DrawLine(a, b);
            Gizmos.DrawLine(b, c);
            Gizmos.DrawLine(c, d);
            Gizmos.DrawLine(d, a);
        }
    }
}
