/*
 * Adds ICachePreparer helpers that prepare or check the cache for every entity a procedure, data
 * source or prepared query uses. Each helper walks the entity names in order and calls the
 * per-entity method. Preparation stops early only on an Offline result.
 */
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData.Database;
using WelriVio.Metadata;

namespace WelriVio.AppData.Cache
{
    public static class CachePreparerExtensions
    {
        /// <summary>
        /// Check if a procedure uses cached entities, and if so update the cache
        /// </summary>
        public static async Task<PrepareCacheResult> PrepareCacheAsync(this ICachePreparer cache,
            IMetadata metadata, string projectionName, string procName,
            CancellationToken cancelToken = default(CancellationToken))
        {
            // An unknown procedure needs no cache and counts as Ready.
            var proc = metadata.FindProcedure(projectionName, procName);
            if (proc != null)
            {
                var usedEntities = EntityFinder.FindInProcedure(metadata, projectionName, proc);

                foreach (var usedEntity in usedEntities)
                {
                    // Only Offline ends the loop. Any other result that is not Ready is passed
                    // over, the next entity is still prepared, and the method ends with Ready.
                    if (await cache.PrepareCacheAsync(projectionName, usedEntity, cancelToken) == PrepareCacheResult.Offline)
                    {
                        return PrepareCacheResult.Offline;
                    }
                }
            }

            return PrepareCacheResult.Ready;
        }

        public static async Task<PrepareCacheResult> PrepareCacheAsync(this ICachePreparer cache, EntityDataSource dataSource,
            CancellationToken cancelToken = default(CancellationToken))
        {
            return await cache.PrepareCacheAsync(dataSource.ProjectionName, dataSource.EntityName, cancelToken);
        }

        internal static async Task<PrepareCacheResult> PrepareCacheAsync(this ICachePreparer cache,
            PreparedEntityQuery preparedQuery, CancellationToken cancelToken = default)
        {
            // Applies the same early-exit rule as the procedure overload, over the entity names
            // the prepared query records.
            foreach (var queryName in preparedQuery.UsedEntities)
            {
                if (await cache.PrepareCacheAsync(preparedQuery.ProjectionName, queryName, cancelToken) == PrepareCacheResult.Offline)
                {
                    return PrepareCacheResult.Offline;
                }
            }

            return PrepareCacheResult.Ready;
        }

        internal static async Task<bool> IsCacheReadyAsync(this ICachePreparer cache, PreparedEntityQuery preparedQuery)
        {
            foreach (var queryName in preparedQuery.UsedEntities)
            {
                // The result is true only when every used entity is ready; an empty list counts as
                // ready.
                if (!await cache.IsCacheReadyAsync(preparedQuery.ProjectionName, queryName))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
