/*
 * Joins a work order return row with its inventory part and condition code.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class WoReturn
    {
        public MobileWorkOrderReturnsRow Return { get; set; }
        public InventoryPartRow Part { get; set; }
        public ConditionCodeRow ConditionCode { get; set; }
    }
}
