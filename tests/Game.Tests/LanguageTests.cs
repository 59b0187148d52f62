using System;
using System.Collections.Generic;
using Language;
using TMPro;
using UI.EscapeWindow;
using UI.EscMenu;
using UnityEngine.EventSystems;
using UITools;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void TheShippedLanguageIsListedAndLabelsShowItsText() => Play.Run(ShowSettings, "");

        private static IEnumerable<Func<bool>> ShowSettings()
        {
            MenuCanvas menu = null;
            yield return () => (menu = Object.FindObjectOfType<MenuCanvas>()) != null;
            ((EventTriggerComponent)Play.Get(Play.Get(menu, "settingsBtn"), "eventTrigger")).OnPointerClick(new PointerEventData(null));
            var window = (SettingsWindow)Play.Get(menu, "_settingsWindow");
            yield return Play.Frames(1);

            Assert.Equal(new[] { "en" }, LEManager.GetAllLanguageFileNames());
            Assert.Equal("Sound", ((TextMeshProUGUI)Play.Get(window, "soundLabel")).text);
        }
    }
}
