/*
 * Delegate for an async, cancellable call that answers an entity query.
 */
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;

namespace WelriVio.Framework.Data
{
    internal delegate Task<EntityQueryResult> GetRecordsFunc(EntityQuery query, CancellationToken cancelToken);
}
