/*
 * Declares the Windows Runtime surface of a GPS tracking background task and of the position type
 * it reports. GpsTrackingBackgroundTask exposes its static members through
 * IGpsTrackingBackgroundTaskStatic. Through them, callers register the task with a period and an
 * optional accuracy, fetch or clear the recorded positions, and look up the current registration.
 * The system calls Run through IBackgroundTask when the task fires. GpsTrackingPosition instances
 * are created through IGpsTrackingPositionFactory and describe themselves through IStringable.
 */
using System;
using System.Runtime.InteropServices;
using Windows.ApplicationModel.Background;
using Windows.Foundation.Metadata;

namespace WelriVio.BackgroundTasks {
    /// <summary>
    /// The Guid identifies this interface to Windows Runtime. ExclusiveTo ties it to
    /// GpsTrackingBackgroundTask, whose StaticAttribute routes static calls through it.
    /// </summary>
    [Windows.Foundation.Metadata.Guid(1992560129u, 49624, 20791, 105, 164, 1, 25, 207, 206, 76, 143), VersionAttribute(43712512u), ExclusiveTo(typeof(GpsTrackingBackgroundTask))]
    internal interface IGpsTrackingBackgroundTaskStatic {
        /// <summary>
        /// OverloadAttribute gives the two RegisterAsync overloads distinct names at the binary
        /// level, because Windows Runtime methods cannot share one name there.
        /// </summary>
        [OverloadAttribute("RegisterAsync1")]
        Windows.Foundation.IAsyncOperation<Windows.ApplicationModel.Background.IBackgroundTaskRegistration> RegisterAsync([In] Windows.Foundation.TimeSpan period);
        [OverloadAttribute("RegisterAsync2")]
        Windows.Foundation.IAsyncOperation<Windows.ApplicationModel.Background.IBackgroundTaskRegistration> RegisterAsync([In] Windows.Foundation.TimeSpan period, [In] Windows.Devices.Geolocation.PositionAccuracy accuracy);
        Windows.Foundation.IAsyncAction ClearTrackingDataAsync();
        Windows.Foundation.IAsyncOperation<Windows.Foundation.Collections.IIterable<WelriVio.BackgroundTasks.GpsTrackingPosition>> GetTrackedPositionsAsync();
        Windows.ApplicationModel.Background.IBackgroundTaskRegistration GetRegisteredTask();
    }

    [Windows.Foundation.Metadata.Guid(1958044518u, 58286, 23044, 123, 74, 133, 242, 70, 11, 2, 177), VersionAttribute(43712512u), ExclusiveTo(typeof(GpsTrackingPosition))]
    internal interface IGpsTrackingPositionClass {
        string ToString();
    }

    [Windows.Foundation.Metadata.Guid(856586203u, 14770, 22398, 120, 73, 103, 161, 241, 212, 106, 236), VersionAttribute(43712512u), ExclusiveTo(typeof(GpsTrackingPosition))]
    internal interface IGpsTrackingPositionFactory
    {
        /// <summary>
        /// Windows.Foundation.DateTime surfaces in C# as DateTimeOffset, which matches the
        /// GpsPositionSnapshot constructor parameter.
        /// </summary>
        GpsTrackingPosition CreateGpsTrackingPosition([In] Windows.Foundation.DateTime dateTime, [In] double latitude, [In] double longitude);
    }

    [ActivatableAttribute(43712512u), StaticAttribute(typeof(IGpsTrackingBackgroundTaskStatic), 43712512u), MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile), ThreadingAttribute(Windows.Foundation.Metadata.ThreadingModel.Both), VersionAttribute(43712512u)]
    public sealed class GpsTrackingBackgroundTask : Windows.ApplicationModel.Background.IBackgroundTask, Windows.Foundation.IStringable {
        /// <summary>
        /// Every member is extern, so this class fixes only the signatures and attributes that
        /// callers see.
        /// </summary>
        public extern GpsTrackingBackgroundTask();
        public static extern Windows.Foundation.IAsyncAction ClearTrackingDataAsync();
        public static extern Windows.Foundation.IAsyncOperation<Windows.Foundation.Collections.IIterable<WelriVio.BackgroundTasks.GpsTrackingPosition>> GetTrackedPositionsAsync();
        public static extern Windows.ApplicationModel.Background.IBackgroundTaskRegistration GetRegisteredTask();
        [OverloadAttribute("RegisterAsync1")]
        public static extern Windows.Foundation.IAsyncOperation<Windows.ApplicationModel.Background.IBackgroundTaskRegistration> RegisterAsync([In] Windows.Foundation.TimeSpan period);
        [OverloadAttribute("RegisterAsync2")]
        public static extern Windows.Foundation.IAsyncOperation<Windows.ApplicationModel.Background.IBackgroundTaskRegistration> RegisterAsync([In] Windows.Foundation.TimeSpan period, [In] Windows.Devices.Geolocation.PositionAccuracy accuracy);
        /// <summary>
        /// Run is implemented explicitly, so it is reachable only through an IBackgroundTask
        /// reference, which is how the background infrastructure passes in taskInstance.
        /// </summary>
        extern void Windows.ApplicationModel.Background.IBackgroundTask.Run([In] Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance);
        extern string Windows.Foundation.IStringable.ToString();
    }

    [ActivatableAttribute(typeof(IGpsTrackingPositionFactory), 43712512u), MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile), ThreadingAttribute(Windows.Foundation.Metadata.ThreadingModel.Both), VersionAttribute(43712512u)]
    public sealed class GpsTrackingPosition : IGpsTrackingPositionClass, Windows.Foundation.IStringable {
        public extern GpsTrackingPosition([In] Windows.Foundation.DateTime dateTime, [In] Double latitude, [In] Double longitude);
        public sealed override extern string ToString();
        extern string Windows.Foundation.IStringable.ToString();
    }
}
