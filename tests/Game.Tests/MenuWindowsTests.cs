/*
 * Exercises the main menu, with Play.Run given an empty second argument: the credits window, the
 * settings window's language, volume, quality preset and analytics consent, and a click on the
 * globe. Scenarios that need the settings forward the steps of OpenSettings before reading
 * SettingsWindow fields through Play.Get. The volume test searches the log lines Play.Run returns.
 * The consent test runs two games over one temporary data directory so that the second start reads
 * what the first one stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Earth;
using GameInput;
using TMPro;
using UI;
using UI.EscMenu;
using UI.EscapeWindow;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities.Extensions;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MenuWindowsTests
    {
        [Fact]
        public void CreditsOpenWithTheirKeysAndCloseWithTheBackButton() => Play.Run(OpenAndCloseCredits, "");

        [Fact]
        public void ClickingTheGlobeOpensTheTileGridThere() => Play.Run(ClickGlobe, "");

        [Fact]
        public void ChineseIsPickedInTheSettingsAndEnglishAgain() => Play.Run(PickLanguage, "");

        [Fact]
        public void AVolumeMovedInTheSettingsIsReportedAsAnAudioSettingWithItsValue()
        {
            // The slider set to 0.25 in MoveVolume must appear in the returned lines as an
            // AUDIO_SETTING event carrying that value and the MasterVolume label.
            string[] lines = Play.Run(MoveVolume, "");
            Assert.Contains(lines, line => line.Contains(
                "Sending analytics event: AUDIO_SETTING with parameters: Key: floatValue Value: 0.25 / Key: label Value: MasterVolume"));
        }

        [Fact]
        public void AnalyticsConsentRefusedOrAcceptedInTheSettingsIsReadBackOnTheNextStart()
        {
            // A fresh directory per run, named with a 32-digit GUID, keeps stored consent from
            // leaking between test runs. The same path is passed to both starts.
            string data = Path.Combine(Path.GetTempPath(), "game-consent-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Given by default at the first start and refused; refused at the next and accepted.
                Play.Run(RefuseConsent, "", data: data);
                // Order matters: RefuseConsent expects consent on by default and leaves it off,
                // which is what AcceptConsent then expects to find.
                Play.Run(AcceptConsent, "", data: data);
            }
            finally
            {
                // The directory is deleted recursively even when a run throws.
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// Returns true only once a MenuCanvas exists and is both active and enabled; while none is
        /// found, FindObjectOfType returns null.
        /// </summary>
        private static bool InMenu()
        {
            MenuCanvas menu = Object.FindObjectOfType<MenuCanvas>();
            return menu != null && menu.isActiveAndEnabled;
        }

        private static IEnumerable<Func<bool>> OpenAndCloseCredits()
        {
            Play.NeverOfferLocation();
            yield return InMenu;
            var menu = Object.FindObjectOfType<MenuCanvas>();
            var credits = (CreditsWindow)Play.Get(menu, "_creditsWindow");
            var keyboards = ProjectContext.Instance.Container.Resolve<KeyboardControllersManager>();
            // ShowCredits is private, so it is called by name, and one frame passes before the
            // window is checked.
            Play.Call(menu, "ShowCredits");
            yield return Play.Frames(1);
            Assert.True(credits.gameObject.activeSelf);
            // While the credits are open, their keyboard controller is the active one; the back
            // button then swaps in the empty controller.
            Assert.IsType<CreditsKeyboardController>(Play.Get(keyboards, "_activeKeyboardController"));
            var content = (Transform)Play.Get(credits, "contentParent");
            // The line count is kept so the reopened credits can be shown to have neither added
            // nor dropped lines.
            int lines = content.GetComponentsInChildren<CreditsTextLine>().Length;
            ((Button)Play.Get(credits, "backButton")).onClick.Invoke();
            Assert.False(credits.gameObject.activeSelf);
            Assert.IsType<EmptyKeyboardController>(Play.Get(keyboards, "_activeKeyboardController"));
            // Opened again, they show the same lines.
            Play.Call(menu, "ShowCredits");
            yield return Play.Frames(1);
            Assert.Equal(lines, content.GetComponentsInChildren<CreditsTextLine>().Length);
            // Their heading stays first, with its text.
            Assert.NotEmpty(content.GetChild(0).GetComponent<TextMeshProUGUI>().text);
        }

        /// <summary>The menu's settings window opened, as its button does.</summary>
        private static IEnumerable<Func<bool>> OpenSettings()
        {
            Play.NeverOfferLocation();
            yield return InMenu;
            Play.Call(Object.FindObjectOfType<MenuCanvas>(), "ShowSettings");
            yield return Play.Frames(1);
        }

        private static IEnumerable<Func<bool>> PickLanguage()
        {
            // OpenSettings is a lazy iterator, so its calls run only as its steps are forwarded
            // here. The settings window is open once the loop ends.
            foreach (Func<bool> step in OpenSettings())
            {
                yield return step;
            }
            var settings = (SettingsWindow)Play.Get(Object.FindObjectOfType<MenuCanvas>(), "_settingsWindow");
            var picker = ((GameObject)Play.Get(settings, "languageController")).GetComponent<LanguageSelectionView>();
            var dropdown = (TMP_Dropdown)Play.Get(picker, "dropdown");
            // The shipped languages are listed; Chinese is picked and applied.
            Assert.Equal(new[] { "English", "简体中文" }, dropdown.options.Select(option => option.text));
            Assert.Equal("Sound", ((TextMeshProUGUI)Play.Get(settings, "soundLabel")).text);
            // Setting the value raises the dropdown's change event, so the language label already
            // shows the Chinese text before Apply is pressed.
            dropdown.value = 1;
            Assert.Equal("语言", ((TextMeshProUGUI)Play.Get(settings, "languageLabel")).text);
            ((Button)Play.Get(settings, "applyButton")).onClick.Invoke();
            Assert.Equal("zh-CN", PlayerPrefs.GetString(Language.LEManager.LanguagePrefsKey));
            // English previewed, then Back: the applied language comes back.
            dropdown.value = 0;
            ((Button)Play.Get(settings, "backButton")).onClick.Invoke();
            // Back drops the English preview and keeps the applied language, so the label still
            // shows the Chinese text.
            Assert.Equal("语言", ((TextMeshProUGUI)Play.Get(settings, "languageLabel")).text);
            // English applied: the settings switch back.
            dropdown.value = 0;
            ((Button)Play.Get(settings, "applyButton")).onClick.Invoke();
            Assert.Equal("en", PlayerPrefs.GetString(Language.LEManager.LanguagePrefsKey));
            var level = (TMP_Dropdown)Play.Get(settings, "qualityLevelDropdown");
            // Two edits in a row that match no preset: the six presets and one Custom, selected.
            var roof = (Toggle)Play.Get(settings, "roofDecorationsToggle");
            // Each toggle flips from its current value, so there is an edit whatever the saved
            // settings were.
            roof.isOn = !roof.isOn;
            var ground = (Toggle)Play.Get(settings, "groundDecorationsToggle");
            ground.isOn = !ground.isOn;
            // No preset fits after the two edits: indexes 0 to 5 are the presets, and index 6, the
            // seventh option, is Custom.
            Assert.Equal(7, level.options.Count);
            Assert.Equal(6, level.value);
        }

        private static IEnumerable<Func<bool>> MoveVolume()
        {
            foreach (Func<bool> step in OpenSettings())
            {
                yield return step;
            }
            // The volume goes to Unity's audio mixer, not to FMOD.
            Assert.False(FmodHelper.UnityAudioDisabled);
            var settings = (SettingsWindow)Play.Get(Object.FindObjectOfType<MenuCanvas>(), "_settingsWindow");
            // The master volume dragged to a quarter.
            ((Slider)Play.Get(settings, "masterVolumeSlider")).value = 0.25f;
        }

        private static IEnumerable<Func<bool>> RefuseConsent() => SwitchConsent(false);

        private static IEnumerable<Func<bool>> AcceptConsent() => SwitchConsent(true);

        /// <summary>
        /// The toggle must start opposite to the wanted consent. It is on by default for the
        /// refusal and off, as the refusal left it, for the acceptance. The value read back after
        /// Apply is what the next start finds.
        /// </summary>
        private static IEnumerable<Func<bool>> SwitchConsent(bool consent)
        {
            foreach (Func<bool> step in OpenSettings())
            {
                yield return step;
            }
            var settings = (SettingsWindow)Play.Get(Object.FindObjectOfType<MenuCanvas>(), "_settingsWindow");
            var toggle = (Toggle)Play.Get(settings, "analyticsConsentToggle");
            Assert.Equal(!consent, toggle.isOn);
            toggle.isOn = consent;
            ((Button)Play.Get(settings, "applyButton")).onClick.Invoke();
            Assert.Equal(consent, PlayerPrefsExtension.GetBool(AnalyticsHandler.OptInKey));
        }

        private static IEnumerable<Func<bool>> ClickGlobe()
        {
            Play.NeverOfferLocation();
            yield return InMenu;
            yield return Play.Frames(2);
            var earth = Object.FindObjectOfType<EarthManager>();
            var grid = Object.FindObjectOfType<TilesGridController>();
            // The point of the globe's surface at 39.05 N, 76.68 W, inside tile 9404/12519.
            float latitude = 39.05f * Mathf.Deg2Rad, longitude = -76.68f * Mathf.Deg2Rad;
            // The latitude and longitude, in radians, become a unit-sphere point: y = sin 39.05° ≈
            // 0.630, x = cos 39.05° · sin(−76.68°) ≈ −0.756, z = cos 39.05° · cos(−76.68°) ≈
            // 0.179. The globe's transform then moves the point into world space.
            var surface = new Vector3(Mathf.Cos(latitude) * Mathf.Sin(longitude), Mathf.Sin(latitude), Mathf.Cos(latitude) * Mathf.Cos(longitude));
            var hit = new RaycastResult { gameObject = earth.gameObject, worldPosition = earth.transform.TransformPoint(surface) };
            // The click event carries only a press raycast on the globe at that world point.
            earth.OnPointerClick(new PointerEventData(EventSystem.current) { pointerPressRaycast = hit });
            // The clicked position's x holds the latitude, which must match to three decimal
            // places.
            Assert.Equal(39.05f, earth.ClickedLatLon.Value.x, 3);
            // Once its tiler view is ready, the grid must be active with a tile selector.
            yield return () => grid.TilerViewReady;
            Assert.True(grid.IsActive);
            Assert.NotNull(grid.tileSelector);
        }
    }
}
