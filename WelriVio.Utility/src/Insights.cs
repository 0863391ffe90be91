/*
 * Holds the event-type names for insights events, exposes the current insights logger held by
 * LoggerManager, and turns a service base URL into a dependency target name.
 */
using System;

namespace WelriVio.Utility
{
    public static class Insights
    {
        public static readonly string AppFeatureEventType = "AppFeature";
        public static readonly string PerformanceEventType = "Performance";
        public static readonly string SystemEventType = "System";

        public static IInsightsLogger Current { get { return LoggerManager.Instance.Insights; } }

        public static string BaseUrlToDependencyTarget(string baseUrl, string fallback)
        {
            if (string.IsNullOrEmpty(baseUrl))
            {
                return fallback;
            }

            // Only an absolute https URL yields its host; null, empty, relative or http input
            // returns the fallback.
            if (Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri uri) &&
                uri.IsAbsoluteUri &&
                string.Equals(uri.Scheme, "https"))
            {
                return uri.Host;
            }

            return fallback;
        }
    }
}
