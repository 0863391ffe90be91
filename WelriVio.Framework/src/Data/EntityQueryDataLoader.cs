/*
 * Reads entity records in pages through a record-fetching delegate, taken either from a data
 * handler's GetRecordsAsync or supplied directly. Begin must be called once first; it creates the
 * token source, linked to the caller's token, that ReadAsync passes to each fetch. Each read
 * fetches the current query and then replaces it with the next-page query. Offline and
 * cancellation come back as result values instead of exceptions, and Dispose cancels an in-flight
 * fetch.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.UI.Data;

namespace WelriVio.Framework.Data
{
    using IDataLoaderObject = IDataLoader;

    /// <summary>
    /// Data loader that fetches records page by page from an entity query.
    /// </summary>
    sealed class EntityQueryDataLoader : IDataLoader<EntityRecord>
    {
        private EntityQuery _query;
        private CancellationTokenSource _cts;
        private GetRecordsFunc _getRecords;

        public bool Started { get; private set; }
        public bool IsLoading { get; private set; }

        public EntityQueryDataLoader(IDataHandler data, EntityQuery query)
        {
            _query = query;
            _getRecords = data.GetRecordsAsync;
        }

        public EntityQueryDataLoader(EntityQuery query, GetRecordsFunc getRecords)
        {
            _query = query;
            _getRecords = getRecords;
        }

        public void Begin(CancellationToken cancelToken)
        {
            if (Started)
            {
                // A loader can be started only once; a second Begin throws.
                throw new InvalidOperationException();
            }

            Started = true;
            IsLoading = true;
            _cts = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);
        }

        async Task<IDataLoadResult<EntityRecord>> IDataLoader<EntityRecord>.ReadAsync(int minimumItems)
        {
            try
            {
                IsLoading = true;

                var result = await _getRecords(_query, _cts.Token);

                if (result.DataSourceOffline)
                {
                    return DataLoadResult<EntityRecord>.Offline;
                }

                // Replaced before returning, so the next ReadAsync fetches the following page.
                _query = result.GetNextQuery();
                // For example, HasMoreResults true with a null next query gives hasNextPage false,
                // so the result is marked complete.
                var hasNextPage = result.HasMoreResults && _query != null;

                return new DataLoadResult<EntityRecord>(result.Records, !hasNextPage);
            }
            catch (OperationCanceledException)
            {
                return DataLoadResult<EntityRecord>.Cancelled;
            }
            finally
            {
                // Cleared on success, offline and cancel, and also on other exceptions, which
                // propagate.
                IsLoading = false;
            }
        }

        /// <summary>
        /// The untyped interface forwards to the typed read.
        /// </summary>
        async Task<IDataLoadResult<object>> IDataLoaderObject.ReadAsync(int minimumItems)
            => await ((IDataLoader<EntityRecord>) this).ReadAsync(minimumItems).ConfigureAwait(false);

        public void Dispose()
        {
            _cts?.Cancel();
            _cts = null;
        }
    }
}
