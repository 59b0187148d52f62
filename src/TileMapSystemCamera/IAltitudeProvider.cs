using UnityEngine;

namespace TileMapSystemCamera
{
    /// <summary>
    /// Height of the ground under a point.
    /// </summary>
    public interface IAltitudeProvider
    {
        float GetAltitude(Vector3 position);
    }
}
