using System;
using System.Collections.Generic;
using System.Linq;
using GameCustomization;
using JutsuGamesConfig.Runtime;
using TMPro;
using UI.EscMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class NewGameSettingsTests
    {
        [Fact]
        public void MoreSettingsOpenWithTheirTogglesAndTheBackgroundFollowsTheDifficulty() => Play.Run(OpenMoreSettingsAndEaseTheGame, "");

        private static IEnumerable<Func<bool>> OpenMoreSettingsAndEaseTheGame()
        {
            Play.NeverOfferLocation();
            yield return () => Object.FindObjectOfType<MenuCanvas>() != null;
            yield return Play.Frames(2);
            var button = Object.FindObjectOfType<MoreSettingsButton>();
            var panel = (GameObject)Play.Get(button, "moreSettingsPanel");
            var label = (TextMeshProUGUI)Play.Get(button, "buttonLabel");
            Assert.False(panel.activeSelf);
            Assert.Equal("More settings", label.text);
            button.Switch();
            Assert.True(panel.activeSelf);
            Assert.Equal("Fewer settings", label.text);
            yield return Play.Frames(1);
            Assert.Equal(new[] { "Tutorial", "Story" }, panel.GetComponentsInChildren<MoreSettingsItem>()
                .Select(item => ((TextMeshProUGUI)Play.Get(item, "label")).text));

            // The most people and resources and the fewest hordes make the easiest game, with its background.
            var difficulty = Object.FindObjectOfType<DifficultyLevel>();
            ((Slider)Play.Get(difficulty, "peopleSlider")).value = 4;
            ((Slider)Play.Get(difficulty, "resourcesSlider")).value = 4;
            ((Slider)Play.Get(difficulty, "hordesNumberSlider")).value = 0;
            Sprite[] backgrounds = Configs.GetConfig<GameCustomizeConfig>().levelBackground.levels;
            Assert.Same(backgrounds[(int)DifficultyLevelCalculator.DifficultyLevel.VeryEasy],
                ((Image)Play.Get(Object.FindObjectOfType<LevelBackground>(), "background")).sprite);
        }
    }
}
