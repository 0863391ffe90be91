/*
 * Generic async lookup contract that maps a typed request to a typed result, plus the kinds a
 * lookup item can be.
 */
using WelriVio.AppData.Execution;
using WelriVio.Metadata;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Lookups
{
    public interface ILookupService
    {
        Task<LookupResult<T>> OpenLookup<T>(LookupRequest<T> request);
    }

    public enum LookupItemType
    {
        None,
        Unknown,
        Search,
        Item,
        RecentlyUsed,
        Favorite
    }
}
