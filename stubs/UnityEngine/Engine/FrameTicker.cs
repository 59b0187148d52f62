// Helper of the engine stand-ins (no Unity counterpart): runs callbacks once a frame from a hidden object kept across scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class FrameTicker
    {
        private static readonly List<Func<bool>> _callbacks = new List<Func<bool>>();
        private static GameObject _runner;

        /// <summary>Calls the callback every frame, from the next Update on, until it returns false.</summary>
        internal static void Add(Func<bool> callback)
        {
            if (_runner == null)
            {
                _runner = new GameObject("FrameTicker", typeof(Runner));
                Object.DontDestroyOnLoad(_runner);
            }

            _callbacks.Add(callback);
        }

        private sealed class Runner : MonoBehaviour
        {
            private void Update()
            {
                foreach (Func<bool> callback in _callbacks.ToArray())
                {
                    if (!callback())
                    {
                        _callbacks.Remove(callback);
                    }
                }
            }
        }
    }
}
