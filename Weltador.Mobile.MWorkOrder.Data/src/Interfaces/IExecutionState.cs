/*
 * Declares a factory with nine methods, one per execution-instance state; each takes a WorkTask
 * and returns the IEiStateBase for that state, which carries its transitions and before/after
 * change hooks.
 */
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  /// <summary>
  /// Manage the Execution Instance state transitions.
  /// </summary>
  public interface IExecutionState
  {
    IEiStateBase Accepted(WorkTask wt);
    IEiStateBase Assigned(WorkTask wt);
    IEiStateBase Cancelled(WorkTask wt);
    IEiStateBase Completed(WorkTask wt);
    IEiStateBase Incomplete(WorkTask wt);
    IEiStateBase OnRoute(WorkTask wt);
    IEiStateBase PendingCompletion(WorkTask wt);
    IEiStateBase WaitingAtLocation(WorkTask wt);
    IEiStateBase WorkStarted(WorkTask wt);
  }
}
