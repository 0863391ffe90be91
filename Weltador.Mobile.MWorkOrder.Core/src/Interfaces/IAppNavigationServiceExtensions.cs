/*
 * Convenience wrappers over IAppNavigationService for execution instances. Each one turns work
 * task keys into an ExecutionInstancesNavParam, then routes to the detail view when exactly one
 * key is given and to the list view otherwise.
 */
using Weltador.Mobile.MWorkOrder.Core.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public static class IAppNavigationServiceExtensions
    {
        public static bool NavigateToExecutionInstanceList(this IAppNavigationService service)
        {
            // Forwards a null filter to the list navigation.
            return service.NavigateToExecutionInstanceList(null);
        }

        public static bool NavigateToExecutionInstance(this IAppNavigationService service, long executionInstanceSeq,
            long taskSeq, long mobileWorkOrderSeq, long woNo)
        {
            // The key takes the values in the reverse of this method's parameter order, starting
            // with woNo.
            var key = new WorkTaskKey(woNo, mobileWorkOrderSeq, taskSeq, executionInstanceSeq);
            var param = ExecutionInstancesNavParam.FromWorkTaskKey(key);
            return service.NavigateToExecutionInstanceDetail(param);
        }

        public static bool NavigateToExecutionInstances(this IAppNavigationService service,
            IEnumerable<WorkTaskKey> workTaskKeys, WorkTaskKey selectedWorkTaskKey = null)
        {
            var filter = ExecutionInstancesNavParam.FromList(workTaskKeys, selectedWorkTaskKey);
            return service.NavigateToExecutionInstances(filter);
        }

        public static bool NavigateToExecutionInstances(this IAppNavigationService service, ExecutionInstancesNavParam filter)
        {
            // Null keys, no keys or several keys all go to the list; Count() enumerates the whole
            // sequence.
            if (filter.WorkTaskKeys != null && filter.WorkTaskKeys.Count() == 1)
            {
                // Not much point in showing a list with one item.
                return service.NavigateToExecutionInstanceDetail(filter);
            }
            else
            {
                return service.NavigateToExecutionInstanceList(filter);
            }
        }
    }
}
