/*
 * Picks random names for a gender. Each public call asks Section for one heading's list. Section
 * reads and parses a names file on first use and caches the parsed headings per file name. Pick
 * then draws one entry with UnityEngine.Random, or draws from a built-in list when the heading is
 * missing or empty. The cache is a static dictionary shared by every caller and never cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Plugins.CharacterNameGenerator
{
    /// <summary>
    /// Random first names and surnames from a names file: a text asset in Resources, or else a file
    /// in StreamingAssets/Names, holding one name a line under the headings [male], [female],
    /// [surname] and, for languages whose surnames change with gender, [surname female]. Files are
    /// read once; a missing file or heading gives a neutral name.
    /// </summary>
    public static class NamesDatabase
    {
        public const string NamesFolder = "Names";

        private static readonly string[] s_fallbackFirstNames = { "Alex", "Sam", "Robin", "Kim", "Jo" };
        private static readonly string[] s_fallbackSurnames = { "Smith", "Novak", "Weber", "Moreau", "Rossi" };
        /// <summary>
        /// Keyed by the file name exactly as passed, case-sensitive. A file that could not be read
        /// is cached as an empty set of headings, so it is not read again.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, List<string>>> s_files =
            new Dictionary<string, Dictionary<string, List<string>>>();

        public static string GetRandomFirstName(GenderType gender, string namesFile)
        {
            return Pick(Section(namesFile, gender == GenderType.Male ? "male" : "female"), s_fallbackFirstNames);
        }

        public static string GetRandomSurname(GenderType gender, string namesFile)
        {
            // Women first try [surname female] and fall back to [surname] when that heading is
            // missing or empty. Men always use [surname].
            List<string> surnames = gender == GenderType.Female ? Section(namesFile, "surname female") : null;
            return Pick(surnames != null && surnames.Count > 0 ? surnames : Section(namesFile, "surname"), s_fallbackSurnames);
        }

        private static string Pick(List<string> names, string[] fallback)
        {
            // The int overload of Random.Range excludes its upper bound, so the index stays within
            // 0..Count-1.
            return names != null && names.Count > 0
                ? names[Random.Range(0, names.Count)]
                : fallback[Random.Range(0, fallback.Length)];
        }

        private static List<string> Section(string namesFile, string heading)
        {
            // A null or empty file name skips reading and caching and leads straight to the
            // built-in names.
            if (string.IsNullOrEmpty(namesFile))
            {
                return null;
            }

            if (!s_files.TryGetValue(namesFile, out Dictionary<string, List<string>> sections))
            {
                sections = Parse(Read(namesFile));
                s_files[namesFile] = sections;
            }

            return sections.TryGetValue(heading, out List<string> names) ? names : null;
        }

        private static string Read(string namesFile)
        {
            // A Resources text asset is looked up by its path without extension and wins over
            // StreamingAssets.
            var asset = Resources.Load<TextAsset>(namesFile);
            if (asset != null)
            {
                return asset.text;
            }

            string path = Path.Combine(Application.streamingAssetsPath, NamesFolder, namesFile);
            // A bare name such as "english" also finds StreamingAssets/Names/english.txt.
            if (!File.Exists(path) && File.Exists(path + ".txt"))
            {
                path += ".txt";
            }

            // A missing file reads as an empty string, which parses to no headings.
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        private static Dictionary<string, List<string>> Parse(string text)
        {
            // Headings match case-insensitively, so [Male] serves a request for "male".
            var sections = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            List<string> current = null;
            // Splitting on '\n' leaves '\r' from Windows line endings, which Trim then removes.
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Inner spaces are trimmed, so "[ surname female ]" becomes "surname female".
                    // A repeated heading keeps adding to the list it already has.
                    string heading = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(heading, out current))
                    {
                        sections[heading] = current = new List<string>();
                    }
                }
                else
                {
                    // Lines before the first heading are dropped. Duplicate names are kept, so a
                    // repeated name is drawn more often.
                    current?.Add(line);
                }
            }

            return sections;
        }
    }
}
