/*
 * Stores one count per work order filter and reads it back as zero for any filter not yet stored.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class WoCounts
    {
        public Dictionary<WorkOrderFilter, int> Counts { get; private set; }

        public WoCounts()
        {
            this.Counts = new Dictionary<WorkOrderFilter, int>();
        }

        public int GetCount(WorkOrderFilter filter)
        {
            var count = 0;
            // TryGetValue leaves count at 0 when the filter is absent, so a missing key reads as 0
            // instead of throwing.
            this.Counts.TryGetValue(filter, out count);

            return count;
        }
    }
}
