/*
 * Maps each work-task execution status to a state object. Every method builds a new IEiStateBase
 * instance around the given WorkTask, so callers that only hold the IExecutionState interface get
 * the matching state without naming concrete classes. Nothing is stored between calls.
 */
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    public class ExecutionStates : IExecutionState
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

        /// <summary>
        /// The Incomplete request is served by the InComplete class, whose name is capitalised
        /// differently from this method.
        /// </summary>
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
