using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace DialogueSystem.Runtime.Importers
{
    /// <summary>
    /// Imports dialogues (calls) from sheets. The header row names the columns: the RootElement
    /// column starts a new dialogue with that id on each row where it is filled, columns named
    /// "text {loc}" hold the line's texts, and every other column becomes an attribute of the line
    /// element (the last of NestingElements, inside the ones before it). Root-only columns
    /// (RootAttributes) are set on the root element instead. Each dialogue is written to
    /// "{ImportPath}/{id}.xml"; the texts, keyed by line id, go to the translation files of
    /// TextImportPath.
    /// </summary>
    public class CallSheetProcessor
    {
        private readonly TranslationTable _table = new TranslationTable();

        public string ImportPath { get; set; }

        public string TextImportPath { get; set; }

        public string RootElement { get; set; } = "dialogue";

        public string[] NestingElements { get; set; } = { "dialog" };

        public string[] RootAttributes { get; set; } = { "graphic", "marker", "pinAction" };

        /// <summary>
        /// Puts each tab's dialogues in a folder named after the tab.
        /// </summary>
        public bool CreateSubfolders { get; set; }

        public string TextMergeFilePrefix { get; set; } = string.Empty;

        public void ProcessSheet(string spreadsheetId, string sheetName, string[][] values)
        {
            if (values.Length == 0)
            {
                return;
            }

            string[] header = values[0].Select(cell => cell.Trim()).ToArray();
            int rootColumn = Array.IndexOf(header, RootElement);
            int idColumn = Array.IndexOf(header, "id");
            if (rootColumn < 0 || idColumn < 0)
            {
                throw new InvalidDataException($"Sheet {sheetName} needs the columns {RootElement} and id");
            }

            string folder = CreateSubfolders ? Path.Combine(ImportPath, sheetName) : ImportPath;
            XElement root = null;
            XElement parent = null;
            for (int r = 1; r < values.Length; r++)
            {
                string[] row = values[r];
                string dialogueId = TranslationTable.Cell(row, rootColumn);
                if (dialogueId.Length > 0)
                {
                    Save(root, folder);
                    root = new XElement(RootElement, new XAttribute("id", dialogueId));
                    parent = root;
                    for (int n = 0; n < NestingElements.Length - 1; n++)
                    {
                        var nested = new XElement(NestingElements[n]);
                        parent.Add(nested);
                        parent = nested;
                    }
                }

                string lineId = TranslationTable.Cell(row, idColumn);
                if (root == null || lineId.Length == 0)
                {
                    continue;
                }

                var line = new XElement(NestingElements[NestingElements.Length - 1]);
                for (int c = 0; c < header.Length; c++)
                {
                    string value = TranslationTable.Cell(row, c);
                    if (c == rootColumn || value.Length == 0 || header[c].Length == 0
                        || TranslationTable.IsLocColumn(header[c]))
                    {
                        continue;
                    }

                    (RootAttributes.Contains(header[c]) ? root : line).SetAttributeValue(header[c], value);
                }

                parent.Add(line);
                _table.AddRow(header, row, idColumn);
            }

            Save(root, folder);
        }

        public Task SaveTranslations()
        {
            return _table.Save(TextImportPath, TextMergeFilePrefix);
        }

        private static void Save(XElement root, string folder)
        {
            if (root == null)
            {
                return;
            }

            Directory.CreateDirectory(folder);
            root.Save(Path.Combine(folder, root.Attribute("id").Value + ".xml"));
        }
    }
}
