using System;
using System.Collections.Generic;
using System.Linq;
using Earth;
using GameCustomization;
using GameInput;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Geography.Coordinates;
using TMPro;
using UI;
using UI.EscMenu;
using UI.EscapeWindow;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MenuWindowsTests
    {
        [Fact]
        public void CustomisedValuesReachTheStartedGame() => Play.Run(CustomiseThenStart, "");

        [Fact]
        public void CreditsOpenWithTheirKeysAndCloseWithTheBackButton() => Play.Run(OpenAndCloseCredits, "");

        [Fact]
        public void ClickingTheGlobeOpensTheTileGridThere() => Play.Run(ClickGlobe, "");

        [Fact]
        public void ChineseIsPickedInTheSettingsAndEnglishAgain() => Play.Run(PickLanguage, "");

        private static bool InMenu()
        {
            MenuCanvas menu = Object.FindObjectOfType<MenuCanvas>();
            return menu != null && menu.isActiveAndEnabled;
        }

        private static IEnumerable<Func<bool>> CustomiseThenStart()
        {
            Play.NeverOfferLocation();
            yield return InMenu;
            yield return Play.Frames(2);
            // The grid's start button shows with the customisation once the selected tile is confirmed.
            var grid = Object.FindObjectOfType<TilesGridController>();
            grid.Init(new GoogleGeoTileCoordinate(9404, 12519, 15), 15, false, true);
            yield return () => grid.tileSelector.CurrentTileCoord.x == 9404;
            Assert.False(grid.startButton.gameObject.activeSelf);
            Button continueButton = ((TilerContinueGameButton)Play.Get(grid, "continueButton")).button;
            yield return () =>
            {
                continueButton.onClick.Invoke();
                return grid.startButton.gameObject.activeSelf;
            };

            // The highest people and resources, the fewest hordes, October, then Start; the easiest game shows its background.
            var difficulty = Object.FindObjectOfType<DifficultyLevel>();
            ((Slider)Play.Get(difficulty, "peopleSlider")).value = 4;
            ((Slider)Play.Get(difficulty, "resourcesSlider")).value = 4;
            ((Slider)Play.Get(difficulty, "hordesNumberSlider")).value = 0;
            Sprite[] backgrounds = Configs.GetConfig<GameCustomizeConfig>().levelBackground.levels;
            Assert.Same(backgrounds[(int)DifficultyLevelCalculator.DifficultyLevel.VeryEasy],
                ((Image)Play.Get(Object.FindObjectOfType<LevelBackground>(), "background")).sprite);
            ((TMP_Dropdown)Play.Get(Object.FindObjectOfType<StartMonthSettings>(), "dropdown")).value = 1;
            ((TMP_InputField)Play.Get(Object.FindObjectOfType<NamesSettings>(), "zoneInputField")).text = "Harbour Zone";
            grid.startButton.onClick.Invoke();
            yield return Play.Started;
            var customize = ProjectContext.Instance.Container.Resolve<GameCustomize>();
            Assert.Equal((2f, 2f, 0.5f, DifficultyLevelCalculator.DifficultyLevel.VeryEasy), (customize.PeopleCountMultiplier,
                customize.ResourcesFoundQuantityMultiplier, customize.HordeSizeMultiplier, customize.DifficultyLevel));
            Assert.Equal("Harbour Zone", customize.ZoneName);
            // Twice the 50 adults and 4 children of a default game.
            Assert.Equal(108, Controllers.CharacterLogic.CitizensController.CitizensCount);
            Assert.Equal(10, ((Controllers.Time.TimeController)Play.Get(Object.FindObjectOfType<GameManager>(), "timer")).Month);
        }

        private static IEnumerable<Func<bool>> OpenAndCloseCredits()
        {
            Play.NeverOfferLocation();
            yield return InMenu;
            var menu = Object.FindObjectOfType<MenuCanvas>();
            var credits = (CreditsWindow)Play.Get(menu, "_creditsWindow");
            var keyboards = ProjectContext.Instance.Container.Resolve<KeyboardControllersManager>();
            Play.Call(menu, "ShowCredits");
            yield return Play.Frames(1);
            Assert.True(credits.gameObject.activeSelf);
            Assert.IsType<CreditsKeyboardController>(Play.Get(keyboards, "_activeKeyboardController"));
            var content = (Transform)Play.Get(credits, "contentParent");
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

        private static IEnumerable<Func<bool>> PickLanguage()
        {
            Play.NeverOfferLocation();
            yield return InMenu;
            var menu = Object.FindObjectOfType<MenuCanvas>();
            Play.Call(menu, "ShowSettings");
            yield return Play.Frames(1);
            var settings = (SettingsWindow)Play.Get(menu, "_settingsWindow");
            var picker = ((GameObject)Play.Get(settings, "languageController")).GetComponent<LanguageSelectionView>();
            var dropdown = (TMP_Dropdown)Play.Get(picker, "dropdown");
            // The shipped languages are listed; Chinese is picked and applied.
            Assert.Equal(new[] { "English", "简体中文" }, dropdown.options.Select(option => option.text));
            Assert.Equal("Sound", ((TextMeshProUGUI)Play.Get(settings, "soundLabel")).text);
            dropdown.value = 1;
            Assert.Equal("语言", ((TextMeshProUGUI)Play.Get(settings, "languageLabel")).text);
            ((Button)Play.Get(settings, "applyButton")).onClick.Invoke();
            Assert.Equal("zh-CN", PlayerPrefs.GetString(Language.LEManager.LanguagePrefsKey));
            // English previewed, then Back: the applied language comes back.
            dropdown.value = 0;
            ((Button)Play.Get(settings, "backButton")).onClick.Invoke();
            Assert.Equal("语言", ((TextMeshProUGUI)Play.Get(settings, "languageLabel")).text);
            // English applied: the settings switch back.
            dropdown.value = 0;
            ((Button)Play.Get(settings, "applyButton")).onClick.Invoke();
            Assert.Equal("en", PlayerPrefs.GetString(Language.LEManager.LanguagePrefsKey));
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
            var surface = new Vector3(Mathf.Cos(latitude) * Mathf.Sin(longitude), Mathf.Sin(latitude), Mathf.Cos(latitude) * Mathf.Cos(longitude));
            var hit = new RaycastResult { gameObject = earth.gameObject, worldPosition = earth.transform.TransformPoint(surface) };
            earth.OnPointerClick(new PointerEventData(EventSystem.current) { pointerPressRaycast = hit });
            Assert.Equal(39.05f, earth.ClickedLatLon.Value.x, 3);
            yield return () => grid.TilerViewReady;
            Assert.True(grid.IsActive);
            Assert.NotNull(grid.tileSelector);
        }
    }
}
