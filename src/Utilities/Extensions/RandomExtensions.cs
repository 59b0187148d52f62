using UnityEngine;

namespace Utilities.Extensions
{
    public static class RandomExtensions
    {
        /// <summary>
        /// A random point inside the unit circle, laid on the XZ plane.
        /// </summary>
        public static Vector3 InsideUnitCircle3XZ
        {
            get
            {
                Vector2 point = Random.insideUnitCircle;
                return new Vector3(point.x, 0f, point.y);
            }
        }
    }
}
