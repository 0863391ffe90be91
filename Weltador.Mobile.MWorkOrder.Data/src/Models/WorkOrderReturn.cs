/*
 * Flat return line holding part number and description, optional quantities to return and
 * returned, lot batch, condition code and serial number.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class WorkOrderReturn
    {
        public string PartNo { get; set; }
        public string PartDesc { get; set; }
        public double? QtyToReturn { get; set; }
        public double? QtyReturned { get; set; }
        public string LotBatchNo { get; set; }
        public string ConditionCode { get; set; }
        public string SerialNo { get; set; }
    }
}
