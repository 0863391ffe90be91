using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.AppData.Cache
{
    /// <summary>
    /// Fills the local tables of cached entities from the server before they are read.
    /// </summary>
    public interface ICachePreparer
    {
        Task<PrepareCacheResult> PrepareCacheAsync(string projectionName, string entityName, CancellationToken cancelToken);
        Task<bool> IsCacheReadyAsync(string projectionName, string entityName);
    }
}
