/*
 * Drives the menu's city search screen in two tests. The first test clicks the input field to hide
 * the tip and searches for a city. It checks the listed suggestions, picks the first one and
 * follows it to the tile grid, the HQ marker and the tile parameters the confirm sender reports.
 * The second test clicks the suggested city, confirms its tile, sets the difficulty sliders, the
 * start month and the zone name, and starts the game. It then checks the loading screen, the
 * GameCustomize values in the project container, the citizen count, the month and the menu music
 * fading out. Both tests reach private fields by name through Play.Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Earth;
using GameCustomization;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.TileSelector.CityFinder;
using MapTiler;
using Menu.CityFinder;
using TMPro;
using UI;
using UI.EscMenu;
using UITools;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class CitySearchScreenTests
    {
        [Fact]
        public void TipHidesOnClickAndAPickedCityIsMarkedThenReportedWhenConfirmed() => Play.Run(PickMarkAndConfirm, "");

        private static IEnumerable<Func<bool>> PickMarkAndConfirm()
        {
            Play.NeverOfferLocation();
            // ShowCitySearch is called on the menu canvas, so the test first waits for the canvas
            // to exist.
            yield return () => Object.FindObjectOfType<MenuCanvas>() != null;
            yield return Play.Frames(2);
            Play.Call(Object.FindObjectOfType<MenuCanvas>(), "ShowCitySearch");
            var finder = Object.FindObjectOfType<CityFinderController>();
            Assert.Equal("Choose your city", ((TextMeshProUGUI)Play.Get(finder, "placeholderLabel")).text);
            var tip = Object.FindObjectOfType<CityFinderTip>();
            ((EventTriggerComponent)Play.Get(tip, "inputFieldTrigger")).OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.False(tip.gameObject.activeSelf);

            var view = Object.FindObjectOfType<CityFinderView>();
            CitySuggestion[] found = null;
            ((CityFinder)Play.Get(view, "_cityFinder")).OnCitySuggestionsFound += suggestions => found = suggestions;
            var input = (TMP_InputField)Play.Get(view, "inputField");
            input.text = "gdansk";
            // Raises onEndEdit by hand, as finishing typing would, before the search button is
            // pressed.
            input.onEndEdit.Invoke(input.text);
            ((Button)Play.Get(view, "searchButton")).onClick.Invoke();
            yield return () => found != null;
            yield return Play.Frames(1);
            // What the server found is listed.
            Assert.NotEmpty(found);
            // Only suggestions with a context are counted against the buttons under the list. For
            // example, five found with four contexts expect four children.
            Assert.Equal(found.Count(suggestion => suggestion.context != null), ((Transform)Play.Get(view, "CitySugestionButtonParent")).childCount);
            view.OnSuggestionSelected(found[0]);
            // The globe shows the picked place at its latitude.
            Assert.Equal((float)found[0].geometry.coordinates[1], EarthManager.Instance.Latitude);
            var grid = Object.FindObjectOfType<TilesGridController>();
            // Waits for the grid to reach zoom 15 or more and for a selected tile; an x of 0 is
            // taken to mean no tile is selected yet.
            yield return () => grid.Zoom >= 15 && grid.tileSelector.CurrentTileCoord.x != 0;

            // The place is marked on its tile; with the playable-tiles overlay on, the mark's icon leaves the tile's layer.
            ((Toggle)Play.Get(Object.FindObjectOfType<TilerPlayableTilesController>(), "toggle")).isOn = true;
            yield return Play.Frames(1);
            HQMarker marker = Object.FindObjectOfType<HQMarker>();
            Assert.Equal("TileLayers", ((Transform)Play.Get(marker, "icon")).parent.name);

            // Confirming the tile reports it with the buildings of the nine tiles around it, five each.
            var sender = Object.FindObjectOfType<TileSelectConfirmSender>();
            var parameters = (Dictionary<string, object>)Play.Get(sender, "_tileParameters");
            // The continue button answers once the tile's check is done.
            bool confirmed = false;
            grid.TileMarkConfirmed += result => confirmed = true;
            Button continueButton = ((TilerContinueGameButton)Play.Get(grid, "continueButton")).button;
            // The condition clicks continue each time it is checked, until one of the clicks
            // raises TileMarkConfirmed.
            yield return () =>
            {
                continueButton.onClick.Invoke();
                return confirmed;
            };
            // The building count is filled in after the confirm, so the test waits for it before
            // comparing.
            yield return () => (int)parameters["buildingsNO"] > 0;
            // Compared as one tuple, so a failure shows both the tile x and the count; the
            // expected count is nine tiles of five buildings.
            Assert.Equal((grid.tileSelector.CurrentTileCoord.x, 45), ((int)parameters["tile15_x"], (int)parameters["buildingsNO"]));
        }

        [Fact]
        public void ASuggestedCityStartsAGameWithTheCustomisedValuesThroughTheLoadingScreenAndTheMenuTrackStops() => Play.Run(StartInSuggestedCity, "");

        private static IEnumerable<Func<bool>> StartInSuggestedCity()
        {
            Play.NeverOfferLocation();
            yield return () => Object.FindObjectOfType<MenuCanvas>() != null;
            yield return Play.Frames(2);
            Play.Call(Object.FindObjectOfType<MenuCanvas>(), "ShowCitySearch");
            // Clicking the suggested label picks a city without any typed search.
            Object.FindObjectOfType<SuggestedLabel>().GetComponent<EventTriggerComponent>().OnPointerClick(new PointerEventData(EventSystem.current));
            var grid = Object.FindObjectOfType<TilesGridController>();
            Button continueButton = ((TilerContinueGameButton)Play.Get(grid, "continueButton")).button;
            yield return () => continueButton.interactable;
            // The start button shows with the customisation once the selected tile is confirmed.
            Assert.False(grid.startButton.gameObject.activeSelf);
            continueButton.onClick.Invoke();
            Assert.True(grid.startButton.gameObject.activeSelf);

            // The highest people and resources, the fewest hordes, October, then Start; the easiest game shows its background.
            var difficulty = Object.FindObjectOfType<DifficultyLevel>();
            ((Slider)Play.Get(difficulty, "peopleSlider")).value = 4;
            ((Slider)Play.Get(difficulty, "resourcesSlider")).value = 4;
            ((Slider)Play.Get(difficulty, "hordesNumberSlider")).value = 0;
            Sprite[] backgrounds = Configs.GetConfig<GameCustomizeConfig>().levelBackground.levels;
            // The backgrounds are indexed by the difficulty enum's value, so the VeryEasy entry
            // must be shown after the sliders change.
            Assert.Same(backgrounds[(int)DifficultyLevelCalculator.DifficultyLevel.VeryEasy],
                ((Image)Play.Get(Object.FindObjectOfType<LevelBackground>(), "background")).sprite);
            ((TMP_Dropdown)Play.Get(Object.FindObjectOfType<StartMonthSettings>(), "dropdown")).value = 1;
            ((TMP_InputField)Play.Get(Object.FindObjectOfType<NamesSettings>(), "zoneInputField")).text = "Harbour Zone";
            grid.startButton.onClick.Invoke();
            // The loading screen shows the map's progress while it loads and goes once the game has started.
            GameObject loadingScreen = LoadingScreenCanvas.Instance.gameObject;
            Assert.True(loadingScreen.activeSelf);
            var progress = (TextMeshProUGUI)Play.Get(LoadingScreenCanvas.Instance, "progressText");
            // Waits for any progress text, then checks that it names the map download.
            yield return () => progress.text != string.Empty;
            Assert.StartsWith("Downloading map data - ", progress.text);
            yield return Play.Started;
            yield return Play.Frames(1);
            Assert.False(loadingScreen.activeSelf);
            // Read from the project container, which stays across scene loads, so the choices made
            // in the menu are visible in the game.
            var customize = ProjectContext.Instance.Container.Resolve<GameCustomize>();
            // People and resources sliders at 4 must give multipliers of 2, and a hordes slider at
            // 0 must give 0.5, with VeryEasy as the level.
            Assert.Equal((2f, 2f, 0.5f, DifficultyLevelCalculator.DifficultyLevel.VeryEasy), (customize.PeopleCountMultiplier,
                customize.ResourcesFoundQuantityMultiplier, customize.HordeSizeMultiplier, customize.DifficultyLevel));
            Assert.Equal("Harbour Zone", customize.ZoneName);
            // Twice the 50 adults and 4 children of a default game.
            Assert.Equal(108, Controllers.CharacterLogic.CitizensController.CitizensCount);
            // Dropdown index 1 must start the game clock in month 10.
            Assert.Equal(10, ((Controllers.Time.TimeController)Play.Get(Object.FindObjectOfType<GameManager>(), "timer")).Month);
            // The menu track fades out in the game.
            var mixer = (AudioMixer)Play.Get(Object.FindObjectOfType<MenuMusicComponent>(), "audioMixer");
            // GetFloat returns false while the parameter cannot be read, which keeps the wait
            // going; -80 dB is the mixer's lowest level.
            yield return () => mixer.GetFloat("MenuMusicVolume", out float volume) && volume == -80f;
        }
    }
}
