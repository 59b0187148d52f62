/*
 * After base init, shifts its coordinate 25 back on both tile axes, sets its rect to 50 times the
 * grid tile resolution on each side and clears rotation.
 */
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;

namespace Expedition.Markers
{
    public class GridMarker : DefaultMarker
    {
        public override Marker Init(MarkerData data)
        {
            base.Init(data);
            Coords = new GoogleGeoTileCoordinate(Coords.Tx - 25, Coords.Ty-25, Coords.Zoom);
            RectTransform rect = transform as RectTransform;
            rect.sizeDelta = new Vector2(50 * ExpeditionGrid.TileResolution, 50 * ExpeditionGrid.TileResolution);
            rect.localRotation = Quaternion.identity;
            return this;
        }
    }
}
