/*
 * Sizes the zone rectangle to a square whose sides are MapSize times TileResolution, then runs the
 * base marker initialization.
 */
using UnityEngine;

namespace Expedition.Markers
{
    public class ZoneMarker : DefaultMarker
    {
        [SerializeField] private RectTransform zone;

        public override void Init()
        {
            zone.sizeDelta = new Vector2(ExpeditionGrid.MapSize * ExpeditionGrid.TileResolution, 
                ExpeditionGrid.MapSize * ExpeditionGrid.TileResolution);
            base.Init();
        }
    }
}
