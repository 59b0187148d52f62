using UnityEngine;

namespace Utilities.Grids
{
    public static class DirectionsHelper
    {
        /// <summary>
        /// No move first, then the eight compass steps on the XZ plane clockwise from north (+Z).
        /// </summary>
        public static readonly Vector3[] CompassDirections =
        {
            Vector3.zero,
            new Vector3(0, 0, 1),
            new Vector3(1, 0, 1),
            new Vector3(1, 0, 0),
            new Vector3(1, 0, -1),
            new Vector3(0, 0, -1),
            new Vector3(-1, 0, -1),
            new Vector3(-1, 0, 0),
            new Vector3(-1, 0, 1)
        };
    }
}
