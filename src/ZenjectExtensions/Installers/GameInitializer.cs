using System;
using System.Collections.Generic;
using MapEssentials;
using UI;
using UnityEngine;
using Zenject;

namespace ZenjectExtensions.Installers
{
    /// <summary>
    /// Runs the game's init actions once the game scene is initialized (holding back those asked for
    /// before), and starts the game once the map is generated: marks it started and raises OnGameStart,
    /// a loaded game before the game's objects hear that the map is generated, a new game after them.
    /// </summary>
    public class GameInitializer : IInitializable, IDisposable
    {
        private readonly Map _map;
        private readonly List<Action> _heldActions = new List<Action>();
        // The start's listeners from before this scene, those of the objects kept across scenes.
        private readonly Action _lastingListeners = OnGameStart;
        private bool _initialized;

        public GameInitializer(Map map)
        {
            _map = map;
            // Made right after the map, before the game's objects: a loaded game starts here, so the save's
            // loaders have put back its HQ and units before those objects look for them.
            _map.OnGenerated += OnSavedMapGenerated;
        }

        public static event Action OnGameStart;

        public static bool IsGameStarted { get; private set; }

        /// <summary>
        /// Half the width, in tiles, of the map around its centre tile, as set when the game was
        /// loaded.
        /// </summary>
        public static int Padding { get; set; }

        public void Initialize()
        {
            IsGameStarted = false;
            _initialized = true;
            for (int i = 0; i < _heldActions.Count; i++)
            {
                try
                {
                    _heldActions[i]();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            _heldActions.Clear();
            _map.OnGenerated += OnMapGenerated;
        }

        public void Dispose()
        {
            _map.OnGenerated -= OnSavedMapGenerated;
            _map.OnGenerated -= OnMapGenerated;
            _heldActions.Clear();
            // The listeners this scene and its game added went with them.
            OnGameStart = _lastingListeners;
            IsGameStarted = false;
        }

        /// <summary>
        /// Runs the action now when the scene is initialized, otherwise when it is.
        /// </summary>
        public void TryInvokeGameInitAction(Action action)
        {
            if (_initialized)
            {
                action();
            }
            else
            {
                _heldActions.Add(action);
            }
        }

        /// <summary>
        /// Marks the game as not started, for a scene change.
        /// </summary>
        public static void Reset()
        {
            IsGameStarted = false;
        }

        private void OnSavedMapGenerated(Map map)
        {
            if (Map.LoadedFromSave)
            {
                LoadingScreenCanvas.Instance.PlayIntro(StartGame);
            }
        }

        private void OnMapGenerated(Map map)
        {
            if (!Map.LoadedFromSave)
            {
                LoadingScreenCanvas.Instance.PlayIntro(StartGame);
            }
        }

        private static void StartGame()
        {
            IsGameStarted = true;
            OnGameStart?.Invoke();
            LoadingScreenCanvas.Instance.Hide();
        }
    }
}
