using System;
using System.Collections.Generic;
using System.Linq;
using Cameras;
using Expedition;
using Expedition.Markers;
using MapOperator.Runtime.TileSelector;
using UI.MapIcons;
using UI.Tooltips;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ExpeditionViewTests
    {
        [Fact]
        public void ExpeditionViewKeyOpensTheMapWithTheZoneMarkedAndItsPlacesNamedThenClosesIt() => Play.Run(OpenAndClose);

        private static IEnumerable<Func<bool>> OpenAndClose()
        {
            yield return Play.Started;
            var grid = Object.FindObjectOfType<ExpeditionGridController>();
            // What the expedition view key calls.
            grid.SetExpeditionState(true);
            yield return () => ExpeditionView.Active && !GameCamera.Active.UnityCamera.enabled;

            // The player's zone is marked over the whole grid, and the markers follow the map's layer.
            var markers = grid.GetComponent<ExpeditionMarkerController>();
            var canvas = (RectTransform)Play.Get(markers, "canvas");
            ZoneMarker zone = canvas.GetComponentInChildren<ZoneMarker>();
            float side = ExpeditionGrid.MapSize * ExpeditionGrid.TileResolution;
            Assert.Equal(new Vector2(side, side), ((RectTransform)Play.Get(zone, "zone")).sizeDelta);
            Assert.Equal(grid.GetComponent<TileLayers>().GetMoveLayer(15).position, canvas.position);

            // The pointer over a tile's place shows its tooltip, and leaving it hides it.
            PoiTooltipTrigger place = Object.FindObjectsOfType<PoiMapIcon>().First().PoiTooltipTrigger;
            Play.Call(place, "OnMouseEnter");
            var tooltip = TooltipManager.Instance.GetTooltipByType<PoiTooltip>();
            yield return () => tooltip.gameObject.activeSelf;
            Play.Call(place, "OnMouseExit");
            Assert.False(tooltip.gameObject.activeSelf);

            // The key again closes it and brings the local map back.
            grid.SetExpeditionState(false);
            yield return () => !ExpeditionView.Active && GameCamera.Active.UnityCamera.enabled;
        }
    }
}
