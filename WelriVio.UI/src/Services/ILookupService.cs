/*
 * Opens a lookup for items of type T and returns its result asynchronously.
 */
using System.Threading.Tasks;
using WelriVio.UI.Lookups;

namespace WelriVio.UI.Services
{
    public interface ILookupService
    {
        Task<LookupResult<T>> OpenLookup<T>( LookupRequest<T> request );
    }
}
