using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using MapOperator.Runtime.Providers.Downloaders;

namespace Analytics
{
    /// <summary>
    /// Counts the requests sent and failed by every map-server user of the game, and reports the
    /// totals once when the game scene ends.
    /// </summary>
    [UsedImplicitly]
    public class DownloadAnalyticsSender : IDisposable
    {
        private readonly List<RequestsDispatcher> _dispatchers = new List<RequestsDispatcher>();

        public void RegisterServerUser(IServerUser user)
        {
            if (user == null)
            {
                return;
            }

            foreach (IRequestsDispatcher dispatcher in user.GetDispatchers())
            {
                if (dispatcher is RequestsDispatcher requestsDispatcher && !_dispatchers.Contains(requestsDispatcher))
                {
                    _dispatchers.Add(requestsDispatcher);
                }
            }
        }

        public void Dispose()
        {
            int sent = 0;
            int failed = 0;
            foreach (RequestsDispatcher dispatcher in _dispatchers)
            {
                sent += dispatcher.SentRequests;
                failed += dispatcher.FailedRequests;
            }

            _dispatchers.Clear();
            if (sent == 0 || AnalyticsHandler.Instance == null)
            {
                return;
            }

            AnalyticsHandler.Instance.Send("MAP_DOWNLOAD", new Dictionary<string, object>
            {
                { "sent", sent },
                { "failed", failed }
            });
        }
    }
}
