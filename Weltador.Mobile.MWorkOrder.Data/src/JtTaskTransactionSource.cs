/*
 * Six transaction sources; Task is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum JtTaskTransactionSource
    {
        Task,
        Inventory,
        HrExpense,
        Rental,
        InternalPurchase,
        ExternalPurchase
    }
}
