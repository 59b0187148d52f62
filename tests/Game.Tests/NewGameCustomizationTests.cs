using System;
using System.Collections.Generic;
using Controllers.Time;
using GameCustomization;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Level = GameCustomization.DifficultyLevelCalculator.DifficultyLevel;

namespace Game.Tests
{
    public class NewGameCustomizationTests
    {
        [Fact]
        public void TheChosenSettingsReachTheStartedGame() => Play.Run(CustomizeAndStart, "");

        private static IEnumerable<Func<bool>> CustomizeAndStart()
        {
            TilesGridController grid = null;
            yield return () => (grid = Object.FindObjectOfType<TilesGridController>()) != null;
            Play.Call(grid, "EarthManager_OnClickLatLon", 38.9f, -76.67f);
            yield return () => grid.TilerViewReady;
            // The tiler clears its selection a frame after it opens.
            yield return Play.Frames(2);
            ((MapTiler.TileSelector)Play.Get(grid, "tileSelector")).Select(new Vector3Int(9404, 12519, 15));
            grid.ValidateCurrentTile();
            var customizeController = Object.FindObjectOfType<GameCustomizeController>();
            var shown = (CanvasGroup)Play.Get(customizeController, "group");
            yield return () =>
            {
                ((UITools.TilerContinueGameButton)Play.Get(grid, "continueButton")).button.onClick.Invoke();
                return shown.alpha == 1f;
            };
            // What the sliders and the month dropdown hand on: the highest people and resources, the fewest hordes, October.
            var config = JutsuGamesConfig.Runtime.Configs.GetConfig<GameCustomizeConfig>();
            var customize = Zenject.ProjectContext.Instance.Container.Resolve<GameCustomize>();
            customize.LoadPeopleSettings(config.peopleSettings.amountRanges[4]);
            customize.LoadResourcesSettings(config.resourcesSettings.amountRanges[4]);
            customize.LoadHordeSettings(config.hordesNumberSettings.amountRanges[0]);
            customize.LoadStartMonthSettings(config.startMonthSettings.months[1].dayOfYear);
            customize.LoadDifficultyLevel(DifficultyLevelCalculator.Get(4, 4, 0));
            grid.startButton.onClick.Invoke();
            yield return Play.Started;

            Assert.Equal((2f, 2f, 0.5f, Level.VeryEasy), (customize.PeopleCountMultiplier, customize.ResourcesFoundQuantityMultiplier,
                customize.HordeSizeMultiplier, customize.DifficultyLevel));
            // Twice the 50 adults and 4 children of a default game.
            Assert.Equal(108, Controllers.CharacterLogic.CitizensController.CitizensCount);
            Assert.Equal(10, ((TimeController)Play.Get(Object.FindObjectOfType<GameManager>(), "timer")).Month);
        }
    }
}
