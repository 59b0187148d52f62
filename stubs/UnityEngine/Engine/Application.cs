// Stand-in for Unity's Application: paths on this machine, player settings held as values, and the quit event.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static string companyName => "DefaultCompany";
        public static string productName => "Game";
        public static string version => "1.0";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Writable per-user folder, made if missing: UNITY_PERSISTENT_DATA_PATH, or a folder under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = FromEnvironment("UNITY_PERSISTENT_DATA_PATH", () => Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), companyName, productName));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The game's data folder: UNITY_DATA_PATH, or Data beside the program.</summary>
        public static string dataPath => FromEnvironment("UNITY_DATA_PATH", () => Path.Combine(AppContext.BaseDirectory, "Data"));

        /// <summary>UNITY_STREAMING_ASSETS_PATH, or StreamingAssets in the data folder.</summary>
        public static string streamingAssetsPath => FromEnvironment("UNITY_STREAMING_ASSETS_PATH", () => Path.Combine(dataPath, "StreamingAssets"));

        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), companyName, productName);

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }

                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool IsPlaying(Object obj)
        {
            return true;
        }

        public static void OpenURL(string url)
        {
        }

        /// <summary>Sends OnApplicationQuit to the live behaviours, raises quitting (the host stops its loop on it) and saves the player preferences.</summary>
        public static void Quit()
        {
            PlayerLoopRunner.SendApplicationQuit();
            quitting?.Invoke();
            PlayerPrefs.Save();
        }

        /// <summary>Hands a log message to the logMessageReceived listeners.</summary>
        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        private static string FromEnvironment(string variable, Func<string> fallback)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? fallback() : value;
        }
    }
}
