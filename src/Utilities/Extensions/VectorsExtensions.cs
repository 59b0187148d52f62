/*
 * Small vector helpers: random values drawn between a vector's x and y, clamping a point into a
 * Rect, a uniform Vector3 built from one float, and a squared-distance range test.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Utilities.Extensions
{
    public static class VectorsExtensions
    {
        public static float GetRandom(this Vector2 vector)
        {
            return Random.Range(vector.x, vector.y);
        }

        /// <summary>
        /// The int overload of Random.Range excludes the maximum, so (1, 4) yields 1, 2 or 3,
        /// unlike the float version above, which can return either end.
        /// </summary>
        public static int GetRandom(this Vector2Int vector)
        {
            return Random.Range(vector.x, vector.y);
        }

        public static Vector2 ClampToRect(this Vector2 vector, Rect rect)
        {
            var x = vector.x;
            var y = vector.y;
            // Each axis is clamped on its own, so a point outside a corner moves onto that corner.
            if (vector.x > rect.xMax)
            {
                x = rect.xMax;
            }

            if (vector.x < rect.xMin)
            {
                x = rect.xMin;
            }

            if (vector.y > rect.yMax)
            {
                y = rect.yMax;
            }

            if (vector.y < rect.yMin)
            {
                y = rect.yMin;
            }

            return new Vector2(x, y);
        }
        
        public static Vector3 Vector3(float i)
        {
            return new Vector3(i,i,i);
        }

        public static bool InDistance(this Vector3 v, Vector3 v1, float distance)
        {
            // Comparing squared lengths avoids a square root; a distance of 3 accepts any
            // sqrMagnitude up to and including 9.
            return (v-v1).sqrMagnitude <= distance * distance;
        }
    }
}
