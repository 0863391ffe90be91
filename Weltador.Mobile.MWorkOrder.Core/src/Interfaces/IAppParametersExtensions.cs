using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using System;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    /// <summary>
    /// Reads location-tracking settings from the application parameters, taking the device platform
    /// into account.
    /// </summary>
    public static class IAppParametersExtensions
    {
        private const string EnableBackgroundTrackingParamName = "ENABLE_BACKGROUND_TRACKING";
        private const string OnStateChangesLocationGranularityParamName = "ON_STATE_CHANGES";

        /// Note that enabling tracking in the backgound may have performance and battery power
        /// implications.  Android can run it's fine location setting at an acceptable performance
        /// and so therefore to acheive the recommended levels of battery usage, fine location
        /// tracking should be disabled.
        ///
        /// Google suggest that in general tracking on only state changes should minimise power consumption 
        /// but is not clear about how often updates are sent as there can be significant drift.
        ///
        /// Apple say that constantly tracking the device location's background should be avoided 
        /// and instead should be restricted to location changes (which we don't have right now).
        ///
        /// Be aware that if enabled in the background will still track in the foreground.  This 
        /// would be most significant on Android where tracing will direct the user to a location 
        /// tab, which would will then accumulate location data even if the user returns to the app 
        /// and carries on performing tasks.
        public static Boolean GetEnableBackgroundLocationTracking(this WelriVio.Framework.Parameters.IAppParameters sysParams)
        {
            if (sysParams == null)
                throw new ArgumentNullException("sysParams");

            // iOS does not behave in an equivivalent way to android where by default 
            // tracking data is uploaded after pausing, resuming and completing jobs. 
            // iOS only records the incremetal change of movement since tracking was
            // started.  We intend to implement the same behaviour on android one day
            // Until then background tracking on iOS is disabled
            if (WelriVio.Utility.DeviceInfo.OperatingSystem == WelriVio.Utility.OperatingSystem.iOS)
                return false;

            var enableBackgroundTrackingString = sysParams.Parameters.Get(EnableBackgroundTrackingParamName);

            // A missing parameter means background tracking is off.
            if (enableBackgroundTrackingString == null)
                return false;

            // The comparison ignores case, so "true" and "True" both enable tracking; any other
            // value disables it.
            return enableBackgroundTrackingString.ToUpperInvariant() == "TRUE";
        }

        /// <summary>
        /// The member names are used as they stand; callers compare against CORSE and FINE.
        /// </summary>
        public enum Granularity
        {
            CORSE,
            FINE
        }

        /// This parameter should only be applicable for Android devices within areas that have a high location
        /// complexity density (lots of navigation, strong GPS and wifi sources - i.e. city).  It should be NOT
        /// be specified for other devices or generally where the rest of the country is covered in underground 
        /// pipework, fiberglass (or similar) fences, lots of trees, lots of reinforced concreate and much more.
        /// i.e. that rest of the country.  When this parameter is appropriately specified performance can be 
        /// improved.
        ///
        /// Android defaults to a cross section of coarce and fine location providers, where generally the wifi
        /// source is coarse and the GPS/Android Fused locations are fine.  When Android is operating in fine
        /// mode, it prefers GPS over the Android Fused Locations (used resulting from accelerometers and fused
        /// wifi, GPS, last location etc...), so there can be a lot of idle time of the Android OS whereby it's
        /// waiting for stronger GPS sources to provider greater accuracy.  This means that for 99.9% of the country
        /// (rural) best performance and therefore battery life is best obtained using using corse.
        ///
        /// Fine first coarse second can introduce an idle wait for sometimes up to several minutes (i.e. 1.8 mins), 
        /// as I wait for a good GPS to start.  This exaggerates when using on device simulators due to the slower 
        /// processing (albeit set to 20 second intervals normally up to 3 minute if configured), but it's also 
        /// significant when using a physical device.
        ///
        /// Note that more frequent location incitents can be read from the Android OS that is asynchronous with the 
        /// style tracking.  Implementation patterns would be not to buffer any data and to implement a maintanence 
        /// algorithm that would low prioritise the data as secondary to primary process during a commit
        ///
        /// Apple is not keen for the phone to utilise GPS as it will drain the battery very quickly, unless otherwise 
        /// specified remains on a corse basis for tracking and is able to detect coarse and fine.  The current
        /// mechanism will maintain the default implementation for iOS.
        ///
        public static Granularity GetLocationGranularity(this WelriVio.Framework.Parameters.IAppParameters sysParams)
        {
            if (sysParams == null)
                throw new ArgumentNullException("sysParams");

            // Apple is not keen for the phone to utilise GPS as it will drain the battery very quickly, unless otherwise 
            // specified remains on a corse basis for tracking
            if (WelriVio.Utility.DeviceInfo.OperatingSystem != WelriVio.Utility.OperatingSystem.Android)
                return Granularity.CORSE;

            var granularity = sysParams.Parameters.Get(OnStateChangesLocationGranularityParamName);

            // Only the value FINE_FIRST_COARSE_SECOND, in any letter case, gives FINE; a missing,
            // empty or any other value gives CORSE.
            return string.IsNullOrEmpty(granularity)
                ? Granularity.CORSE
                : (granularity.ToUpperInvariant() == "FINE_FIRST_COARSE_SECOND")
                    ? Granularity.FINE
                    : Granularity.CORSE;
        }
    }
}
