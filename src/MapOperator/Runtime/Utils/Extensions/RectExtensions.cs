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
    }
}
