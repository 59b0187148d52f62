using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Language
{
    /// <summary>
    /// The texts of one language: its main file "id.json" in the localisation folder (a JSON object
    /// of key to text) and every "*.json" file in the folder named after the id, merged in file name
    /// order.
    /// </summary>
    public class LocSet
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public LocSet(string id)
        {
            Id = id;
        }

        public string Id { get; }

        /// <summary>
        /// True once the language's files have been read.
        /// </summary>
        public bool Load { get; private set; }

        public IEnumerable<string> Keys => _texts.Keys;

        public void LoadFrom(string folder)
        {
            _texts.Clear();
            string mainFile = Path.Combine(folder, Id + ".json");
            if (File.Exists(mainFile))
            {
                Merge(mainFile);
            }

            string subFolder = Path.Combine(folder, Id);
            if (Directory.Exists(subFolder))
            {
                var files = new List<string>(Directory.GetFiles(subFolder, "*.json"));
                files.Sort(System.StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Merge(file);
                }
            }

            Load = true;
        }

        public bool TryGet(string key, out string text)
        {
            return _texts.TryGetValue(key, out text);
        }

        public void Set(string key, string text)
        {
            _texts[key] = text;
        }

        private void Merge(string file)
        {
            var texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file));
            if (texts == null)
            {
                return;
            }

            foreach (KeyValuePair<string, string> pair in texts)
            {
                _texts[pair.Key] = pair.Value;
            }
        }
    }
}
