/*
 * Builds a bug report through the nested Builder and posts it as multipart form data. The private
 * constructor makes Builder the only way to create a report. Build returns the builder's own
 * instance, so later builder calls still change the built report. Send runs Post, turns any
 * exception into a network-error result and records the outcome in State and Result. Post maps the
 * server's HTTP code to a status.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GameOpsReporter.DTO;
using JutsuGamesConfig.Runtime;
using Newtonsoft.Json;
using UnityEngine;

namespace GameOpsReporter
{
    /// <summary>
    /// A bug report (title, description, attached text files, tracker ids, user data and a
    /// screenshot) posted as a multipart form to the server named in GameOpsReporterConfig.
    /// </summary>
    public class ErrorReport
    {
        /// <summary>
        /// One client with a 60-second timeout serves every report; a timeout surfaces as an
        /// exception and so becomes NetworkError.
        /// </summary>
        private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>
        /// Maps each file name to its text content; each entry goes out as a form file part.
        /// </summary>
        private readonly Dictionary<string, string> _files = new Dictionary<string, string>();
        /// <summary>
        /// Keys and values are sent together as one JSON object.
        /// </summary>
        private readonly Dictionary<string, string> _userData = new Dictionary<string, string>();

        private ErrorReport()
        {
        }

        public string Title { get; private set; } = string.Empty;

        public string Description { get; private set; } = string.Empty;

        public AsanaID Tracker { get; private set; }

        public Texture2D Screenshot { get; private set; }

        public IReadOnlyDictionary<string, string> Files => _files;

        public IReadOnlyDictionary<string, string> UserData => _userData;

        public ReportState State { get; private set; } = ReportState.Unsent;

        public HttpResult Result { get; private set; }

        /// <summary>
        /// Posts the report; never throws: the outcome is in State and Result.
        /// </summary>
        public async Task Send()
        {
            // State reads InProgress until the request ends.
            State = ReportState.InProgress;
            HttpResult result;
            try
            {
                // The config is fetched inside the try, so a failure there also becomes a
                // NetworkError result.
                result = await Post(Configs.GetConfig<GameOpsReporterConfig>());
            }
            catch (Exception e)
            {
                result = new HttpResult(HttpStatus.NetworkError, 0, e.Message);
            }

            Result = result;
            // Only an Ok status counts as sent; NotConfigured, client errors and server errors all
            // end as Failed.
            State = result.status == HttpStatus.Ok ? ReportState.Sent : ReportState.Failed;
        }

        private async Task<HttpResult> Post(GameOpsReporterConfig config)
        {
            // Without a server address nothing is sent, and the code stays 0.
            if (string.IsNullOrEmpty(config.serverUrl))
            {
                return new HttpResult(HttpStatus.NotConfigured, 0, "No report server is set");
            }

            // The form and its parts are disposed when Post returns.
            using var form = new MultipartFormDataContent
            {
                { new StringContent(Title, Encoding.UTF8), "title" },
                { new StringContent(Description, Encoding.UTF8), "description" },
                { new StringContent(JsonConvert.SerializeObject(_userData), Encoding.UTF8), "userData" }
            };
            if (Tracker != null)
            {
                form.Add(new StringContent(JsonConvert.SerializeObject(Tracker), Encoding.UTF8), "tracker");
            }

            foreach (KeyValuePair<string, string> file in _files)
            {
                // Each file is a part named "files" that carries its file name; null content is
                // sent as an empty file.
                form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(file.Value ?? string.Empty)), "files", file.Key);
            }

            if (Screenshot != null)
            {
                // The screenshot is encoded as JPEG on each send.
                form.Add(new ByteArrayContent(Screenshot.EncodeToJPG()), "screenshot", "screenshot.jpg");
            }

            using var request = new HttpRequestMessage(HttpMethod.Post, config.serverUrl) { Content = form };
            if (!string.IsNullOrEmpty(config.apiToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", config.apiToken);
            }

            using HttpResponseMessage response = await s_client.SendAsync(request);
            // The body is read for every status, so error replies keep the server's message.
            string message = await response.Content.ReadAsStringAsync();
            int code = (int) response.StatusCode;
            // 2xx is Ok, 500 and above is ServerError, and anything else is ClientError; both 404
            // and 301 give ClientError.
            HttpStatus status = code >= 200 && code < 300 ? HttpStatus.Ok
                : code >= 500 ? HttpStatus.ServerError
                : HttpStatus.ClientError;
            return new HttpResult(status, code, message);
        }

        public class Builder
        {
            /// <summary>
            /// Every setter writes straight into this one report.
            /// </summary>
            private readonly ErrorReport _report = new ErrorReport();

            public Builder SetTitle(string title)
            {
                _report.Title = title ?? string.Empty;
                return this;
            }

            public Builder SetDescription(string description)
            {
                _report.Description = description ?? string.Empty;
                return this;
            }

            /// <summary>
            /// Attaches a text file; a second file of the same name replaces the first.
            /// </summary>
            public Builder AttachFile(string fileName, string content)
            {
                _report._files[fileName] = content;
                return this;
            }

            public Builder SetScreenshoot(Texture2D screenshot)
            {
                _report.Screenshot = screenshot;
                return this;
            }

            public Builder SetAsanaIDs(string workspace, string project, string section)
            {
                // Each call replaces the whole tracker entry.
                _report.Tracker = new AsanaID { workspace = workspace, project = project, section = section };
                return this;
            }

            public Builder AddUserData(string key, string value)
            {
                // Later values for the same key overwrite earlier ones.
                _report._userData[key] = value;
                return this;
            }

            /// <summary>
            /// Adds the game version, platform, operating system, memory and device id.
            /// </summary>
            public Builder AddDefaultUserData()
            {
                AddUserData("version", Application.version);
                AddUserData("platform", Application.platform.ToString());
                AddUserData("os", Environment.OSVersion.ToString());
                AddUserData("memoryMB", SystemInfo.systemMemorySize.ToString());
                AddUserData("deviceId", SystemInfo.deviceUniqueIdentifier);
                // Also adds the current UTC time in round-trip ISO 8601 form.
                AddUserData("time", DateTime.UtcNow.ToString("o"));
                return this;
            }

            public ErrorReport Build()
            {
                // Nothing is checked here, so a report with no title or description can be built
                // and sent.
                return _report;
            }
        }
    }
}
