/*
 * Places an antenna marker on the expedition canvas at its tower's position. It broadcasts the
 * signal radius, four tiles in world units, on init and broadcasts 0 on destroy.
 */
using System;
using Gameplay.Rebuilding.Towers;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace Expedition.Markers
{
    public class Antenna : DefaultMarker
    {
        public static Action<float> OnRadiusChanged;
        
        private float _radius;
        public static Vector3 antenaPosition;

        [SerializeField] private RectTransform signal;


        public override void Init()
        {
            SetRadius();
            // World XZ divided by the map's world extent gives a 0–1 fraction, which is then
            // scaled by the map's pixel extent; a tower halfway across the map lands halfway
            // across the canvas.
            var data = (AntennaMarkerData) Data;
            ((RectTransform)transform).anchoredPosition = data.Antenna.Position.ToVector2XZ() /
                                                          (ExpeditionGrid.TileWorldSize *
                                                           ExpeditionGrid.MapSize) * (ExpeditionGrid.TileResolution *
                                                           ExpeditionGrid.MapSize);
            antenaPosition = data.Antenna.Position;
            OnRadiusChanged?.Invoke(_radius);
            // Called last so the default downward shift is applied on top of the computed
            // position.
            base.Init();
        }

        private void OnDestroy()
        {
            _radius = 0f;
            OnRadiusChanged?.Invoke(_radius);
        }

        private void SetRadius()
        {
            _radius = ExpeditionGrid.TileWorldSize * 4f;
            var tilerRadius = ExpeditionGrid.WorldToGrid(_radius);
            signal.sizeDelta = new Vector2(tilerRadius, tilerRadius);
        }
    }
}
