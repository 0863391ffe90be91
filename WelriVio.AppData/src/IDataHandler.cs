/*
 * Async contract for record access. Records are read through an EntityQuery or a data source plus
 * key. The Entity* methods take a projection name and a RemoteRow and return an ExecuteResult.
 * Actions and functions are called by name with a parameter dictionary.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData.Execution;
using WelriVio.Data;

namespace WelriVio.AppData
{
    /// <summary>
    /// Reads and changes the records of the metadata's projections and runs their actions and
    /// functions.
    /// </summary>
    public interface IDataHandler
    {
        Task<EntityQueryResult> GetRecordsAsync(EntityQuery query, CancellationToken cancelToken);
        Task<EntityRecord> GetRecordAsync(EntityQuery query, CancellationToken cancelToken);
        Task<EntityRecord> GetRecordAsync(EntityDataSource dataSource, ObjKey key, CancellationToken cancelToken);
        /// <summary>
        /// entitySetName defaults to an empty string when the caller leaves it out.
        /// </summary>
        Task<ExecuteResult> EntityPrepareAsync(string projectionName, string entityName, CancellationToken cancelToken, string entitySetName = "");
        Task<ExecuteResult> EntityInsertAsync(string projectionName, RemoteRow row, CancellationToken cancelToken);
        /// <summary>
        /// changedMembers names the members of the row that the update covers.
        /// </summary>
        Task<ExecuteResult> EntityUpdateAsync(string projectionName, RemoteRow row, IEnumerable<string> changedMembers, CancellationToken cancelToken);
        Task<ExecuteResult> EntityDeleteAsync(string projectionName, RemoteRow row, CancellationToken cancelToken);
        /// <summary>
        /// The action and function calls, unlike the other members, take no CancellationToken.
        /// </summary>
        Task<ExecuteResult> PerformActionAsync(string projectionName, string actionName, IReadOnlyDictionary<string, object> parameters);
        Task<ExecuteResult> PerformFunctionAsync(string projectionName, string functionName, IReadOnlyDictionary<string, object> parameters);
    }
}
