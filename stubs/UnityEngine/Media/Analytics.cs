// Stand-in for the Unity engine (UnityEngine.Analytics): AnalyticsEvent. There is no analytics
// service in this build, so an event is not sent and the result says that analytics is disabled.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            return AnalyticsResult.AnalyticsDisabled;
        }
    }
}
