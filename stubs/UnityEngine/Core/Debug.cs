// Stand-in for Unity's Debug: writes log messages to the console and the player log and hands them to Application's log listeners; drawing calls do nothing.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        private static StreamWriter _playerLog;

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context is ignored; Unity uses it to highlight that object when the message is
        /// selected in the editor Console.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        /// <summary>
        /// Drawing does nothing in this stub, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        /// <summary>The player log, opened on the first message; the last run's log is kept as Player-prev.log.</summary>
        private static StreamWriter PlayerLog()
        {
            if (_playerLog == null)
            {
                string path = Environment.ExpandEnvironmentVariables(
                    "%USERPROFILE%/AppData/LocalLow/" + Application.companyName + "/" + Application.productName + "/Player.log");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (File.Exists(path))
                {
                    File.Move(path, Path.Combine(Path.GetDirectoryName(path), "Player-prev.log"), true);
                }
                _playerLog = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            }
            return _playerLog;
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? string.Empty : type + ": ";
            Console.WriteLine(prefix + text);
            PlayerLog().WriteLine(prefix + text);
            string stackTrace = string.Empty;
            if (message is Exception e)
            {
                text = e.GetType().Name + ": " + e.Message;
                stackTrace = e.StackTrace ?? string.Empty;
            }
            else if (type != LogType.Log && type != LogType.Warning)
            {
                stackTrace = Environment.StackTrace;
            }
            Application.CallLogCallback(text, stackTrace, type);
        }
    }
}
