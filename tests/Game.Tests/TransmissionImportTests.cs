/*
 * Runs the WIP transmissions import against a local stub of the sheets API. It checks that the
 * import writes a transmission XML file and merges the new lines into a copy of the English
 * localization CSV, keeping the keys that were already there. The scenario never yields
 * Play.Started; it waits only for the CSV to gain the new key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DialogueSystem.Runtime.Importers.GoogleSheet;
using Importers;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TransmissionImportTests
    {
        [Fact]
        public void TheWipImportWritesTheSheetsTransmissionsAndMergesTheirTexts() => Play.Run(ImportWip, "");

        private static IEnumerable<Func<bool>> ImportWip()
        {
            // The import writes into a copy of the streaming assets in the game's data folder, not into the shipped ones.
            string assets = Path.Combine(Application.persistentDataPath, "StreamingAssets");
            // The shipped en.csv is copied first, so the merge can be checked to keep an existing
            // entry.
            string texts = Path.Combine(assets, "Localization", "en.csv");
            Directory.CreateDirectory(Path.GetDirectoryName(texts));
            File.Copy(Path.Combine(Language.LEManager.LOC_PATH, "en.csv"), texts);
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", assets);

            // A sheets service holding the WIP tab beside another.
            string sheet = "/" + ImportHelper.DefaultDocID;
            // A header row comes first. In the last row the transmission cell is empty, and the
            // XML check shows that such a line joins the transmission named above it.
            string[][] rows =
            {
                new[] { "transmission", "id", "speaker", "text en" },
                new[] { "trans_wip", "trans_wip_1", "Survivor", "Anyone out there?" },
                new[] { "", "trans_wip_2", "Main", "We hear you." },
            };
            // The stub lists two tabs for the document path, returns the rows for the WIP values
            // path, and answers 404 to anything else.
            using var service = new LocalServer(path => path == sheet
                ? (200, Encoding.UTF8.GetBytes("{\"sheets\":[{\"properties\":{\"title\":\"Generic_id\"}},{\"properties\":{\"title\":\"WIP\"}}]}"))
                : path == sheet + "/values/WIP" ? (200, Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(new { values = rows })))
                : (404, new byte[0]));
            Configs.GetConfig<SheetsServiceConfig>().sheetsApiUrl = service.Url;

            // The editor's File/Import/Transmissions/WIP Transmissions menu item.
            ImportHelper.ImportWipTransmissions();
            Dictionary<string, string> merged = null;
            // The CSV is parsed again on each check, and the assignment keeps the last parse for
            // the asserts below.
            yield return () => (merged = TranslationCSVExporter.Parse(File.ReadAllText(texts))).ContainsKey("trans_wip_2");
            // An existing key such as AdaptHqTooltip_selection_description must survive the merge
            // alongside the two new lines.
            Assert.Equal(("Anyone out there?", "We hear you.", "Choose a building for your headquarters."),
                (merged["trans_wip_1"], merged["trans_wip_2"], merged["AdaptHqTooltip_selection_description"]));
            XElement transmission = XElement.Load(Path.Combine(assets, "Transmissions", "trans_wip.xml"));
            // Each dialog element carries the row's id and speaker, in row order.
            Assert.Equal(new[] { "trans_wip_1 Survivor", "trans_wip_2 Main" },
                transmission.Elements("dialog").Select(line => line.Attribute("id").Value + " " + line.Attribute("speaker").Value));
            // Only the WIP tab's values are fetched; the other tab is never requested.
            Assert.DoesNotContain(sheet + "/values/Generic_id", service.Requests);
        }
    }
}
