// Stand-in for Unity's UnityWebRequest: sends the request through System.Net.Http (or reads a local file) on a worker thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private Task<Response> _task;
        private bool _finished;

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url, string method = kHttpVerbGET)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public bool isDone
        {
            get
            {
                Poll();
                return _finished;
            }
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Get(Uri uri) => Get(uri.OriginalString);

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        /// <summary>
        /// A second call returns a new operation without sending again; Unity throws
        /// InvalidOperationException when a request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_task == null)
            {
                PlayerLoopRunner.Context.OperationStarted();
                _task = Task.Run(Send);
                // The request stays under way until the loop has run twice since its answer came: by then a coroutine
                // waiting on it has taken the answer and handled it, and what the handling began is under way itself.
                _task.ContinueWith(answered => PlayerLoopRunner.Context.Post(
                    first => PlayerLoopRunner.Context.Post(second => PlayerLoopRunner.Context.OperationCompleted(), null), null));
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>
        /// Does nothing in this stub; Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>Takes the finished response on the calling (main) thread.</summary>
        internal void Poll()
        {
            // Unity fills result, responseCode, error and the download handler as the engine runs;
            // here they stay unset until isDone is read after the task has ended.
            if (_finished || _task == null || !_task.IsCompleted)
            {
                return;
            }

            Response response = _task.Result;
            responseCode = response.Code;
            error = response.Error;
            result = response.Result;
            downloadHandler?.Receive(response.Body ?? Array.Empty<byte>());
            _finished = true;
        }

        private async Task<Response> Send()
        {
            try
            {
                if (IsLocalFile(out string path))
                {
                    return File.Exists(path)
                        ? new Response { Code = 200, Result = Result.Success, Body = await File.ReadAllBytesAsync(path) }
                        : new Response { Code = 404, Result = Result.ConnectionError, Error = "Cannot find file " + path };
                }

                using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data);
                }

                foreach (KeyValuePair<string, string> header in _headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                using System.Threading.CancellationTokenSource cancel = timeout > 0
                    ? new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout))
                    : new System.Threading.CancellationTokenSource();
                using HttpResponseMessage response = await Client.SendAsync(request, cancel.Token);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                int code = (int)response.StatusCode;
                return code >= 400
                    ? new Response { Code = code, Result = Result.ProtocolError, Error = "HTTP/1.1 " + code + " " + response.ReasonPhrase, Body = body }
                    : new Response { Code = code, Result = Result.Success, Body = body };
            }
            catch (Exception e)
            {
                return new Response { Result = Result.ConnectionError, Error = e is TaskCanceledException ? "Request timeout" : e.Message };
            }
        }

        private bool IsLocalFile(out string path)
        {
            path = url;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsFile)
            {
                path = uri.LocalPath;
                return true;
            }

            return !url.Contains("://");
        }

        private sealed class Response
        {
            public long Code;
            public Result Result;
            public string Error;
            public byte[] Body;
        }
    }
}
