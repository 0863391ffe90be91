/*
 * Coordinates filling local cache tables for entities whose sync policy is UseCache. When a caller
 * asks for an entity, its cache dependencies are looked up, and each one not yet ready gets a
 * CachedEntity (one per entity name) and a queued update request. Queued updates run one at a time
 * under _updateLock, and callers waiting on the same entity share one completion source.
 * ClearCache takes the same lock, so wiping data never overlaps an update. Dispose drops all
 * CachedEntity objects.
 */
using WelriVio.AppData.Model;
using WelriVio.AppData.Online;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.AppData.Cache
{
    public sealed class CachePreparer : ICachePreparer, IDisposable
    {
        private readonly IMetadata _metadata;
        private readonly IOnlineDataHandler _onlineData;
        private readonly IDataContextProvider _db;
        private readonly ILogger _logger;
        private readonly IPerfLogger _perfLogger;

        /// <summary>
        /// Keyed by entity name alone; the projection name is only used when an entry is first
        /// created.
        /// </summary>
        private readonly ConcurrentDictionary<string, CachedEntity> _cachedEntities =
            new ConcurrentDictionary<string, CachedEntity>();

        /// <summary>
        /// Once set, GetCachedEntity refuses all new work.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// _updateTasksLock guards the _updateTasks list. _updateLock is a one-slot semaphore that
        /// serialises cache updates and clearing; it is awaited because await is not allowed inside
        /// a lock statement.
        /// </summary>
        private readonly object _updateTasksLock = new object();
        private readonly SemaphoreSlim _updateLock = new SemaphoreSlim(1);
        /// <summary>
        /// Pending requests in arrival order. An entry stays until its update finishes, so later
        /// requests for the same entity join it.
        /// </summary>
        private readonly List<CachedEntityUpdateTask> _updateTasks = new List<CachedEntityUpdateTask>();

        public CachePreparer(IMetadata metadata, IOnlineDataHandler onlineData, IDataContextProvider db, 
            ILogger logger, IPerfLogger perfLogger)
        {
            _onlineData = onlineData;
            _db = db;
            _logger = logger;
            _perfLogger = perfLogger;
            _metadata = metadata;
        }

        public async Task<PrepareCacheResult> PrepareCacheAsync(string projectionName, string entityName,
            CancellationToken cancelToken)
        {
            EntityInfo entityInfo = EntityInfo.Get(_metadata, projectionName, entityName);
            if (entityInfo != null)
            {
                // An entity may depend on several queries. Each is checked separately, and only
                // UseCache ones are prepared.
                var cacheDeps = entityInfo.GetCacheDependencies();

                foreach (var queryName in cacheDeps)
                {
                    var syncPolicy = _metadata.GetEntitySyncPolicy(queryName);
                    if (syncPolicy == EntitySyncPolicy.UseCache)
                    {
                        var cachedEntity = GetCachedEntity(projectionName, queryName);
                        if (!await cachedEntity.IsReady())
                        {
                            var prepareResult = await PrepareCacheAsync(cachedEntity, cancelToken);
                            // Stops at the first dependency that is not Ready and returns that
                            // result, leaving later dependencies unprepared.
                            if (prepareResult != PrepareCacheResult.Ready)
                            {
                                return prepareResult;
                            }
                        }
                    }
                }
            }

            return PrepareCacheResult.Ready;
        }

        private async Task<PrepareCacheResult> PrepareCacheAsync(CachedEntity cachedEntity, CancellationToken cancelToken)
        {
            var updateTask = UpdateEntityCache(cachedEntity);
            var cancelTask = new TaskCompletionSource<bool>();
            // If the token is already cancelled, Register runs the callback at once, so WhenAny
            // returns immediately.
            cancelToken.Register(s => ((TaskCompletionSource<bool>)s).SetResult(true), cancelTask);

            await Task.WhenAny(updateTask, cancelTask.Task);

            // On cancellation the caller gets OperationCanceledException, but the queued update
            // keeps running and still completes for other waiters.
            cancelToken.ThrowIfCancellationRequested();
            // Awaiting the finished update task rethrows its exception or cancellation to this
            // caller.
            return await updateTask;
        }

        public async Task<PrepareCacheResult> AddToCacheAsync(EntityQuery query,
            CancellationToken cancelToken = default)
        {
            return await GetCachedEntity(query.DataSource.ProjectionName, query.DataSource.EntityName)
                .AddToCacheAsync(query, cancelToken);
        }

        public async Task<bool> IsCacheReadyAsync(string projectionName, string entityName)
        {
            EntityInfo entityInfo = EntityInfo.Get(_metadata, projectionName, entityName);
            if (entityInfo != null)
            {
                var cacheDeps = entityInfo.GetCacheDependencies();

                foreach (var queryName in cacheDeps)
                {
                    var syncPolicy = _metadata.GetEntitySyncPolicy(queryName);
                    if (syncPolicy == EntitySyncPolicy.UseCache)
                    {
                        if (!await GetCachedEntity(projectionName, queryName).IsReady())
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public async Task ClearCache()
        {
            _logger.Information("Clearing client table data cache");
            // CachedEntity objects are disposed and forgotten before the data is wiped, so later
            // calls build fresh ones.
            CleanupCachedEntities();

            // Waits for any running update to finish so tables are not cleared underneath it.
            await _updateLock.WaitAsync();
            try
            {
                await Task.Run(() => ClearCachedData());
            }
            catch (Exception e)
            {
                _logger.HandleException(ExceptionType.CacheErrorException, e);
                throw;
            }
            finally
            {
                _updateLock.Release();
            }
        }

        private void ClearCachedData()
        {
            var db = _db.CreateDataContext();

            // Clear the CacheStatus list and fetch the table names to clear them afterwards
            var cacheTables = new List<WelriVio.Database.IMetaTable>();
            // Status rows are kept but marked not ready, and their entity names give the tables to
            // empty. Names with no table are skipped.
            foreach (var cacheStatus in db.CacheStatuses)
            {
                db.CacheStatuses.Attach(cacheStatus);
                cacheStatus.IsReady = false;

                var metaTable = _metadata.GetTableForEntityName(cacheStatus.EntityName);
                if (metaTable != null)
                    cacheTables.Add(metaTable);
            }

            // Statuses are saved before any table is cleared, so if clearing fails they already
            // report not ready.
            db.SubmitChanges(false);

            // Clear the tables
            foreach (var metaTable in cacheTables)
            {
                db.ClearCacheTable(metaTable);
            }
        }

        public async Task<bool> RefreshCache()
        {
            await ClearCache();

            var success = false;
            var db = _db.CreateDataContext();
            // Status rows survive ClearCache with IsReady false, so each previously cached entity
            // is prepared again in turn.
            foreach (var cacheStatus in db.CacheStatuses)
            {
                _logger.Information($"Preparing cache for: {cacheStatus.ProjectionName}.{cacheStatus.EntityName}");
                var prepareResult = await PrepareCacheAsync(cacheStatus.ProjectionName, cacheStatus.EntityName, CancellationToken.None);
                // Returns true when at least one entity became Ready. With no status rows it
                // returns false.
                if (prepareResult.Equals(PrepareCacheResult.Ready))
                    success = true;
            }

            return success;
        }

        private Task<PrepareCacheResult> UpdateEntityCache(CachedEntity cachedEntity)
        {
            CachedEntityUpdateTask pendingUpdate = null;

            lock (_updateTasksLock)
            {
                // Reference comparison finds a request already pending for this entity, so
                // concurrent callers share one update.
                foreach (var updateTask in _updateTasks)
                {
                    if (updateTask.CachedEntity == cachedEntity)
                    {
                        pendingUpdate = updateTask;
                        break;
                    }
                }
                if (pendingUpdate == null)
                {
                    pendingUpdate = new CachedEntityUpdateTask(cachedEntity);
                    _updateTasks.Add(pendingUpdate);
                }
            }

            // A drain pass starts on every call. A pass that finds the list empty does nothing;
            // one that finds work handles it.
            Task.Run(async () => await RunUpdates());

            return pendingUpdate.CompletionSource.Task;
        }

        private async Task RunUpdates()
        {
            var didUpdate = false;

            // Only one pass updates at a time; the others wait here.
            await _updateLock.WaitAsync();
            try
            {
                CachedEntityUpdateTask entityToUpdate;
                lock (_updateTasksLock)
                {
                    // The oldest pending request goes first, giving first-in-first-out order.
                    entityToUpdate = _updateTasks.FirstOrDefault();
                }

                if (entityToUpdate != null)
                {
                    didUpdate = true;
                    try
                    {
                        var result = await entityToUpdate.CachedEntity.Update().ConfigureAwait(false);

                        entityToUpdate.CompletionSource.SetResult(result);
                    }
                    catch (OperationCanceledException)
                    {
                        // Results, cancellation and exceptions all reach every waiter through the
                        // shared completion source instead of escaping the background pass.
                        entityToUpdate.CompletionSource.SetCanceled();
                    }
                    catch (Exception e)
                    {
                        entityToUpdate.CompletionSource.SetException(e);
                    }

                    lock (_updateTasksLock)
                    {
                        // The request is removed only after completion, so requests arriving
                        // during the update reuse its result instead of queuing a second update.
                        _updateTasks.Remove(entityToUpdate);
                    }
                }
            }
            finally
            {
                _updateLock.Release();
            }

            // After one update the pass recurses to take the next request and stops when the list
            // is empty. The lock is released first, so ClearCache can run in between.
            if (didUpdate) 
                await RunUpdates();
        }

        private CachedEntity GetCachedEntity(string projectionName, string entityName)
        {
            // After Dispose, every request is rejected as cancelled.
            if (_disposed)
            {
                throw new OperationCanceledException();
            }

            // Under a race, GetOrAdd may run the factory more than once, but it keeps only one
            // instance per name.
            return _cachedEntities
                .GetOrAdd(entityName, en => new CachedEntity(
                            _metadata, _db, _logger, _perfLogger, _onlineData, projectionName, en));
        }

        private void CleanupCachedEntities()
        {
            // Takes a snapshot, then clears the dictionary, so entries leave the lookup before
            // they are disposed.
            var cachedEntities = _cachedEntities.Values.ToArray();
            _cachedEntities.Clear();
            
            foreach (var cachedEntity in cachedEntities)
            {
                cachedEntity.Dispose();
            }
        }

        public void Dispose()
        {
            // Repeated calls do nothing.
            if (!_disposed)
            {
                _disposed = true;
                CleanupCachedEntities();
            }
        }

        /// <summary>
        /// Pairs a CachedEntity with the completion source that all its waiters await.
        /// </summary>
        private sealed class CachedEntityUpdateTask
        {
            public CachedEntity CachedEntity { get; } 
            public TaskCompletionSource<PrepareCacheResult> CompletionSource { get; } =
                new TaskCompletionSource<PrepareCacheResult>();


            public CachedEntityUpdateTask(CachedEntity cachedEntity)
            {
                CachedEntity = cachedEntity;
            }
        }
    }
}
