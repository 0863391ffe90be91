using System;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    /// <summary>
    /// A work order shown on the map, with the keys needed to open it.
    /// </summary>
    public class PlaceInfo
    {
        public string Name { get; set; }
        public PlaceLocation Location { get; set; }
        public string TaskState { get; set; }
        public DateTime AllocDate { get; set; }
        public long WoNo { get; set; }
        public long MobileWorkOrderSeq { get; set; }
        public long TaskSeq { get; set; }
        public long? ExecutionInstanceSeq { get; set; }
        public string Description { get; set; }
    }
}
