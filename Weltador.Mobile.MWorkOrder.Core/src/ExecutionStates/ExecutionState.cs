/*
 * Maps each execution status to its state object; every method returns a new instance bound to the
 * given work task, so no state object is cached or shared. Callers obtain the right IEiStateBase
 * through IExecutionState without naming the concrete classes. Incomplete builds the class spelled
 * InComplete.
 */
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    public class ExecutionState : IExecutionState
    {
        public IEiStateBase Accepted(WorkTask wt)
        {
            return new Accepted(wt);
        }

        public IEiStateBase Assigned(WorkTask wt)
        {
            return new Assigned(wt);
        }

        public IEiStateBase Cancelled(WorkTask wt)
        {
            return new Cancelled(wt);
        }

        public IEiStateBase Completed(WorkTask wt)
        {
            return new Completed(wt);
        }

        public IEiStateBase Incomplete(WorkTask wt)
        {
            return new InComplete(wt);
        }

        public IEiStateBase OnRoute(WorkTask wt)
        {
            return new OnRoute(wt);
        }

        public IEiStateBase PendingCompletion(WorkTask wt)
        {
            return new PendingCompletion(wt);
        }

        public IEiStateBase WaitingAtLocation(WorkTask wt)
        {
            return new WaitingAtLocation(wt);
        }

        public IEiStateBase WorkStarted(WorkTask wt)
        {
            return new WorkStarted(wt);
        }
    }
}
