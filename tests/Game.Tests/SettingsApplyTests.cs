using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UI.EscapeWindow;
using UI.EscMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UITools;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SettingsApplyTests
    {
        [Fact]
        public void SettingsAreAppliedAndSaved() => Play.Run(ApplySettings, "");

        private static IEnumerable<Func<bool>> ApplySettings()
        {
            MenuCanvas menu = null;
            yield return () => (menu = Object.FindObjectOfType<MenuCanvas>()) != null;
            ((EventTriggerComponent)Play.Get(Play.Get(menu, "settingsBtn"), "eventTrigger")).OnPointerClick(new PointerEventData(null));
            var window = (SettingsWindow)Play.Get(menu, "_settingsWindow");
            yield return Play.Frames(1);
            var frameRates = (TMP_Dropdown)Play.Get(window, "targetFramerateDropdown");
            ((Button)Play.Get(window, "applyButton")).onClick.Invoke();

            // The frame rate shown, the screen's, is applied and saved with the other settings.
            Assert.Equal("60", frameRates.options[frameRates.value].text);
            Assert.Equal(60, Application.targetFrameRate);
            string prefs = File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
            Assert.Contains("\"FrameRateTarget\": 60", prefs);
        }
    }
}
