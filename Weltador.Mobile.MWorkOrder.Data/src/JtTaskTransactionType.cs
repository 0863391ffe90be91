/*
 * Ten transaction types, Personnel 0 through ExpenseReport 9, numbered in declaration order.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum JtTaskTransactionType
    {
        Personnel,
        Tools,
        External,
        Expenses,
        RePosting,
        WorkTaskInventory,
        WorkTaskHR,
        WorkTaskPurchase,
        WorkTaskRental,
        ExpenseReport
    }
}
