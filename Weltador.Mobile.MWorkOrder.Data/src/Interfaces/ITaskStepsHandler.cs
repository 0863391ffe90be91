using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  /// <summary>
  /// Used internally in ExecutionInstances for executing steps, by key, within a WorkTask
  /// </summary>
  public interface ITaskStepsHandler
  {
    /// <summary>
    /// Records the cancel reason as a journal entry on the work task's steps; the options decide
    /// which reason is written.
    /// </summary>
    Task AddJournalCancelReason(WorkTask workTask, CancelTaskStepOptions cancelTaskStepOptions);
  }
}
