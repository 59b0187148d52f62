using System;
using System.Collections.Generic;
using DecisionPopup;
using GameCustomization;
using UI;
using UITools;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class InvalidTileTests
    {
        [Fact]
        public void ATileWithTooFewBuildingsIsRefused() => Play.Run(PickArcticTile, "");

        private static IEnumerable<Func<bool>> PickArcticTile()
        {
            TilesGridController grid = null;
            yield return () => (grid = Object.FindObjectOfType<TilesGridController>()) != null;
            // A click on the globe at Longyearbyen, where the buildings are few and small, then on its tile.
            Play.Call(grid, "EarthManager_OnClickLatLon", 78.22f, 15.65f);
            yield return () => grid.TilerViewReady;
            // The tiler clears its selection a frame after it opens.
            yield return Play.Frames(2);
            ((MapTiler.TileSelector)Play.Get(grid, "tileSelector")).Select(new Vector3Int(17808, 4537, 15));
            grid.ValidateCurrentTile();
            var popup = Object.FindObjectOfType<DecisionPopupController>();
            var continueButton = (TilerContinueGameButton)Play.Get(grid, "continueButton");
            // The first start's offer to start from the player's location may show first.
            yield return () =>
            {
                continueButton.button.onClick.Invoke();
                return popup.CurrentContainerLabel != null && popup.CurrentContainerLabel != PlayFromCurrentLocation.LocationPermissionTranslationKey;
            };
            Assert.Contains("too few buildings", popup.CurrentContainerLabel);
            Assert.Equal(0f, ((CanvasGroup)Play.Get(Object.FindObjectOfType<GameCustomizeController>(), "group")).alpha);
        }
    }
}
