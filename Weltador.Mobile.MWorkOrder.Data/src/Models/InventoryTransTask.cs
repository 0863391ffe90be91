namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A part available on a location, offered for a transport task.
    /// </summary>
    public class InventoryTransTask
    {
        public string PartNo { get; set; }
        public string PartDescription { get; set; }
        public double? QtyAvailable { get; set; }
        public string Contract { get; set; }
        public string IsRemote { get; set; }
        public string LocaNo { get; set; }
        public string LocaName { get; set; }
        public string ConditionCode { get; set; }
        public double? ActivitySeq { get; set; }
    }
}
