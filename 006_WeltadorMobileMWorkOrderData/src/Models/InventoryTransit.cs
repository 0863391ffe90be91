using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Stock on its way: incoming parts in transit and outgoing transport task lines.
    /// </summary>
    public class InventoryTransit
    {
        public IEnumerable<InventoryInTransitRow> InventoriesInTransit { get; set; }
        public IEnumerable<OutgoingTransportTaskLineRow> OutgoingTasks { get; set; }
    }
}
