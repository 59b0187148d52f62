using System;
using System.Collections.Generic;
using System.IO;

namespace Language
{
    /// <summary>
    /// The texts of one language: its file "id.csv" in the localisation folder, then the files
    /// "prefix-id.csv" merged over it in name order (see TranslationCSVExporter for the format).
    /// </summary>
    public class LocSet
    {
        public const string Extension = ".csv";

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
            if (Directory.Exists(folder))
            {
                Merge(Path.Combine(folder, Id + Extension));
                var mergeFiles = new List<string>(Directory.GetFiles(folder, "*-" + Id + Extension));
                mergeFiles.Sort(StringComparer.Ordinal);
                foreach (string file in mergeFiles)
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

        private void Merge(string file)
        {
            if (!File.Exists(file))
            {
                return;
            }

            foreach (KeyValuePair<string, string> pair in TranslationCSVExporter.Parse(File.ReadAllText(file)))
            {
                _texts[pair.Key] = pair.Value;
            }
        }
    }
}
