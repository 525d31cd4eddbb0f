// Stand-in for Unity Analytics (UnityEngine.Analytics), written for this project's callers
// (Statistics2_UnityAnalytics.cs): the calls are accepted and the events kept in memory.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Every custom event in order with its data; tests may read it.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Events = new List<KeyValuePair<string, Dictionary<string, object>>>();
        public static string UserId { get; private set; }

        public static void CustomEvent(string customEventName)
        {
            CustomEvent(customEventName, null);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            Events.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }
    }
}
