using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using DecisionPopup;
using GameOpsReporter;
using JutsuGamesConfig.Runtime;
using MapTiler;
using Settings;
using TMPro;
using UI;
using UI.EscapeWindow;
using UI.EscMenu;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class EscMenuTests
    {
        [Fact]
        public void EscMenuChangesSettingsSavesContinuesAndExitsToTheMenuWhoseLoadWindowLoadsTheSave() => Play.Run(UseEscMenu);

        [Fact]
        public void BugAndMapReportsFromTheEscMenuReachTheReportServer() => Play.Run(SendBugReport);

        private static EscMenuCanvas OpenEscMenu()
        {
            var esc = Object.FindObjectOfType<EscMenuCanvas>();
            ((EscMenuSwitcher)Play.Get(esc, "_escMenuSwitcher")).SwitchToEscMenu();
            return esc;
        }

        private static IEnumerable<Func<bool>> UseEscMenu()
        {
            GameObject loadingScreen = LoadingScreenCanvas.Instance.gameObject;
            yield return Play.Started;
            // The loading screen goes once the game has started, with the intro skipped.
            yield return Play.Frames(1);
            Assert.False(loadingScreen.activeSelf);
            EscMenuCanvas esc = OpenEscMenu();
            Assert.True(esc.IsOpen);
            Assert.True(TimeController.IsPaused);

            // Settings: a chosen frame rate is applied and saved; Reset brings the defaults back.
            Play.Call(esc, "ShowSettings");
            yield return Play.Frames(1);
            var settings = (SettingsWindow)Play.Get(esc, "_settingsWindow");
            ((TMP_Dropdown)Play.Get(settings, "targetFramerateDropdown")).value = 0;
            ((Button)Play.Get(settings, "applyButton")).onClick.Invoke();
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Contains("\"FrameRateTarget\": 30", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
            var units = (TMP_Dropdown)Play.Get(settings, "unitsDropdown");
            units.value = (int)MeasurementUnits.Imperial;
            Assert.True(((Button)Play.Get(settings, "applyButton")).interactable);
            ((Button)Play.Get(settings, "resetButton")).onClick.Invoke();
            Assert.Equal((int)MeasurementUnits.Metric, units.value);

            // Save into the new-file slot; the save window takes the settings' place.
            Play.Call(esc, "SaveGame");
            yield return Play.Frames(1);
            Assert.False(settings.gameObject.activeSelf);
            var save = (SaveWindow)Play.Get(esc, "_saveWindow");
            var slot = ((ToggleGroup)Play.Get(save, "toggleGroup")).GetComponentInChildren<SavePanelElement>();
            slot.Toggle.isOn = true;
            ((Button)Play.Get(slot, "saveBtn")).onClick.Invoke();
            yield return () => !string.IsNullOrEmpty(slot.DirPath);
            string saved = new System.IO.DirectoryInfo(slot.DirPath).Name;

            // Continue closes the menu with its open window, and the game runs on; Exit to menu, confirmed, goes to the menu.
            Play.Call(esc, "Continue");
            Assert.False(esc.IsOpen);
            Assert.False(save.gameObject.activeSelf);
            Assert.False(TimeController.IsPaused);
            foreach (Func<bool> step in ExitToMenu(loadingScreen))
            {
                yield return step;
            }

            // The menu's Load window loads the selected save into a game.
            var menu = Object.FindObjectOfType<MenuCanvas>();
            Play.Call(menu, "LoadGame");
            yield return Play.Frames(1);
            var load = (LoadWindow)Play.Get(menu, "_loadWindow");
            LoadSaveElement element = ((ToggleGroup)Play.Get(load, "toggleGroup")).GetComponentsInChildren<LoadSaveElement>()
                .First(e => !e.IsEmptySlot());
            element.Toggle.isOn = true;
            ((Button)Play.Get(load, "loadButton")).onClick.Invoke();
            yield return () => SaveHandler.MarkedToLoadSave;
            Assert.Equal(saved, SaveHandler.LastMapPlayed);
            yield return Play.Started;
            yield return Play.Frames(1);
            Assert.False(loadingScreen.activeSelf);

            // After each further exit, a new game from the grid on the suggested city starts.
            for (int game = 0; game < 2; game++)
            {
                foreach (Func<bool> step in ExitToMenu(loadingScreen))
                {
                    yield return step;
                }
                Play.Call(Object.FindObjectOfType<MenuCanvas>(), "ShowCitySearch");
                Object.FindObjectOfType<SuggestedLabel>().GetComponent<EventTriggerComponent>().OnPointerClick(new PointerEventData(EventSystem.current));
                var grid = Object.FindObjectOfType<TilesGridController>();
                Button continueButton = ((TilerContinueGameButton)Play.Get(grid, "continueButton")).button;
                yield return () => continueButton.interactable;
                continueButton.onClick.Invoke();
                grid.startButton.onClick.Invoke();
                yield return Play.Started;
                // The game's map takes over the tiles that the menu's island check went through.
                Assert.NotEmpty(Object.FindObjectOfType<Zenject.SceneContext>().Container.Resolve<MapEssentials.Map>().CheckedTilesData);
            }
        }

        private static IEnumerable<Func<bool>> ExitToMenu(GameObject loadingScreen)
        {
            Play.Call(OpenEscMenu(), "ShowExitToMenuPopup");
            yield return Play.Frames(1);
            var window = (DecisionPopupWindow)Play.Get(Object.FindObjectOfType<DecisionPopupController>(), "decisionPopupWindow");
            ((Transform)Play.Get(window, "buttonsContainer")).GetChild(0).GetComponent<DecisionButton>().button.onClick.Invoke();
            Assert.True(loadingScreen.activeSelf);
            yield return () => SceneManager.GetActiveScene().name == "Main" && Object.FindObjectOfType<MenuCanvas>() != null;
            // The loading screen that covered the way goes once the menu is up.
            yield return Play.Frames(1);
            Assert.False(loadingScreen.activeSelf);
            // The menu track, faded out in the game, is heard again.
            var mixer = (UnityEngine.Audio.AudioMixer)Play.Get(Object.FindObjectOfType<MenuMusicComponent>(), "audioMixer");
            Assert.True(mixer.GetFloat("MenuMusicVolume", out float volume) && volume > -80f);
        }

        private static IEnumerable<Func<bool>> SendBugReport()
        {
            yield return Play.Started;
            // The report server listens on this machine, where the config points the game.
            using var server = new LocalServer(path => (200, new byte[0]));
            Configs.GetConfig<GameOpsReporterConfig>().serverUrl = server.Url + "/report";
            // A map report with one issue ticked and a line of text.
            Play.Call(OpenEscMenu(), "ShowMapIssuesReport");
            var mapWindow = Object.FindObjectOfType<MapIssueReportWindow>();
            yield return () => mapWindow.gameObject.activeSelf;
            var warning = (TextMeshProUGUI)Play.Get(mapWindow, "inputFieldWarning");
            Assert.False(warning.isActiveAndEnabled);
            mapWindow.GetComponentInChildren<ToggleValueChangeCallback>().Toggle.isOn = true;
            // Send with no text shows the warning instead.
            ((Button)Play.Get(mapWindow, "sendButton")).onClick.Invoke();
            Assert.True(warning.isActiveAndEnabled);
            ((TMP_InputField)Play.Get(mapWindow, "otherInputField")).text = "No bridge";
            ((Button)Play.Get(mapWindow, "sendButton")).onClick.Invoke();
            yield return () => server.Requests.Count == 1;

            Play.Call(OpenEscMenu(), "ShowBugReporter");
            var window = Object.FindObjectOfType<BugReportWindow>();
            yield return () => window.GetComponent<Canvas>().enabled;
            Assert.False(((GameObject)Play.Get(window, "progressObject")).activeSelf);
            ((TMP_InputField)Play.Get(window, "titleInputField")).text = "Squad stuck";
            ((Button)Play.Get(window, "sendBtn")).onClick.Invoke();
            yield return () => !window.GetComponent<Canvas>().enabled;
            Assert.Equal(new[] { "/report", "/report" }, server.Requests);
            // The bug report carries the screenshot the window took, as a JPEG of its size.
            string part = server.Bodies.Last().Split("filename=screenshot.jpg")[1].Split("\r\n\r\n", 2)[1].Split("\r\n--")[0];
            var shot = (Texture2D)Play.Get(window, "_screenshot");
            var jpeg = new Texture2D(1, 1);
            Assert.True(jpeg.LoadImage(System.Text.Encoding.Latin1.GetBytes(part)));
            Assert.Equal((shot.width, shot.height), (jpeg.width, jpeg.height));
            Assert.Equal(string.Empty, ((TextMeshProUGUI)Play.Get(window, "resultErrorTxt")).text);
        }
    }
}
