using UnityEngine;

namespace TileMapSystemCamera.Extensions
{
    public static class RayExtensions
    {
        /// <summary>
        /// Where the ray crosses the horizontal plane at height y; false when it runs parallel to it
        /// or away from it.
        /// </summary>
        public static bool TryGetPointAtHeight(this Ray ray, float y, out Vector3 point)
        {
            point = ray.origin;
            if (Mathf.Abs(ray.direction.y) < 1e-6f)
            {
                return false;
            }

            float distance = (y - ray.origin.y) / ray.direction.y;
            if (distance < 0f)
            {
                return false;
            }

            point = ray.GetPoint(distance);
            return true;
        }
    }
}
