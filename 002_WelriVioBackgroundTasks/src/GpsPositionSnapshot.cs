using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Foundation.Metadata;

namespace WelriVio.BackgroundTasks {
    [SpecialName, MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile), ThreadingAttribute(Windows.Foundation.Metadata.ThreadingModel.Both), VersionAttribute(43712512u)]
    public sealed partial class GpsTrackingPosition {
        public DateTimeOffset DateTime { get; }
        public double Latitude { get; }
        public double Longitude { get; }

        /// <summary>
        /// DateTimeOffset is the .NET projection of Windows.Foundation.DateTime used in the public
        /// constructor.
        /// </summary>
        public GpsTrackingPosition([In] System.DateTimeOffset dateTime, [In] double latitude, [In] double longitude) {
            DateTime = dateTime;
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Output has the form "time: latitude, longitude", with time and numbers formatted by the
        /// current culture.
        /// </summary>
        public override string ToString() {
            return String.Format("{0}: {1}, {2}", DateTime, Latitude, Longitude);
        }
    }
}
