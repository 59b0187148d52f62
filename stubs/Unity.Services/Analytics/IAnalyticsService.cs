// Stand-in for Unity Analytics' IAnalyticsService: the analytics calls the code makes.
using System.Collections.Generic;

namespace Unity.Services.Analytics
{
    public interface IAnalyticsService
    {
        string PrivacyUrl { get; }

        void StartDataCollection();

        void StopDataCollection();

        void CustomData(string eventName, IDictionary<string, object> eventParams);
    }
}
