/*
 * Keeps a local copy of one projection entity read from the server, valid until its expiry passes.
 * Update reads every page through the online data handler, then empties the cache table, inserts
 * the rows and marks the status row ready with the current time. IsReady checks that status
 * against the expiry. AddToCacheAsync only adds the rows of a single query and leaves the status
 * alone. Dispose cancels the paging of an Update in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData.Cache;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Metadata;
using WelriVio.Utility;

namespace WelriVio.AppData.Online
{
    /// <summary>
    /// The local copy of an entity that is read from the server and kept on the device until its
    /// invalidation period has passed. Its state is kept in the cache status table.
    /// </summary>
    internal sealed class CachedEntity : IDisposable
    {
        private readonly IMetadata _metadata;
        private readonly IDataContextProvider _db;
        private readonly ILogger _logger;
        private readonly IOnlineDataHandler _onlineData;
        private readonly string _projectionName;
        private readonly string _entityName;
        private readonly CacheExpiry _expiry;
        /// <summary>
        /// Cancelled by Dispose; only the paging in Update uses this token, while AddToCacheAsync
        /// takes its caller's token.
        /// </summary>
        private readonly CancellationTokenSource _disposed = new CancellationTokenSource();

        public CachedEntity(IMetadata metadata, IDataContextProvider db, ILogger logger, IPerfLogger perfLogger,
            IOnlineDataHandler onlineData, string projectionName, string entityName)
        {
            _metadata = metadata;
            _db = db;
            _logger = logger;
            _onlineData = onlineData;
            _projectionName = projectionName;
            _entityName = entityName;
            _expiry = CacheExpiry.FromEntity(metadata, logger, projectionName, entityName);
        }

        public Task<bool> IsReady()
        {
            // Runs the status query on the thread pool. Ready needs a status row with the flag set
            // and a last update time that has not yet expired.
            return Task.Run(() =>
            {
                var status = _db.CreateDataContext().CacheStatuses
                    .FirstOrDefault(x => x.ProjectionName == _projectionName && x.EntityName == _entityName);
                return status != null && status.IsReady && status.LastUpdated.HasValue && !_expiry.HasExpired(status.LastUpdated.Value);
            });
        }

        /// <summary>
        /// Replaces the local copy with every record the server has, page by page.
        /// </summary>
        public async Task<PrepareCacheResult> Update()
        {
            var dataSource = EntityDataSource.FromEntity(_metadata, _projectionName, _entityName);
            if (dataSource == null || !_onlineData.IsOnline)
                return PrepareCacheResult.Offline;

            // All pages are read before anything is deleted, so an offline answer on any page
            // leaves the old copy in place.
            var rows = await ReadAllAsync(new EntityQuery(dataSource));
            if (rows == null)
                return PrepareCacheResult.Offline;

            var ctx = _db.CreateDataContext();
            // Clearing and inserting each run in their own transaction; a key that repeats across
            // pages is stored once, from the first row read.
            ctx.ClearCacheTable(dataSource.Table);
            ctx.InsertOrIgnoreCacheTable(dataSource.Table, rows);
            // The status is set only after the rows are stored.
            SetReady(ctx);
            _logger?.Information($"Cached {rows.Count} records of {_projectionName}.{_entityName}");
            return PrepareCacheResult.Ready;
        }

        /// <summary>
        /// Adds the records of one query to the local copy without marking it complete.
        /// </summary>
        public async Task<PrepareCacheResult> AddToCacheAsync(EntityQuery query, CancellationToken cancelToken)
        {
            if (!_onlineData.IsOnline)
                return PrepareCacheResult.Offline;

            var result = await _onlineData.GetRecordsAsync(query, cancelToken);
            if (result.DataSourceOffline)
                return PrepareCacheResult.Offline;

            // Reads only the first page of the query and leaves the status as it is, so IsReady
            // does not change.
            _db.CreateDataContext().InsertOrIgnoreCacheTable(query.DataSource.Table, result.Records.Select(x => x.Row));
            return PrepareCacheResult.Ready;
        }

        private async Task<List<RemoteRow>> ReadAllAsync(EntityQuery query)
        {
            var rows = new List<RemoteRow>();
            while (query != null)
            {
                var result = await _onlineData.GetRecordsAsync(query, _disposed.Token);
                if (result.DataSourceOffline)
                    return null;

                rows.AddRange(result.Records.Select(x => x.Row));
                // The loop ends when the result gives no further page query.
                query = result.GetNextQuery();
            }

            return rows;
        }

        private void SetReady(FwDataContext ctx)
        {
            var status = ctx.CacheStatuses.FirstOrDefault(x => x.ProjectionName == _projectionName && x.EntityName == _entityName);
            if (status == null)
            {
                status = new CacheStatus { ProjectionName = _projectionName, EntityName = _entityName };
                ctx.CacheStatuses.InsertOnSubmit(status);
            }
            else
            {
                // An existing status is attached so its changes are tracked for the submit.
                ctx.CacheStatuses.Attach(status);
            }

            status.IsReady = true;
            // Local time, which the expiry check in IsReady compares against.
            status.LastUpdated = DateTime.Now;
            ctx.SubmitChanges(false);
        }

        /// <summary>
        /// After Dispose, Update fails when it reads the token, since a disposed
        /// CancellationTokenSource throws ObjectDisposedException there.
        /// </summary>
        public void Dispose()
        {
            _disposed.Cancel();
            _disposed.Dispose();
        }
    }
}
