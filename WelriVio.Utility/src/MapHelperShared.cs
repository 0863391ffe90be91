/*
 * Works with points on a sphere of fixed radius in metres: it checks that a latitude/longitude
 * pair is usable, measures the great-circle distance between two points, and turns a distance in
 * metres into degrees of latitude or longitude.
 */
using System;

namespace WelriVio.Utility
{
    public static class MapHelperShared
    {
        private const double g_EarthRadiusM = 6367449.58544314; // Metres
        private const double g_Convert2Rad = Math.PI / 180.0;
        private const double g_Convert2Deg = 180.0 / Math.PI;

        public static bool IsValidLatLng(double? lat, double? lng)
        {
            // Both values must be present and in range, and exactly (0, 0) counts as invalid.
            return lat != null && lng != null && lat <= 90 && lat >= -90 && lng <= 180 && lng >= -180 && !(lat == 0 && lng == 0);
        }

        /// <summary>
        /// Calculates the distance between 2 GPS points
        /// </summary>
        public static double DistanceBetweenPointsLatLong(double latitude1, double longitude1, double latitude2,
            double longitude2)
        {
            // see http://stackoverflow.com/questions/6366408/calculating-distance-between-two-latitude-and-longitude-geocoordinates
            double lat1 = latitude1 * g_Convert2Rad;
            double lon1 = longitude1 * g_Convert2Rad;
            double lat2 = latitude2 * g_Convert2Rad;
            double dLon = (longitude2 * g_Convert2Rad) - lon1;
            // a is the haversine of the central angle, and c turns it into the angle in radians;
            // for (0,0) to (0,1), c ≈ 0.017453, giving about 111,133 m.
            double a = Math.Pow(Math.Sin((lat2 - lat1) / 2.0), 2) + (Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2.0), 2));
            double c = Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)) * 2;
            return g_EarthRadiusM * c;
        }

        public static double LatitudeDistance(double metres)
        {
            // With this radius, 111,133 m gives about 1 degree.
            return (metres / g_EarthRadiusM) * g_Convert2Deg;
        }

        public static double LongitudeDistance(double metres, double latitude)
        {
            // Dividing by cos(latitude) widens the result away from the equator: at 60° the same
            // metres span twice as many degrees.
            return (metres / (g_EarthRadiusM * Math.Cos(latitude * g_Convert2Rad))) * g_Convert2Deg;
        }
    }
}
