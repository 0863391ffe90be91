/*
 * Holds a latitude and longitude pair that is fixed once constructed.
 */
namespace WelriVio.AppData.Location
{
    public sealed class GpsLocation
    {
        public double Latitude { get; }
        public double Longitude { get; }

        public GpsLocation(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
