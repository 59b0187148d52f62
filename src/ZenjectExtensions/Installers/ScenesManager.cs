using System;
using System.Threading.Tasks;
using JutsuGamesConfig.Runtime;
using MapEssentials;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Geography.Coordinates;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZenjectExtensions.Installers
{
    /// <summary>
    /// Switches between the menu scene and the game scene, telling listeners the new scene's name.
    /// </summary>
    public static class ScenesManager
    {
        public const string MenuScene = "Main";
        public const string GameScene = "Game";

        public static event Action<string> SceneChanged;

        /// <summary>
        /// True while a scene is being left, so objects torn down with it can tell.
        /// </summary>
        public static bool IsSceneSwitching { get; set; }

        public static bool IsGameSceneActive => SceneManager.GetActiveScene().name == GameScene;

        /// <summary>
        /// Loads the game scene for the map centred on the tile, reaching padding tiles to each side,
        /// built with mapConfig; a save's cache parameters load its map instead of downloading it.
        /// </summary>
        public static Task LoadGame(GoogleGeoTileCoordinate centre, int padding, MapConfig mapConfig,
            CacheParameters cacheParameters = null, Vector2 hqPosition = default)
        {
            if (padding < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(padding));
            }

            if (mapConfig != null)
            {
                Configs.Register(mapConfig);
            }

            GameInitializer.Padding = padding;
            int size = padding * 2 + 1;
            var bottomLeft = new GoogleGeoTileCoordinate(centre.Tx - padding, centre.Ty + padding, centre.Zoom);
            Map.SetData(bottomLeft, new Vector2Int(size, size), cacheParameters, hqPosition);
            LoadingScreenCanvas.Instance.Show();
            return LoadScene(GameScene);
        }

        public static Task LoadMenu(bool showLoadingScreen = false)
        {
            if (showLoadingScreen && LoadingScreenCanvas.Instance != null)
            {
                LoadingScreenCanvas.Instance.Show();
            }

            return LoadScene(MenuScene);
        }

        public static void GoToMenu(bool showLoadingScreen)
        {
            Observe(LoadMenuAndHideLoadingScreen(showLoadingScreen));
        }

        private static async Task LoadMenuAndHideLoadingScreen(bool showLoadingScreen)
        {
            await LoadMenu(showLoadingScreen);
            LoadingScreenCanvas.Instance.Hide();
        }

        /// <summary>
        /// Leaves a game that failed for the menu.
        /// </summary>
        public static void BackToMenuCauseException()
        {
            Debug.LogError("Going back to the menu after an error");
            GoToMenu(false);
        }

        public static async Task UnloadActiveScene()
        {
            IsSceneSwitching = true;
            GameInitializer.Reset();
            AsyncOperation unload = SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
            while (unload != null && !unload.isDone)
            {
                await Task.Yield();
            }
        }

        private static async Task LoadScene(string sceneName)
        {
            IsSceneSwitching = true;
            GameInitializer.Reset();
            try
            {
                AsyncOperation load = SceneManager.LoadSceneAsync(sceneName);
                while (load != null && !load.isDone)
                {
                    await Task.Yield();
                }
            }
            finally
            {
                IsSceneSwitching = false;
            }

            SceneChanged?.Invoke(sceneName);
        }

        private static void Observe(Task task)
        {
            task.ContinueWith(t => Debug.LogException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
