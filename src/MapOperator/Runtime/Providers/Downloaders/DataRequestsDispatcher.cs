/*
 * Wraps a RequestsDispatcher so that callers asking for the same relative URL on the same server
 * group share one running task. The key is prefixed with "s:" or "g:", so storage and generate
 * requests are never shared with each other. The entry is removed once an awaiting caller
 * finishes, so later requests are sent again.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace MapOperator.Runtime.Providers.Downloaders
{
    /// <summary>
    /// A dispatcher for data requests that sends identical requests running at the same time only
    /// once.
    /// </summary>
    public class DataRequestsDispatcher : IRequestsDispatcher
    {
        private readonly ConcurrentDictionary<string, Task<URLResponse>> _running = new ConcurrentDictionary<string, Task<URLResponse>>();

        public RequestsDispatcher RequestsDispatcher { get; }

        public DataRequestsDispatcher(RequestsDispatcher requestsDispatcher)
        {
            RequestsDispatcher = requestsDispatcher;
        }

        public async Task<URLResponse> SendAsync(URLRequest request, CancellationToken token)
        {
            string key = (request.UsesStorageServers ? "s:" : "g:") + request.RelativeUrl;
            // A joining caller awaits a task started with the first caller's token, so cancelling
            // the first caller also affects the joiners.
            var task = _running.GetOrAdd(key, _ => RequestsDispatcher.SendAsync(request, token));
            try
            {
                return await task;
            }
            finally
            {
                _running.TryRemove(key, out _);
            }
        }
    }
}
