/*
 * All is 0, then values fall as priority rises: None 8, Low 7, Medium 6, High 5.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum WorkOrderPriorityFilter
    {
        All,

        None = 8,

        Low = 7,

        Medium = 6,

        High = 5,
    }
}
