// Stand-in for Unity's SceneManager: scenes are build actions the host registers; loading one clears the old scene and runs its action.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
        private static readonly List<KeyValuePair<int, AsyncOperation>> _pending = new List<KeyValuePair<int, AsyncOperation>>();
        private static int _active = -1;
        private static bool _ticking;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in only: adds a scene; call in build-index order. build makes the scene's objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            _scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene() => new Scene(_active);

        /// <summary>Destroys the scene's objects (not those kept by DontDestroyOnLoad), runs the new scene's build action and raises sceneLoaded.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!IsRegistered(sceneBuildIndex))
            {
                return;
            }

            PlayerLoopRunner.DestroySceneObjects();
            _active = sceneBuildIndex;
            _scenes[sceneBuildIndex].Value?.Invoke();
            sceneLoaded?.Invoke(new Scene(sceneBuildIndex), LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName));

        /// <summary>Loads on a later frame, once the operation's allowSceneActivation is true; null for an unknown scene.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (!IsRegistered(sceneBuildIndex))
            {
                return null;
            }

            AsyncOperation operation = new AsyncOperation();
            _pending.Add(new KeyValuePair<int, AsyncOperation>(sceneBuildIndex, operation));
            if (!_ticking)
            {
                _ticking = true;
                FrameTicker.Add(RunPendingLoads);
            }

            return operation;
        }

        /// <summary>Unloading the active scene destroys its objects (not those kept by DontDestroyOnLoad) and leaves no scene active.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            AsyncOperation operation = new AsyncOperation();
            if (scene.isLoaded)
            {
                PlayerLoopRunner.DestroySceneObjects();
                _active = -1;
            }

            operation.Complete();
            return operation;
        }

        internal static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < _scenes.Count ? _scenes[buildIndex].Key : null;

        /// <summary>Runs the first pending load whose activation is allowed; false once none is left.</summary>
        private static bool RunPendingLoads()
        {
            // A load takes its own frames in the engine: the requests under way are answered and handled, with those
            // their handling sends, before the old scene goes.
            if (PlayerLoopRunner.Context.Busy)
            {
                return true;
            }

            for (int i = 0; i < _pending.Count; i++)
            {
                if (_pending[i].Value.allowSceneActivation)
                {
                    KeyValuePair<int, AsyncOperation> load = _pending[i];
                    _pending.RemoveAt(i);
                    LoadScene(load.Key);
                    load.Value.Complete();
                    break;
                }
            }

            _ticking = _pending.Count > 0;
            return _ticking;
        }

        private static int IndexOf(string sceneName) => _scenes.FindIndex(s => s.Key == sceneName);

        /// <summary>Like Unity, an unknown scene is logged as an error and not loaded.</summary>
        private static bool IsRegistered(int index)
        {
            if (index >= 0 && index < _scenes.Count)
            {
                return true;
            }

            Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been registered.");
            return false;
        }
    }
}
