using WelriVio.AppData.Location;
using System.Threading.Tasks;

namespace WelriVio.Services.Location
{
    /// <summary>
    /// Base of the platform location services.
    /// </summary>
    public abstract class LocationServiceBase : ILocationService
    {
        /// <summary>
        /// How a location feature is set up by the server parameters.
        /// </summary>
        public enum LocationMode
        {
            Off
        }

        public abstract Task<GpsLocation> GetGpsLocationAsync();
    }
}
