/*
 * Gathers localisation text from spreadsheet ranges into one dictionary per language column, then
 * writes each language to a CSV, merging with any existing file. ProcessRange takes the first row
 * as header; columns starting with "text " are language columns, and each later row's first cell
 * is the text key. Rows whose first cell contains "reminder" are also added to a
 * GenericReminderContainer resource. SaveFile runs after all ranges and names files from the
 * header key and MergeFilePrefix.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using UnityEngine;

public class GenericSheetProcessor
{
    public string ExportLocPath;
    public string MergeFilePrefix;
    const string reminderID = "reminder";
    const string locTextPrefix = "text ";

    /// <summary>
    /// Built up across ProcessRange calls; each header key is added once, so a repeated loc column
    /// adds to the translations already gathered for it.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> translations =
        new Dictionary<string, Dictionary<string, string>>();

    public GenericSheetProcessor(string exportLocPath, string mergeFilePrefix = "")
    {
        ExportLocPath = exportLocPath ?? throw new System.ArgumentNullException(nameof(exportLocPath));
        MergeFilePrefix = mergeFilePrefix;
    }

    public void ProcessRange(string sheetId, string sheetName, string[][] values)
    {
        try
        {
            if (values.Length == 0)
            {
                return;
            }

            var rescourcesReminders = Resources.Load<GenericReminderContainer>("GenericReminderContainer");

            // Header cells are trimmed before matching, so " text en " becomes a "text en" column;
            // data cells are not trimmed.
            string[] header = values[0].Select(w => w.Trim()).ToArray();
            int[] locColumnsIndexes = Enumerable.Range(0, header.Length)
                .Where(i => header[i].StartsWith(locTextPrefix)).ToArray();
            for (int i = 0; i < locColumnsIndexes.Length; i++)
            {
                if (!translations.ContainsKey(header[locColumnsIndexes[i]]))
                {
                    translations.Add(header[locColumnsIndexes[i]], new Dictionary<string, string>());
                }
            }

            var rowIndexes = new List<int>();
            for (int i = 1; i < values.Length; i++)
            {
                // Rows with one cell or none carry no translations and are skipped.
                if (IsRowEmpty(values[i]) || values[i].Length <= 1)
                {
                    continue;
                }

                if (IsRowReminder(values[i]))
                {
                    // Empty cells are dropped, and the second remaining cell is passed before the
                    // first; fewer than two throws, and the catch below then ends the rest of the
                    // range.
                    var remind = values[i].Select(r => r.Trim()).Where(r => !string.IsNullOrEmpty(r)).ToArray();
                    rescourcesReminders.AddReminder(remind[1], remind[0]);
                }

                // Reminder rows still go on to the translation pass.
                rowIndexes.Add(i);
            }

            for (int i = 0; i < rowIndexes.Count; i++)
            {
                int rowIndex = rowIndexes[i];
                string textId = values[rowIndex][0];
                foreach (var index in locColumnsIndexes)
                {
                    Dictionary<string, string> translationsForLoc = translations[header[index]];
                    if (!translationsForLoc.ContainsKey(textId))
                    {
                        // A row shorter than the header gets an empty string for the missing
                        // column.
                        string text = "";
                        if (index < values[rowIndex].Length)
                        {
                            text = values[rowIndex][index];
                        }

                        translationsForLoc.Add(textId, text);
                    }
                    else
                    {
                        // The first value for a key is kept; each loc column logs its own error
                        // for the repeat.
                        Debug.LogError("same key in one sheet id=" + textId);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are logged, not rethrown, so callers still go on to SaveFile.
            Debug.LogError(ex);
            Debug.LogException(ex);
        }
    }

    private bool IsRowEmpty(string[] row)
    {
        return row == null || row.Length == 0;
    }

    private bool IsRowReminder(string[] row)
    {
        return row[0].Contains(reminderID);
    }

    public async Task SaveFile()
    {
        foreach (var locTranslations in this.translations)
        {
            // A "text en" key with prefix "ui" gives ExportLocPath/ui-en.csv; without a prefix,
            // ExportLocPath/en.csv.
            string loc = locTranslations.Key.Substring(locTextPrefix.Length);
            string fileName = string.IsNullOrEmpty(this.MergeFilePrefix) ? loc : $"{this.MergeFilePrefix}-{loc}";
            string path = $"{this.ExportLocPath}/{fileName}";
            string fullFileName = path + ".csv";
            Dictionary<string, string> loadedTranslations = null;
            if (File.Exists(fullFileName))
            {
                loadedTranslations = await TranslationCSVExporter.CsvToDictionary(fullFileName);
                // The old file is read and removed, and the merged content is written back under
                // the same name.
                File.Delete(fullFileName);
            }

            if (loadedTranslations != null)
            {
                // Sheet values override loaded ones, and keys found only in the file are kept.
                this.MergeDictionaries(loadedTranslations, locTranslations.Value);
            }
            else
            {
                loadedTranslations = locTranslations.Value;
            }

            await TranslationCSVExporter.SerializeDictionaryToCsv(loadedTranslations, fullFileName);
        }
    }

    /// <summary>
    /// Writes b into a in place: keys in both take b's value, and b's new keys are added.
    /// </summary>
    public void MergeDictionaries<TK, TV>(Dictionary<TK, TV> a, Dictionary<TK, TV> b)
    {
        foreach (var key in b.Keys)
        {
            if (a.ContainsKey(key))
            {
                a[key] = b[key];
            }
            else
            {
                a.Add(key, b[key]);
            }
        }
    }
}
