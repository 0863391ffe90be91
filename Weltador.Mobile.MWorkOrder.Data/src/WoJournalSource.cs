/*
 * Nine journal sources, WorkOrder 0 through TaskStep 8, numbered in declaration order.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum WoJournalSource
    {
        WorkOrder,
        Job,
        Operation,
        MaterialOrder,
        MobileWorkOrder,
        MobileOperation,
        Task,
        ExecutionInstance,
        TaskStep
    }
}
