/*
 * Enumerates three assignable levels, execution instance, task step and task, plus None.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
  public enum DocAssignType
  {
    ExecutionInstance,
    TaskStep,
    Task,
    None
  }
}
