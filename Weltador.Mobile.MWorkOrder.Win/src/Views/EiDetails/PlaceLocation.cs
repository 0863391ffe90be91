using System;
using Windows.Devices.Geolocation;
using Windows.Foundation;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    /// <summary>
    /// A map position, as a geographic position and as Web Mercator coordinates where the whole
    /// world spans 0 to 1 on both axes.
    /// </summary>
    public class PlaceLocation
    {
        public PlaceLocation(double latitude, double longitude)
        {
            Geoposition = new BasicGeoposition { Latitude = latitude, Longitude = longitude };
            var sinLatitude = Math.Sin(latitude * Math.PI / 180);
            MapCoordinates = new Point(
                (longitude + 180) / 360,
                0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI));
        }

        public BasicGeoposition Geoposition { get; }

        public Point MapCoordinates { get; }
    }
}
