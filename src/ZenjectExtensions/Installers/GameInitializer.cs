using System;
using System.Collections.Generic;
using MapEssentials;
using UnityEngine;
using Zenject;

namespace ZenjectExtensions.Installers
{
    /// <summary>
    /// Starts the game once the map of the game scene is generated: runs the actions held back until
    /// then, marks the game started and raises OnGameStart.
    /// </summary>
    public class GameInitializer : IInitializable, IDisposable
    {
        private readonly Map _map;
        private readonly List<Action> _heldActions = new List<Action>();

        public GameInitializer(Map map)
        {
            _map = map;
            // Made with the scene kernel, before the game's other objects, so the held map objects are
            // placed before anything else hears that the map is generated; the game starts once all have.
            _map.OnGenerated += RunHeldActions;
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
            _map.OnGenerated += OnMapGenerated;
        }

        public void Dispose()
        {
            _map.OnGenerated -= RunHeldActions;
            _map.OnGenerated -= OnMapGenerated;
            _heldActions.Clear();
            IsGameStarted = false;
        }

        /// <summary>
        /// Runs the action now when the game has started, otherwise when it starts.
        /// </summary>
        public void TryInvokeGameInitAction(Action action)
        {
            if (IsGameStarted)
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

        private void RunHeldActions(Map map)
        {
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
        }

        private void OnMapGenerated(Map map)
        {
            RunHeldActions(map);
            IsGameStarted = true;
            OnGameStart?.Invoke();
        }
    }
}
