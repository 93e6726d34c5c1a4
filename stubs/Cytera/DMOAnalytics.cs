// Stand-in for the Cytera DMO analytics SDK (Cytera.DMOAnalytics.DMOAnalytics). Nothing reaches any server:
// the app lifecycle calls and the events the game logs are recorded in Sent for a test to read.
using System.Collections.Generic;
using UnityEngine;

namespace Cytera.DMOAnalytics
{
    public class DMOAnalytics
    {
        static DMOAnalytics s_Shared;

        /// <summary>One call the game made: an event name (or the lifecycle call's name, e.g. "LogAppStart")
        /// and the context sent with it.</summary>
        public class SentCall
        {
            public string Name;
            public Dictionary<string, object> Context;
        }

        /// <summary>What the game sent, in order.</summary>
        public readonly List<SentCall> Sent = new List<SentCall>();

        public static DMOAnalytics SharedAnalytics
        {
            get
            {
                if (s_Shared == null) s_Shared = new DMOAnalytics();
                return s_Shared;
            }
        }

        public bool DebugLogging { get; set; }

        /// <summary>The app key the SDK was initialised with (null until then).</summary>
        public string AnalyticsKey { get; private set; }

        public void initWithAnalyticsKeySecretAppInfo(MonoBehaviour gameObject, string key, string secret, string bundleId, string appVersion)
        {
            AnalyticsKey = key;
        }

        public void LogAppStart() { Record("LogAppStart", null); }

        public void LogAppBackground() { Record("LogAppBackground", null); }

        public void LogAppForeground() { Record("LogAppForeground", null); }

        public void LogAppEnd() { Record("LogAppEnd", null); }

        public void LogAnalyticsEventWithContext(string eventName, Dictionary<string, object> context)
        {
            Record(eventName, context);
        }

        void Record(string name, Dictionary<string, object> context)
        {
            Sent.Add(new SentCall { Name = name, Context = context == null ? null : new Dictionary<string, object>(context) });
            if (DebugLogging) Debug.Log("[DMO] " + name);
        }
    }
}
