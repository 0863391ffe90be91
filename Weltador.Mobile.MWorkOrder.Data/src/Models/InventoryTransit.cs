using System.Collections.Generic;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Stock on its way: incoming parts in transit (preceding, then succeeding) and outgoing
    /// transport task lines.
    /// </summary>
    public class InventoryTransit
    {
        public IEnumerable<InventoryInTransitRow> PrecedingTransitments { get; set; }
        public IEnumerable<InventoryInTransitRow> SucceedingTransitments { get; set; }
        public int TotalCount { get; set; }

        public IEnumerable<InventoryInTransitRow> InventoriesInTransit =>
            (PrecedingTransitments ?? Enumerable.Empty<InventoryInTransitRow>()).Concat(SucceedingTransitments ?? Enumerable.Empty<InventoryInTransitRow>());

        public IEnumerable<OutgoingTransportTaskLineRow> OutgoingTasks { get; set; }
    }
}
