/*
 * Converts between translation dictionaries and CSV text. Parse walks the text one character at a
 * time, tracking whether it is inside quotes, collects fields into a row and stores the row at
 * each line end. ToCsv writes one row per pair, quoting values through Quote. The async methods
 * only add file reading, and UTF-8 writing, around these two.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Reads and writes translation files: CSV with one "key,text" row per entry, fields holding a
/// comma, quote or line break quoted, quotes doubled.
/// </summary>
public static class TranslationCSVExporter
{
    public static async Task<Dictionary<string, string>> CsvToDictionary(string path)
    {
        return Parse(await File.ReadAllTextAsync(path));
    }

    public static async Task SerializeDictionaryToCsv(Dictionary<string, string> translations, string path)
    {
        await File.WriteAllTextAsync(path, ToCsv(translations), Encoding.UTF8);
    }

    /// <summary>
    /// Later rows with a key already read replace its text; rows without a key are skipped.
    /// </summary>
    public static Dictionary<string, string> Parse(string csv)
    {
        var result = new Dictionary<string, string>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        // The loop runs one step past the end and feeds a final line break there, so a last row
        // without a trailing newline is still stored.
        for (int i = 0; i <= csv.Length; i++)
        {
            char c = i < csv.Length ? csv[i] : '\n';
            if (quoted)
            {
                // Inside quotes a doubled quote stands for one literal quote, and i is advanced to
                // skip its second half; for example the quoted field "a""b" reads as a"b.
                if (c == '"' && i + 1 < csv.Length && csv[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Clear();
            }
            else if (c == '\n')
            {
                // TrimEnd drops the carriage return of a CRLF line ending, which would otherwise
                // stay at the end of the row's last field.
                row.Add(field.ToString().TrimEnd('\r'));
                field.Clear();
                if (row.Count > 0 && row[0].Length > 0)
                {
                    // Only the first two fields count: a row with only a key gets an empty text
                    // and further fields are dropped, while an empty line gives one empty field
                    // and is skipped.
                    result[row[0]] = row.Count > 1 ? row[1] : string.Empty;
                }

                row.Clear();
            }
            else
            {
                field.Append(c);
            }
        }

        return result;
    }

    public static string ToCsv(Dictionary<string, string> translations)
    {
        var csv = new StringBuilder();
        foreach (KeyValuePair<string, string> pair in translations)
        {
            csv.Append(Quote(pair.Key)).Append(',').Append(Quote(pair.Value)).Append('\n');
        }

        return csv.ToString();
    }

    private static string Quote(string value)
    {
        value ??= string.Empty;
        // A null value becomes empty; a value is wrapped in quotes only when it holds a comma,
        // quote or line break, so Parse reads it back unchanged.
        return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
    }
}
