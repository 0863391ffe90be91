using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Services.Location;
using WelriVio.Utility;
using OperatingSystem = WelriVio.Utility.OperatingSystem;

namespace WelriVio.Services.Parameters
{
    /// <summary>
    /// Provides extension methods for accessing <see cref="IAppParameters"/> values.
    /// </summary>
    public static class AppParametersExtensions
    {
        /// <summary>
        /// Returns required log levels.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Information about application log levels.</returns>
        public static MessageType GetLoggingLevel(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            // Any value other than TRACE (case-insensitive), including a missing one, gives Info.
            return appParams.Parameters.Get("CLIENT_LOG_LEVEL")?.ToUpperInvariant() == "TRACE"
                ? MessageType.Trace
                : MessageType.Info;
        }

        /// <summary>
        /// Returns possibility to send local logs with data to the cloud.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Indication of being able to send local logs with data to the cloud.</returns>
        public static bool IsSendLogsWithDataAllowed(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("ALLOW_SEND_LOGS_WITH_DATA"));
        }

        /// <summary>
        /// Returns database viewer usage.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Indication of database viewer usage.</returns>
        public static bool IsDatabaseViewerEnabled(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("DB_VIEWER_ENABLED"));
        }
        
        /// <summary>
        /// Returns multi user usage.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Indication of multi user usage.</returns>
        public static bool IsMultiUserEnabled(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("MULTI_USER"));
        }

        /// <summary>
        /// Returns the maximum picture dimension.
        /// </summary>
        /// <param name="sysParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Long picture max dimension.</returns>
        public static int GetPictureMaxDimension(this IAppParameters sysParams)
        {
            if (sysParams == null) throw new ArgumentNullException(nameof(sysParams));

            var pictureMaxDimension = sysParams.Parameters.Get("PICTURE_MAX_DIMENSION");

            // Falls back to 2000 when missing or not an integer; a zero or negative value is
            // passed through unchanged.
            return pictureMaxDimension != null && int.TryParse(pictureMaxDimension, out int result) ? result : 2000;
        }

        /// <summary>
        /// Returns the maximum picture size in bytes.
        /// </summary>
        /// <param name="sysParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Picture max bytes.</returns>
        public static int GetPictureMaxBytes(this IAppParameters sysParams)
        {
            if (sysParams == null) throw new ArgumentNullException(nameof(sysParams));

            var pictureMaxBytes = sysParams.Parameters.Get("PICTURE_MAX_BYTES");

            // Defaults to 1048576 bytes (1024 × 1024) when missing or not an integer.
            return pictureMaxBytes != null && int.TryParse(pictureMaxBytes, out int result) ? result : 1048576;
        }

        /// <summary>
        /// Returns indication of allowing use existing device picture for media attachment.
        /// </summary>
        /// <param name="sysParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Indication of allowing use existing device picture for media attachment</returns>
        public static bool IsExistingDeviceMediaAllowed(this IAppParameters sysParams)
        {
            if (sysParams == null) throw new ArgumentNullException(nameof(sysParams));

            return ParseBoolParam(sysParams.Parameters.Get("EXISTING_DEVICE_MEDIA_ALLOWED"));
        }

        /// <summary>
        /// Gets the barcode scanning enabled from configuration.
        /// </summary>
        /// <param name="appParams">The application parameters.</param>
        /// <returns>Returns if the barcode scanning is enabled or not</returns>
        public static bool IsBarcodeScanningEnabled(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("BARCODE_SCANNING_ENABLED"));
        }

        /// <summary>
        /// Returns evsanix app key for the current os.
        /// </summary>
        /// <param name="sysParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Evsanix App Key for the current os.</returns>
        public static string GetEvsanixAppKey(this IAppParameters sysParams)
        {
            if (sysParams == null) throw new ArgumentNullException(nameof(sysParams));

            string evsanixAppKey = null;
            // Any other operating system gets null, the same as an unset key.
            switch (DeviceInfo.OperatingSystem)
            {
                case OperatingSystem.iOS:
                    evsanixAppKey = sysParams.Parameters.Get("EVSANIX_APP_KEY_IOS");
                    break;
                case OperatingSystem.Android:
                    evsanixAppKey = sysParams.Parameters.Get("EVSANIX_APP_KEY_ANDROID");
                    break;
                case OperatingSystem.Windows:
                    evsanixAppKey = sysParams.Parameters.Get("EVSANIX_APP_KEY_WINDOWS");
                    break;
            }
            return evsanixAppKey;
        }

        /// <summary>
        /// Gets the proceedOnCarriageReturn from configuration.
        /// </summary>
        /// <param name="appParams">The application parameters.</param>
        /// <returns>Returns true if on "Go" search button will be triggered on scanning action</returns>
        public static bool ShouldProceedOnCarriageReturn(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("PROCEED_ON_CARRIAGE_RETURN"));
        }

        /// <summary>
        /// Returns indication of allowing to check if location is on.
        /// </summary>
        /// <param name="appParams">The application parameters.</param>
        /// <returns>Returns if location is enabled or not</returns>
        public static bool GetLocationEnabled(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("LOCATION_ENABLED"));
        }

        /// <summary>
        /// Gets the location tracking interval.
        /// </summary>
        /// <param name="appParams">The application parameters.</param>
        /// <returns>Returns the interval in which the location will be checked.</returns>
        public static TimeSpan? GetLocationTrackingInterval(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            // TryParse also fails on null, so a missing, non-numeric, zero or negative value
            // yields null, meaning no interval. A value of 15 gives a 15-minute TimeSpan.
            if (Int32.TryParse(appParams.Parameters.Get("LOCATION_TRACKING_INTERVAL_MIN"), out var interval) && interval > 0)
                return TimeSpan.FromMinutes(interval);
            return null;
        }

        /// <summary>
        /// Gets the location tracking mode from application parameters.
        /// </summary>
        /// <param name="appParams">The application parameters.</param>
        /// <returns>Returns the configured location tracking mode.</returns>
        public static LocationServiceBase.LocationMode GetLocationTrackingMode(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));
            return appParams.Parameters.GetEnum("LOCATION_TRACKING_MODE", LocationServiceBase.LocationMode.Off);
        }

        /// <summary>
        /// Gets the location on demand mode from application parameters.
        /// </summary>
        /// <param name="appParams">The application parameters.</param>
        /// <returns>Returns the configured location on demand mode.</returns>
        public static LocationServiceBase.LocationMode GetLocationOnDemandMode(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));
            return appParams.Parameters.GetEnum("LOCATION_ON_DEMAND_MODE", LocationServiceBase.LocationMode.Off);
        }

        /// <summary>
        /// Selects if the videos will be recorded or uploaded and with what maximum size
        /// </summary>
        /// <param name="appParams">The application parameters.</param>
        /// <returns>Max mb for a video</returns>
        public static int GetVideoMaxMb(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            var videoMaxMb = appParams.Parameters.Get("VIDEO_MAX_MB");

            // Returns 0 when missing or not an integer.
            return videoMaxMb != null && int.TryParse(videoMaxMb, out int result) ? result : 0;
        }

        /// <summary>
        /// Returns what action will be done when tapping structure node.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns><see cref="TreeStructureMainAction"/> instance.</returns>
        public static TreeStructureMainAction GetTreeStructureMainAction(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return appParams.Parameters.GetEnum("TREE_STRUCTURE_MAIN_ACTION", TreeStructureMainAction.OpenNode);
        }

        /// <summary>
        /// Gets the map element provider.
        /// </summary>
        /// <param name="appParams">The application parameters.</param>
        /// <returns>
        /// The map element provider configured for the current operating system.
        /// </returns>
        public static MapElementProvider GetMapElementProvider(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            var provider = MapElementProvider.Disabled;
            // Unlisted operating systems stay Disabled.
            switch (DeviceInfo.OperatingSystem)
            {
                case OperatingSystem.Android:
                    provider = appParams.Parameters.GetEnum("EMBEDDED_MAPS_ANDROID", MapElementProvider.Disabled);
                    break;
                case OperatingSystem.iOS:
                    provider = appParams.Parameters.GetEnum("EMBEDDED_MAPS_IOS", MapElementProvider.Disabled);
                    break;
                case OperatingSystem.Windows:
                    provider = appParams.Parameters.GetEnum("EMBEDDED_MAPS_WINDOWS", MapElementProvider.Disabled);
                    break;
                default:
                    break;
            }

            return provider;
        }

        /// <summary>
        /// Returns possible units for embedded map.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Embedded map distance unit.</returns>
        public static MapUnits GetEmbeddedMapUnits(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return appParams.Parameters.GetEnum("EMBEDDED_MAP_UNIT", MapUnits.Kilometres);
        }

        /// <summary>
        /// Returns possibility to update release made.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Indication of being able to update release made.</returns>
        public static bool CanUpdateApprovedOrReleasedDocTitle(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("UPD_APPR_OR_REL_ALLOWED"));
        }

        /// <summary>
        /// Returns possibility to have accents in data.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>Indication of the possibility of having accents in data.</returns>
        public static bool IsAccentedCharsAllowed(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("ALLOW_ACCENTED_CHARS"));
        }

        /// <summary>
        /// True only for Y or TRUE in any case; null, empty and every other text give false.
        /// </summary>
        private static bool ParseBoolParam(string param)
        {
            var val = param?.ToUpperInvariant();
            return val == "Y" || val == "TRUE";
        }


        /// <summary>
        /// Returns if a server capability is present.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        public static bool IsServerCapabilityPresent(this IAppParameters appParams, string capability)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            var capabilities = appParams.Parameters.Get("SERVER_CAPABILITIES");
            // Capabilities are a caret-separated list, such as "Syncfusion^EnhancedMedia";
            // matching is exact and case-sensitive, and empty entries are dropped.
            return !string.IsNullOrEmpty(capabilities) &&
                capabilities.Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries).Contains(capability);
        }

        /// <summary>
        /// Returns if Syncfusion is enabled.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        public static bool IsSyncfusionEnabled(this IAppParameters appParams)
        {
            // No null check here; a null appParams reaches the check inside
            // IsServerCapabilityPresent.
            return appParams.IsServerCapabilityPresent("Syncfusion");
        }

        public static bool IsEnhancedMediaEnabled(this IAppParameters appParams)
        {
            return appParams.IsServerCapabilityPresent("EnhancedMedia");
        }

        /// <summary>
        /// Returns if the failed tries has limit.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        public static bool GetPinCodeTriesHasLimit(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            // Only the exact value "*" means unlimited; a missing value counts as limited.
            return appParams.Parameters.Get("PIN_CODE_NO_OF_TRIES") != "*";
        }

        /// <summary>
        /// Returns pin code number of tries
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>The nummber of fails allowed.</returns>
        public static string GetPinCodeNoOfTries(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return appParams.Parameters.Get("PIN_CODE_NO_OF_TRIES");
        }

        /// <summary>
        /// Returns pin code fail behaviour
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        public static string GetPinCodeFailBehavior(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return appParams.Parameters.Get("PIN_CODE_FAIL_BEHAVIOR");
        }

        /// <summary>
        /// Returns pin code lock app time
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        public static string GetPinCodeLockAppTime(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return appParams.Parameters.Get("PIN_CODE_LOCK_APP_TIME");
        }

        /// <summary>
        /// Gets server certificate common name and digest.
        /// </summary>
        /// <param name="appParams"><see cref="IAppParameters"/> instance.</param>
        /// <returns>common name and digest</returns>
        public static Dictionary<string, string> GetCertificateInfo(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            var commonName = appParams.Parameters.Get("COMMON_NAME");
            var digest = appParams.Parameters.Get("CERT_DIGEST");
            // Both entries are always present, and either value may be null when its parameter is
            // unset.
            var result = new Dictionary<string, string>
            {
                { "COMMON_NAME", commonName },
                { "CERT_DIGEST", digest }
            };

            return result;
        }

        /// <summary>
        /// Returns lists of files extensions allowed for media
        /// </summary>
        public static string GetMediaFileExtensions(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return appParams.Parameters.Get("MEDIA_FILE_EXT_LIST");
        }

        /// <summary>
        /// Returns indication if for an application, device screenshots are allowed to be taken or not.
        /// </summary>
        public static bool IsScreenshotsAllowed(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            var screenshotsSetting = appParams.Parameters.Get("ENABLE_SCREENSHOTS");
            // Unlike the other flags, a missing setting allows screenshots; only an explicit value
            // other than Y or TRUE blocks them.
            return screenshotsSetting == null || ParseBoolParam(screenshotsSetting);
        }
        /// <summary>
        ///Indicates if MS Teams is enabled or not. 
        /// </summary>
        public static bool IsMsTeamsEnabled(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("MS_TEAMS_ENABLED"));
        }
        /// <summary>
        /// Returns MS teams ad client id
        /// </summary>
        public static string GetMsTeamsClientId(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));
            return appParams.Parameters.Get("MS_TEAMS_CLIENT_ID");
        }

        /// <summary>
        /// Determines whether attachments should be automatically picked
        /// from LiDAR service.
        /// </summary>
        /// <param name="appParams"> <see cref="IAppParameters"/> instance.</param>
        /// <returns>Is automatic attachment attachment of LiDAR files allowed.</returns>
        public static bool IsLidarAutomaticAttachmentEnabled(this IAppParameters appParams)
        {
            if (appParams == null) throw new ArgumentNullException(nameof(appParams));

            return ParseBoolParam(appParams.Parameters.Get("ALLOW_LIDAR_MEDIA_ATTACHMENTS"));
        }
    }
}
