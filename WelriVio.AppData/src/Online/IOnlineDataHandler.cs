/*
 * Contract for working with the server directly: reading pages of an entity, changing single rows
 * and calling server operations, each asynchronous and cancellable.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData.Execution;
using WelriVio.Data;

namespace WelriVio.AppData.Online
{
    /// <summary>
    /// Reads and changes data on the server directly, for data that is not kept offline.
    /// </summary>
    public interface IOnlineDataHandler
    {
        string UserName { get; }
        int DeviceId { get; }
        string AppName { get; }
        /// <summary>
        /// CachedEntity checks this before any request and treats false as offline.
        /// </summary>
        bool IsOnline { get; }

        /// <summary>
        /// The result can report DataSourceOffline and offers GetNextQuery; CachedEntity keeps
        /// reading pages until that gives null.
        /// </summary>
        Task<EntityQueryResult> GetRecordsAsync(EntityQuery query, CancellationToken cancelToken);
        /// <summary>
        /// entitySetName defaults to the empty string, not null.
        /// </summary>
        Task<ExecuteResult> EntityPrepareAsync(string projectionName, string entityName, CancellationToken cancelToken, string entitySetName = "");
        Task<ExecuteResult> EntityInsertAsync(string projectionName, RemoteRow row, CancellationToken cancelToken);
        Task<ExecuteResult> EntityUpdateAsync(string projectionName, RemoteRow row, IEnumerable<string> changedMembers, CancellationToken cancelToken);
        Task<ExecuteResult> EntityDeleteAsync(string projectionName, RemoteRow row, CancellationToken cancelToken);
        /// <summary>
        /// The bound variants take a row in addition to the name and parameters.
        /// </summary>
        Task<ExecuteResult> CallActionAsync(string projectionName, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken);
        Task<ExecuteResult> CallBoundActionAsync(string projectionName, RemoteRow row, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken);
        Task<ExecuteResult> CallFunctionAsync(string projectionName, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken);
        Task<ExecuteResult> CallBoundFunctionAsync(string projectionName, RemoteRow row, string name, IReadOnlyDictionary<string, object> parameters, CancellationToken cancelToken);
    }
}
