using System;

namespace WelriVio.BackgroundTasks {
    /// <summary>
    /// The public position class that GpsTrackingBackgroundTask.WinMD.cs (metadata view with extern members, left out of
    /// the build) declares; GpsPositionSnapshot is the position read back from the tracking file.
    /// </summary>
    public class GpsTrackingPosition {
        public DateTimeOffset DateTime { get; protected set; }
        public double Latitude { get; protected set; }
        public double Longitude { get; protected set; }

        protected GpsTrackingPosition() {
        }

        public GpsTrackingPosition(DateTimeOffset dateTime, double latitude, double longitude) {
            DateTime = dateTime;
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    internal sealed partial class GpsPositionSnapshot : GpsTrackingPosition {
    }

    internal interface IGpsTrackingPositionClass {
        string ToString();
    }

    internal interface IGpsTrackingPositionFactory {
    }
}
