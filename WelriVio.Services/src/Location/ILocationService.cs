/*
 * Declares asynchronous retrieval of one GPS location reading.
 */
using WelriVio.AppData.Location;
using System.Threading.Tasks;

namespace WelriVio.Services.Location
{
    public interface ILocationService
    {
        Task<GpsLocation> GetGpsLocationAsync();
    }
}
