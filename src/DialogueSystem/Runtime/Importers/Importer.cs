/*
 * Imports spreadsheet tabs over HTTP. DoImport reads the service address from the config,
 * exchanges the credential's refresh token for an access token and lists the tabs. It then fetches
 * each accepted tab's cell values one after another and passes them as string rows to the
 * processor callback. After every tab is handled it awaits OnImportDone and logs how many tabs
 * were read. Any failed request throws out of DoImport, so later tabs and OnImportDone are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using DialogueSystem.Runtime.Importers.Credentials;
using DialogueSystem.Runtime.Importers.GoogleSheet;
using JutsuGamesConfig.Runtime;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace DialogueSystem.Runtime.Importers
{
    /// <summary>
    /// Reads the tabs of a spreadsheet from the sheets service named in SheetsServiceConfig and hands
    /// each tab's cells to a processor, then calls OnImportDone.
    /// </summary>
    public class Importer
    {
        /// <summary>
        /// One client is shared by every import and request.
        /// </summary>
        private static readonly HttpClient s_client = new HttpClient();

        private readonly string _spreadsheetId;
        private readonly IGoogleSheetCredential _credential;
        private readonly Action<string, string, string[][]> _processSheet;

        /// <param name="processSheet">Called per tab with the spreadsheet id, tab title and rows.</param>
        public Importer(string spreadsheetId, IGoogleSheetCredential credential, Action<string, string, string[][]> processSheet)
        {
            _spreadsheetId = spreadsheetId;
            _credential = credential;
            _processSheet = processSheet ?? throw new ArgumentNullException(nameof(processSheet));
        }

        /// <summary>
        /// Which tabs to import; all when null.
        /// </summary>
        public Func<Sheet, bool> SheetFilter { get; set; }

        public Func<Task> OnImportDone { get; set; }

        public async Task DoImport(bool notify = true)
        {
            var config = Configs.GetConfig<SheetsServiceConfig>();
            if (string.IsNullOrEmpty(config.sheetsApiUrl))
            {
                throw new InvalidOperationException("No sheets service address is set in SheetsServiceConfig");
            }

            // A trailing slash on the base is dropped, so exactly one slash separates it from the
            // escaped spreadsheet id.
            string baseUrl = config.sheetsApiUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(_spreadsheetId);
            // Without a token endpoint or a refresh token this is null, and requests go out
            // without an Authorization header.
            string token = await GetAccessToken(config.tokenUrl);
            // Only the tab properties are requested; they hold the title used to fetch each tab's
            // values.
            JObject spreadsheet = JObject.Parse(await Get(baseUrl + "?fields=sheets.properties", token));
            int imported = 0;
            // A response without a sheets array imports no tabs.
            foreach (JToken sheetToken in spreadsheet["sheets"] ?? new JArray())
            {
                Sheet sheet = sheetToken["properties"]?.ToObject<Sheet>();
                if (sheet == null || (SheetFilter != null && !SheetFilter(sheet)))
                {
                    continue;
                }

                // The tab title is escaped to serve as the range, so a title such as "Main calls"
                // becomes "Main%20calls" and the whole tab is read.
                JObject range = JObject.Parse(await Get(baseUrl + "/values/" + Uri.EscapeDataString(sheet.title), token));
                // A tab with no values array reaches the processor as zero rows.
                _processSheet(_spreadsheetId, sheet.title, ReadRows(range["values"] as JArray));
                imported++;
            }

            if (OnImportDone != null)
            {
                // This is awaited, so the log below comes only after the completion work ends.
                await OnImportDone();
            }

            if (notify)
            {
                Debug.Log($"Imported {imported} sheet(s) of {_spreadsheetId}");
            }
        }

        private static string[][] ReadRows(JArray values)
        {
            var rows = new List<string[]>();
            // Rows can differ in length; each cell is kept as its string value.
            if (values != null)
            {
                foreach (JToken row in values)
                {
                    var cells = new List<string>();
                    foreach (JToken cell in row)
                    {
                        cells.Add(cell.ToString());
                    }

                    rows.Add(cells.ToArray());
                }
            }

            return rows.ToArray();
        }

        private async Task<string> GetAccessToken(string tokenUrl)
        {
            string refreshToken = _credential?.GetRefreshToken();
            if (string.IsNullOrEmpty(tokenUrl) || string.IsNullOrEmpty(refreshToken))
            {
                return null;
            }

            // This is an OAuth refresh-token grant, sent form-encoded.
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "client_id", _credential.GetClientId() },
                { "client_secret", _credential.GetClientSecret() },
                { "refresh_token", refreshToken },
                { "grant_type", "refresh_token" }
            });
            HttpResponseMessage response = await s_client.PostAsync(tokenUrl, form);
            // A non-success status throws HttpRequestException.
            response.EnsureSuccessStatusCode();
            // A reply without access_token yields null, and later requests then go
            // unauthenticated.
            return JObject.Parse(await response.Content.ReadAsStringAsync())["access_token"]?.ToString();
        }

        private static async Task<string> Get(string url, string token)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            HttpResponseMessage response = await s_client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
