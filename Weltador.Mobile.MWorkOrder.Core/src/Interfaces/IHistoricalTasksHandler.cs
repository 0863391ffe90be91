/*
 * Declares one asynchronous query that yields the execution-instance action types for the
 * historical tasks given by a navigation parameter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface IHistoricalTasksHandler
    {
        Task<IEnumerable<ExecutionInstanceActionType>> GetHistoricalTaskActionsAsync(HistoricalExecutionInstancesNavParam parameters);
    }
}
