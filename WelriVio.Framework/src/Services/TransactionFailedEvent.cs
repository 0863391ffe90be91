/*
 * Raises a named failure event on every projection in the resolved metadata, passing the failed
 * entity, action, error message and key and value lists as named parameters. The executor and
 * metadata are resolved on each call; the executor is kept in a field, so it stays set from an
 * earlier call if resolution fails. Returns false if any projection's call fails or yields false,
 * and true otherwise, including when no metadata resolves or there are no projections.
 */
using WelriVio.AppData.Execution;
using WelriVio.AppData.Execution.Procedures;
using WelriVio.Data.Transitions;
using WelriVio.Services.Transactions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVio.Framework.Services;

internal sealed class TransactionFailedEvent : ITransactionFailedEvent
{
    IProcedureExecutor _procedureExecutor;

    readonly IResolver _resolver;
    /// <summary>
    /// These constants are the parameter names the event handlers receive.
    /// </summary>
    const string EntityName = "EntityName";
    const string Action = "Action";
    const string ErrorMessage = "ErrorMessage";
    const string Keys = "Keys";
    const string Values = "Values";

    public TransactionFailedEvent(IResolver resolver)
    {
        _resolver = resolver;
    }
    public async Task<bool> HandleFailedEvent(string eventName, string entityName, OperationType action, string errorMessage, List<string> keys, List<string> values)
    {
        if (eventName == null)
        {
            throw new ArgumentNullException(nameof(eventName));
        }

        if (_resolver.TryResolve<IProcedureExecutor>(out IProcedureExecutor procedureExecutor))
        {
            _procedureExecutor = procedureExecutor;
        }

        // Built once and passed unchanged to every projection's call.
        var parameters = new Dictionary<string, object>()
        {
            [EntityName] = entityName,
            [Action] = action,
            [ErrorMessage] = errorMessage,
            [Keys] = keys,
            [Values] = values
        };
        // Starts true, so only a failing projection can turn it false.
        bool status = true;

        if (_resolver.TryResolve<WelriVio.Metadata.IMetadata>(out WelriVio.Metadata.IMetadata metaData))
        {
            var projections = metaData.CpiMetaData.GetProjections();
            foreach (var projection in projections)
            {
                // Calls run one after another; a failure does not stop the loop, so every
                // projection still receives the event.
                var res = await _procedureExecutor.CallEventAsync(projection.Name, eventName, parameters);
                // Three forms count as failure: a failed result, ExecuteResult.False, or a boolean
                // false value.
                if (res.Failed || res == ExecuteResult.False || (res.Value is bool boolRes && !boolRes))
                {
                    status = false;
                }
            }
        }
        return status;
    }
}
