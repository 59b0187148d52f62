using System;
using System.Collections.Generic;
using System.Linq;
using GameCustomization;
using TMPro;
using UI.EscMenu;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class NewGameSettingsTests
    {
        [Fact]
        public void MoreSettingsOpenWithTheirToggles() => Play.Run(OpenMoreSettings, "");

        private static IEnumerable<Func<bool>> OpenMoreSettings()
        {
            Play.NeverOfferLocation();
            yield return () => Object.FindObjectOfType<MenuCanvas>() != null;
            yield return Play.Frames(2);
            var button = Object.FindObjectOfType<MoreSettingsButton>();
            var panel = (GameObject)Play.Get(button, "moreSettingsPanel");
            var label = (TextMeshProUGUI)Play.Get(button, "buttonLabel");
            Assert.False(panel.activeSelf);
            Assert.Equal("More settings", label.text);
            // Switch opens the panel and swaps the button's label.
            button.Switch();
            Assert.True(panel.activeSelf);
            Assert.Equal("Fewer settings", label.text);
            // One frame lets the items fill in before their labels are read, Tutorial first.
            yield return Play.Frames(1);
            Assert.Equal(new[] { "Tutorial", "Story" }, panel.GetComponentsInChildren<MoreSettingsItem>()
                .Select(item => ((TextMeshProUGUI)Play.Get(item, "label")).text));
        }
    }
}
