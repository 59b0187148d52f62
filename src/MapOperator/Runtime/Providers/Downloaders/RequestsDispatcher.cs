/*
 * Sends GET requests through one shared HttpClient to the storage or generate server list that the
 * request selects. Each call starts at a rotating index and tries every server of the list at most
 * once, stopping at the first 2xx answer. Each Server limits its own concurrent requests with a
 * semaphore and applies its own timeout. Without config or generate servers, one server with
 * default settings is used. Without storage servers, the generate servers handle both kinds of
 * request.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;

namespace MapOperator.Runtime.Providers.Downloaders
{
    /// <summary>
    /// Sends requests over HTTP to the servers of a ServersConfig, at most MaxRequests at a time
    /// per server, trying the next server of the list when one fails.
    /// </summary>
    public class RequestsDispatcher : IRequestsDispatcher
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly List<Server> _generateServers = new List<Server>();
        private readonly List<Server> _storageServers = new List<Server>();
        /// <summary>
        /// Rotation counter shared by all calls; it is advanced atomically so that concurrent calls
        /// start at different servers.
        /// </summary>
        private int _next;

        /// <summary>
        /// Raised for every answer received, before its status is checked, so non-2xx answers are
        /// reported too.
        /// </summary>
        public event Action<URLResponse> OnResponse;

        /// <summary>
        /// SentRequests counts each answer received. FailedRequests counts each attempt that threw
        /// or answered with a non-2xx status.
        /// </summary>
        public int SentRequests { get; private set; }
        public int FailedRequests { get; private set; }

        public RequestsDispatcher(ServersConfig config)
        {
            if (config != null)
            {
                foreach (var settings in config.GenerateServers)
                {
                    _generateServers.Add(new Server(settings));
                }

                foreach (var settings in config.StorageServers)
                {
                    _storageServers.Add(new Server(settings));
                }
            }

            if (_generateServers.Count == 0)
            {
                _generateServers.Add(new Server(new ServerSettings()));
            }

            if (_storageServers.Count == 0)
            {
                // The storage list then holds the same Server objects, so both kinds of request
                // share each server's slots.
                _storageServers.AddRange(_generateServers);
            }
        }

        public async Task<URLResponse> SendAsync(URLRequest request, CancellationToken token)
        {
            var servers = request.UsesStorageServers ? _storageServers : _generateServers;
            // Example with 3 servers: the call that raises _next to 5 tries server 2, then 0, then
            // 1.
            int start = Interlocked.Increment(ref _next);
            Exception lastError = null;
            for (int i = 0; i < servers.Count; i++)
            {
                var server = servers[(start + i) % servers.Count];
                try
                {
                    var response = await server.SendAsync(request, token);
                    SentRequests++;
                    OnResponse?.Invoke(response);
                    if (response.IsSuccess)
                    {
                        return response;
                    }

                    // A non-2xx answer is stored as a ServerResponseException carrying its status,
                    // which Provider reads, and the next server is tried.
                    lastError = new ServerResponseException($"{response.Url} answered {response.StatusCode}", response.StatusCode);
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    // Only the caller's own cancellation is rethrown. A Server timeout also throws
                    // OperationCanceledException, but with this token not cancelled, so it counts
                    // as a failure and the loop moves on.
                    throw;
                }
                catch (Exception e)
                {
                    lastError = e;
                }

                FailedRequests++;
            }

            // Reached only after every server failed; lastError is null only when the list is
            // empty.
            throw lastError ?? new HttpRequestException("No server");
        }

        private class Server
        {
            private readonly ServerSettings _settings;
            private readonly SemaphoreSlim _slots;

            public Server(ServerSettings settings)
            {
                _settings = settings;
                // Gives at least one slot even when MaxRequests is zero or negative.
                _slots = new SemaphoreSlim(Math.Max(1, settings.MaxRequests));
            }

            public async Task<URLResponse> SendAsync(URLRequest request, CancellationToken token)
            {
                // Trims the slashes on both sides so exactly one joins the two parts: "base/" and
                // "/t/1" give "base/t/1".
                string url = _settings.Url.TrimEnd('/') + "/" + request.RelativeUrl.TrimStart('/');
                // Waiting for a slot uses the caller's token, not the timeout, so time spent
                // queued doesn't count toward the timeout.
                await _slots.WaitAsync(token);
                try
                {
                    using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
                    // The timeout is at least one second and covers both the GET and the body
                    // read.
                    timeout.CancelAfter(TimeSpan.FromSeconds(Math.Max(1f, _settings.TimeoutSeconds)));
                    using var message = await Client.GetAsync(url, timeout.Token);
                    var data = await message.Content.ReadAsByteArrayAsync(timeout.Token);
                    // Any status is returned rather than thrown; the dispatcher decides whether it
                    // counts as success.
                    return new URLResponse(request, url, (long)message.StatusCode, data);
                }
                finally
                {
                    // Released in finally, so a failed or timed-out request still frees its slot.
                    _slots.Release();
                }
            }
        }
    }
}
