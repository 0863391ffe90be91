/*
 * Immutable description of an inventory part chosen for quick issue, built only through Create
 * because the constructor is private and every setter is private.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public class InventoryPartSelection
    {
        public string PartNo { get; private set; }
        public string Contract { get; private set; }
        public long? ActivitySeq { get; private set; }
        public SelectedFilterInQuickIssue SelectedPartFilter { get; private set; }
        private InventoryPartSelection()
        {
        }
        /// <summary>
        /// The contract comes before the part number here, unlike the property order.
        /// </summary>
        public static InventoryPartSelection Create(string Contract, string partNo, long? activitySeq, SelectedFilterInQuickIssue selectedFilter)
        {
            return new InventoryPartSelection
            {
                PartNo = partNo,
                Contract = Contract,
                ActivitySeq = activitySeq,
                SelectedPartFilter = selectedFilter,
            };
        }
    }
}
