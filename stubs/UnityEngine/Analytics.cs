// Stand-in for UnityEngine's analytics: events are not sent (Unity is not available here).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            return AnalyticsResult.Ok;
        }
    }

    public enum AnalyticsResult
    {
        Ok,
    }
}
