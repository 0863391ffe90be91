/*
 * Holds one timestamped latitude and longitude reading and renders it as text: the constructor
 * copies its three arguments into the DateTime, Latitude and Longitude properties, which ToString
 * then reads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Foundation.Metadata;

namespace WelriVio.BackgroundTasks {
    [SpecialName, MarshalingBehaviorAttribute(Windows.Foundation.Metadata.MarshalingType.Agile), ThreadingAttribute(Windows.Foundation.Metadata.ThreadingModel.Both), VersionAttribute(43712512u), ActivatableAttribute(typeof(IGpsTrackingPositionFactory), 43712512u)]
    internal sealed partial class GpsPositionSnapshot : IGpsTrackingPositionClass {
        public GpsPositionSnapshot([In] System.DateTimeOffset dateTime, [In] double latitude, [In] double longitude) {
            DateTime = dateTime;
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Uses the current culture's formatting, so a date with latitude 47.6 and longitude -122.3
        /// prints as the date, a colon, then "47.6, -122.3".
        /// </summary>
        public override string ToString() {
            return String.Format("{0}: {1}, {2}", DateTime, Latitude, Longitude);
        }
    }
}
