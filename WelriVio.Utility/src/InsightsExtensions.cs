/*
 * Adds convenience calls on IInsightsLogger for app-feature and navigation events, and an Identify
 * call that builds a property dictionary for the system, user, app and device. When anonymize is
 * set, the system and user values are replaced by prefixed CRC32 hex strings. The identity key is
 * always a CRC32 of the application id.
 */
using System.Collections.Generic;

namespace WelriVio.Utility
{
    public static class InsightsExtensions
    {
        public static void TrackAppFeature(this IInsightsLogger insights, string location, IDictionary<string, object> properties = null)
        {
            if (insights != null)
            {
                insights.TrackEvent(location, Insights.AppFeatureEventType, properties);
            }
        }

        /// <summary>
        /// Reports the page navigated to as an app feature use.
        /// </summary>
        public static void TrackNavigate(this IInsightsLogger insights, string pageName)
        {
            // A null logger is tolerated here, because the extension TrackAppFeature does its own
            // null check.
            insights.TrackAppFeature(pageName);
        }

        public static void Identify(this IInsightsLogger insights, string serviceUrl, string systemId, string appName, string userName, string deviceId, bool anonymize)
        {
            var properties = new Dictionary<string, object>();

            var crc32 = new Crc32();
            if (serviceUrl != null && systemId != null)
            {
                // The URL and system id are trimmed, joined with '^' and lowercased, so case or
                // surrounding spaces do not change the value or its hash.
                var id = $"{serviceUrl.Trim()}^{systemId.Trim()}";
                id = id.ToLowerInvariant();
                if (anonymize)
                {
                    id = $"S-{crc32.HexString(id)}";
                }
                properties["System"] = id;
            }
            if (userName != null)
            {
                var name = userName.Trim();
                if (anonymize)
                {
                    // The trimmed name goes through PlatformServices.HashPassword first, and that
                    // result is CRC32-hexed with a "U-" prefix.
                    name = $"U-{crc32.HexString(PlatformServices.HashPassword(name))}";
                }
                properties["User"] = name;
            }

            if (appName != null)
            {
                properties["AppName"] = appName;
            }
            if(deviceId != null)
            {
                properties["DeviceId"] = deviceId;
            }

            // The identity id is "D-" plus a CRC32 hex of the application id, whatever anonymize
            // is set to.
            insights.Identify($"D-{crc32.HexString(ApplicationInfo.ApplicationId)}", properties);
        }
    }
}
