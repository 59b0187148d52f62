using System;

namespace MapOperator.Runtime.Providers.Settings
{
    /// <summary>
    /// How a batch of requests went: the time it took, how many results there were and how many
    /// came from the cache.
    /// </summary>
    public class ServerUserData
    {
        public TimeSpan Elapsed { get; }
        public int RequestsCount { get; }
        public int FromCacheCount { get; }

        public ServerUserData(TimeSpan elapsed, int requestsCount, int fromCacheCount)
        {
            Elapsed = elapsed;
            RequestsCount = requestsCount;
            FromCacheCount = fromCacheCount;
        }
    }
}
