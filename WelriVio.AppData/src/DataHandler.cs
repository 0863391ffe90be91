/*
 * Sends each read, entity change, action and function straight to the online data handler. The
 * only logic of its own builds single-record reads on top of the paged record query.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Online;
using WelriVio.Data;

namespace WelriVio.AppData
{
    /// <summary>
    /// The records, actions and functions of the metadata's projections, read and run on the
    /// server: this version keeps no projection entities on the device.
    /// </summary>
    public sealed class DataHandler : IDataHandler
    {
        private readonly IOnlineDataHandler _online;

        public DataHandler(IOnlineDataHandler online)
        {
            _online = online;
        }

        public Task<EntityQueryResult> GetRecordsAsync(EntityQuery query, CancellationToken cancelToken) => _online.GetRecordsAsync(query, cancelToken);

        public async Task<EntityRecord> GetRecordAsync(EntityQuery query, CancellationToken cancelToken)
        {
            // The query is cloned so that setting Take leaves the caller's query unchanged; the
            // clone still shares the arrays and filter objects.
            query = query.Clone();
            query.Take = 1;
            // A null Records list gives null, the same as an empty result.
            return (await _online.GetRecordsAsync(query, cancelToken)).Records?.FirstOrDefault();
        }

        public Task<EntityRecord> GetRecordAsync(EntityDataSource dataSource, ObjKey key, CancellationToken cancelToken)
        {
            var query = new EntityQuery(dataSource);
            // Each key part becomes an equality filter on its property name; for example, a key
            // (OrderNo=5, LineNo=2) gives two filters that GetWhereExpression ANDs together.
            query.SetFilter(key.Values.ToDictionary(x => x.Item1.PropertyName, x => x.Item2));
            return GetRecordAsync(query, cancelToken);
        }

        /// <summary>
        /// The entity set name defaults to an empty string and is passed on as it is.
        /// </summary>
        public Task<ExecuteResult> EntityPrepareAsync(string projectionName, string entityName, CancellationToken cancelToken, string entitySetName = "") =>
            _online.EntityPrepareAsync(projectionName, entityName, cancelToken, entitySetName);

        public Task<ExecuteResult> EntityInsertAsync(string projectionName, RemoteRow row, CancellationToken cancelToken) => _online.EntityInsertAsync(projectionName, row, cancelToken);

        public Task<ExecuteResult> EntityUpdateAsync(string projectionName, RemoteRow row, IEnumerable<string> changedMembers, CancellationToken cancelToken) =>
            _online.EntityUpdateAsync(projectionName, row, changedMembers, cancelToken);

        public Task<ExecuteResult> EntityDeleteAsync(string projectionName, RemoteRow row, CancellationToken cancelToken) => _online.EntityDeleteAsync(projectionName, row, cancelToken);

        /// <summary>
        /// Actions and functions are sent with CancellationToken.None, so they cannot be cancelled
        /// through this handler.
        /// </summary>
        public Task<ExecuteResult> PerformActionAsync(string projectionName, string actionName, IReadOnlyDictionary<string, object> parameters) =>
            _online.CallActionAsync(projectionName, actionName, parameters, CancellationToken.None);

        public Task<ExecuteResult> PerformFunctionAsync(string projectionName, string functionName, IReadOnlyDictionary<string, object> parameters) =>
            _online.CallFunctionAsync(projectionName, functionName, parameters, CancellationToken.None);
    }
}
