/*
 * Low 0, Medium 1, High 2; PoolTaskFilter offsets its None and Overdue from Low, so reordering
 * here shifts them.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum PriorityCategory
    {
        Low,
        Medium,
        High,
    }
}
