/*
 * Subscribes once to each registered dispatcher's response event, ignoring null and repeated
 * registrations. For every unsuccessful response it sends a "SERVER_REQUEST_FAILED" event carrying
 * the URL and status code.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Providers.Downloaders;

namespace Analytics
{
    /// <summary>
    /// Reports map-server requests that failed, one analytics event per failed response.
    /// </summary>
    public class ServerRequestnAnalyticsSender
    {
        /// <summary>
        /// Guards against subscribing twice, which would report each failure twice.
        /// </summary>
        private readonly List<RequestsDispatcher> _dispatchers = new List<RequestsDispatcher>();

        public void RegisterDispatcher(RequestsDispatcher dispatcher)
        {
            if (dispatcher == null || _dispatchers.Contains(dispatcher))
            {
                return;
            }

            _dispatchers.Add(dispatcher);
            dispatcher.OnResponse += OnResponse;
        }

        private static void OnResponse(URLResponse response)
        {
            // Failures that arrive while no analytics handler exists are dropped, not queued.
            if (response.IsSuccess || AnalyticsHandler.Instance == null)
            {
                return;
            }

            AnalyticsHandler.Instance.Send("SERVER_REQUEST_FAILED", new Dictionary<string, object>
            {
                { "url", response.Url },
                { "status", response.StatusCode }
            });
        }
    }
}
