namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A row of the GetWoCountsForAssignedContractServices procedure: the number of work orders
    /// assigned to a resource.
    /// </summary>
    public class WorkOrderCountByAssignedContractService
    {
        public string ResourceId { get; set; }
        public int WoCount { get; set; }
    }
}
