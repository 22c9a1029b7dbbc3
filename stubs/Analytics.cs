// Stand-in for Unity Analytics (UnityEngine.Analytics): sends nothing; it keeps each custom event
// it was given, with a copy of its parameters.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized
    }

    public static class Analytics
    {
        public static List<(string name, Dictionary<string, object> data)> events = new List<(string name, Dictionary<string, object> data)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add((customEventName, new Dictionary<string, object>(eventData)));
            return AnalyticsResult.Ok;
        }
    }
}
