// Stand-in for Unity's PlayerPrefs: int, float and string settings kept in a JSON file in the persistent data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static Dictionary<string, object> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? string.Empty;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        /// <summary>Writes every key to the file.</summary>
        public static void Save()
        {
            if (_values == null)
            {
                return;
            }

            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }

        /// <summary>The keys, read from the file the first time or when the data folder changed.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (_values != null && _loadedFrom == path)
                {
                    return _values;
                }

                _values = new Dictionary<string, object>();
                _loadedFrom = path;
                if (File.Exists(path))
                {
                    foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(path)))
                    {
                        _values[pair.Key] = pair.Value.Type switch
                        {
                            JTokenType.Integer => (object)(int)pair.Value,
                            JTokenType.Float => (float)pair.Value,
                            _ => (string)pair.Value
                        };
                    }
                }

                return _values;
            }
        }
    }
}
