/*
 * On init, moves the marker down by one tile's resolution in canvas units.
 */
using UnityEngine;

namespace Expedition.Markers
{
    public class DefaultMarker : Marker
    {
        public override void Init()
        {
            ((RectTransform)transform).anchoredPosition += Vector2.down * ExpeditionGrid.TileResolution;
        }
    }
}
