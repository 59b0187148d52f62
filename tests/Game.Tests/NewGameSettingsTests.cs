/*
 * Checks two parts of the new game setup in the main menu. The more-settings button shows a panel
 * of toggles and relabels itself. The start month returns to its default when the language
 * changes. Both scenarios first stop the location offer, then wait for a MenuCanvas plus two
 * frames before reading private fields through Play.Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCustomization;
using TMPro;
using UI.EscMenu;
using UI.EscapeWindow;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class NewGameSettingsTests
    {
        [Fact]
        public void MoreSettingsOpenWithTheirToggles() => Play.Run(OpenMoreSettings, "");

        [Fact]
        public void AfterALanguageChangeTheStartMonthIsTheDefaultAsShown() => Play.Run(PickMonthThenLanguage, "");

        private static IEnumerable<Func<bool>> OpenMoreSettings()
        {
            Play.NeverOfferLocation();
            yield return () => Object.FindObjectOfType<MenuCanvas>() != null;
            yield return Play.Frames(2);
            var button = Object.FindObjectOfType<MoreSettingsButton>();
            var panel = (GameObject)Play.Get(button, "moreSettingsPanel");
            var label = (TextMeshProUGUI)Play.Get(button, "buttonLabel");
            // Switch flips the panel and the label together, from hidden with "More settings" to
            // shown with "Fewer settings".
            Assert.False(panel.activeSelf);
            Assert.Equal("More settings", label.text);
            button.Switch();
            Assert.True(panel.activeSelf);
            Assert.Equal("Fewer settings", label.text);
            // A frame passes before the toggles' labels are read. There must be exactly these two
            // labels, in this order.
            yield return Play.Frames(1);
            Assert.Equal(new[] { "Tutorial", "Story" }, panel.GetComponentsInChildren<MoreSettingsItem>()
                .Select(item => ((TextMeshProUGUI)Play.Get(item, "label")).text));
        }

        private static IEnumerable<Func<bool>> PickMonthThenLanguage()
        {
            Play.NeverOfferLocation();
            yield return () => Object.FindObjectOfType<MenuCanvas>() != null;
            yield return Play.Frames(2);
            var month = Object.FindObjectOfType<StartMonthSettings>();
            var dropdown = (TMP_Dropdown)Play.Get(month, "dropdown");
            var customize = (GameCustomize)Play.Get(month, "_customize");
            // October picked instead of the default April.
            dropdown.value = 1;
            // Index 1 is October, matching day 274 of a 365-day year: January to September hold
            // 273 days, plus one.
            Assert.Equal(274, customize.InitialDayOfYear);
            // Chinese picked in the settings: the months are rebuilt and April is shown and stored again.
            Play.Call(Object.FindObjectOfType<MenuCanvas>(), "ShowSettings");
            yield return Play.Frames(1);
            var settings = (SettingsWindow)Play.Get(Object.FindObjectOfType<MenuCanvas>(), "_settingsWindow");
            var picker = ((GameObject)Play.Get(settings, "languageController")).GetComponent<LanguageSelectionView>();
            ((TMP_Dropdown)Play.Get(picker, "dropdown")).value = 1;
            // No Apply is pressed: setting the language picker's value alone rebuilds the months.
            // The month dropdown is back at index 0, April, and the stored day follows it as 91
            // (31 + 28 + 31, plus one).
            Assert.Equal(0, dropdown.value);
            Assert.Equal(91, customize.InitialDayOfYear);
        }
    }
}
