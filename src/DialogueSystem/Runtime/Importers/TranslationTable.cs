/*
 * Collects texts per language from sheet columns, keyed by row key, and writes each language to
 * its own CSV file. Save reads the existing file first and lays the collected texts over it. Keys
 * missing from the sheet keep their old values, while repeated keys take the newest text.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DialogueSystem.Runtime.Importers
{
    /// <summary>
    /// Texts gathered from sheet columns named "text {loc}", saved as one translation file per loc
    /// ("{loc}.csv", or "{prefix}-{loc}.csv"), merged over the file already there.
    /// </summary>
    public class TranslationTable
    {
        public const string LocColumnPrefix = "text ";

        private readonly Dictionary<string, Dictionary<string, string>> _texts =
            new Dictionary<string, Dictionary<string, string>>();

        public static bool IsLocColumn(string header)
        {
            // The check is case-sensitive and needs the space, so "Text en" and "texten" are not
            // text columns.
            return header.StartsWith(LocColumnPrefix);
        }

        public void Add(string locColumn, string key, string text)
        {
            // The loc is whatever follows the prefix, trimmed: "text  de" gives "de".
            string loc = locColumn.Substring(LocColumnPrefix.Length).Trim();
            if (!_texts.TryGetValue(loc, out Dictionary<string, string> texts))
            {
                _texts[loc] = texts = new Dictionary<string, string>();
            }

            // A key added twice for a language keeps the later text; a null text is stored as
            // empty.
            texts[key] = text ?? string.Empty;
        }

        /// <summary>
        /// Adds the texts of a row: the key is the row's cell in keyColumn.
        /// </summary>
        public void AddRow(string[] header, string[] row, int keyColumn)
        {
            string key = Cell(row, keyColumn);
            // Rows with an empty or missing key add nothing.
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            for (int i = 0; i < header.Length; i++)
            {
                if (IsLocColumn(header[i]))
                {
                    Add(header[i], key, Cell(row, i));
                }
            }
        }

        public async Task Save(string folder, string prefix)
        {
            Directory.CreateDirectory(folder);
            foreach (KeyValuePair<string, Dictionary<string, string>> loc in _texts)
            {
                // Prefix "ui" and loc "en" give "ui-en.csv"; no prefix gives "en.csv".
                string fileName = string.IsNullOrEmpty(prefix) ? loc.Key : prefix + "-" + loc.Key;
                string path = Path.Combine(folder, fileName + ".csv");
                Dictionary<string, string> merged = File.Exists(path)
                    ? await TranslationCSVExporter.CsvToDictionary(path)
                    : new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> text in loc.Value)
                {
                    merged[text.Key] = text.Value;
                }

                await TranslationCSVExporter.SerializeDictionaryToCsv(merged, path);
            }
        }

        public static string Cell(string[] row, int index)
        {
            // Out-of-range indexes, including negative ones, read as empty, so short rows are
            // handled.
            return index >= 0 && index < row.Length ? row[index].Trim() : string.Empty;
        }
    }
}
