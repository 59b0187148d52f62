// Stand-in for Unity Analytics' AnalyticsService: records nothing and sends nothing.
using System.Collections.Generic;

namespace Unity.Services.Analytics
{
    public static class AnalyticsService
    {
        public static IAnalyticsService Instance { get; } = new Silent();

        private sealed class Silent : IAnalyticsService
        {
            /// <summary>
            /// Unity's service returns a privacy policy link here; this stub gives none.
            /// </summary>
            public string PrivacyUrl => string.Empty;

            public void StartDataCollection()
            {
            }

            public void StopDataCollection()
            {
            }

            public void CustomData(string eventName, IDictionary<string, object> eventParams)
            {
            }
        }
    }
}
