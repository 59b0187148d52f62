using System.Linq;
using System.Threading.Tasks;

namespace DialogueSystem.Runtime.Importers
{
    /// <summary>
    /// Imports content texts: a header row, then rows of a key (first column) and its "text {loc}"
    /// columns, saved into the translation files of ExportLocPath.
    /// </summary>
    public class TextSheetProcessor
    {
        private readonly TranslationTable _table = new TranslationTable();

        public string ExportLocPath { get; set; }

        public string MergeFilePrefix { get; set; } = string.Empty;

        public void ProcessRange(string spreadsheetId, string sheetName, string[][] values)
        {
            if (values.Length == 0)
            {
                return;
            }

            string[] header = values[0].Select(cell => cell.Trim()).ToArray();
            for (int i = 1; i < values.Length; i++)
            {
                _table.AddRow(header, values[i], 0);
            }
        }

        public Task SaveFile()
        {
            return _table.Save(ExportLocPath, MergeFilePrefix);
        }
    }
}
