/*
 * Pairs a work task with its total and completed action counts.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class RouteWorkOrder
    {
        public WorkTask WorkOrder { get; set; }
        public int ActionsCount { get; set; }
        public int ActionsCompletedCount { get; set; }
    }
}
