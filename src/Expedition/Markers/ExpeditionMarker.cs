using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;


namespace Expedition.Markers
{
    /// <summary>
    /// Keeps a UI marker pinned to a map tile, re-applying position and scale every frame as the
    /// layer zoom changes.
    /// </summary>
    public class ExpeditionMarker : MonoBehaviour
    {
        private GoogleGeoTileCoordinate _coords;
        private ExpeditionGridController _gridController;

        private Vector2 _offset;

        /// <param name="coords">marker coordinates on the map</param>
        /// <param name="gridController">expedition grid controller pointer</param>
        /// <param name="offset">
        /// Values between 0 and 1.<br/>
        /// 0 - position of the marker will be at the bottom tile corner<br/>
        /// 1 - position of the marker  will be at the upper tile corner
        /// </param>
        public void Init(GoogleGeoTileCoordinate coords, ExpeditionGridController gridController, Vector2 offset)
        {
            _coords = coords;
            _gridController = gridController;
            _offset = GetMapOffset(offset);
        }

        /// <summary>
        /// Runs in LateUpdate so the marker follows the layer after it has been scaled for this
        /// frame.
        /// </summary>
        private void LateUpdate()
        {
            var scale = ExpeditionGridController.GetCurrentLayerScale(_coords.Zoom);
            // The offset is scaled along with the tile so the marker stays at the same relative
            // spot within it.
            var position = ExpeditionGridController.ExpeditionTilesManager.GetTiles(_coords.Zoom).GetTileWorldPosition(_coords.Tx, _coords.Ty, scale) + _offset * scale;
            transform.localScale = new Vector3(scale, scale, 1);
            transform.localPosition = position;
        }

        /// <summary>
        /// Maps a 0-1 offset into tile pixels measured down from the top corner; (0.5, 0.5) gives
        /// (768, -768), and y = 1 gives 0.
        /// </summary>
        private static Vector2 GetMapOffset(Vector2 globalOffset)
        {
            const float mapSize = 1536;
            return new Vector2(mapSize * globalOffset.x, -(mapSize - mapSize * globalOffset.y));
        }
    }
}
