// Stand-in for UnityEngine's analytics: events are recorded, not sent (Unity is not available here).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Every event sent, oldest first: its name and a copy of its data.
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> sentEvents =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            IDictionary<string, object> copy = eventData != null ? new Dictionary<string, object>(eventData) : null;
            sentEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, copy));
            return AnalyticsResult.Ok;
        }
    }

    public enum AnalyticsResult
    {
        Ok,
    }
}
