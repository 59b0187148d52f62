/*
 * Finds ground height by casting down from 1000 units above the position against the Tile layer; a
 * miss yields 0.
 */
namespace Cameras
{
    using TileMapSystemCamera;
    using UnityEngine;

    public class GameCameraAltitudeProvider : IAltitudeProvider
    {
        public float GetAltitude(Vector3 position)
        {
            Physics.Raycast(position + new Vector3(0, 1000, 0), Vector3.down, out var raycastHit, float.MaxValue, 1 << LayerMask.NameToLayer("Tile"));
            return raycastHit.point.y;
        }
    }
}
