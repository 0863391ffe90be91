/*
 * Observable summary row for an inventory part at a location, built either from an
 * InventoryTransTask or from the same values one by one. QtyAvailable is the only property that
 * can change after construction and the only one that raises change notifications; DefaultLayout
 * decides which properties the summary shows.
 */
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    [Summary]
    public class InventoryTaskLookupItem : ObservableBase
    {
        private double? _qtyAvailable;

        public double? QtyAvailable
        {
            get { return _qtyAvailable; }
            set 
            {
                // Lifted nullable comparison: null to null counts as unchanged, null to a number
                // as a change.
                if (_qtyAvailable != value)
                {
                    _qtyAvailable = value;
                    OnPropertyChanged(() => QtyAvailable);
                }
            }
        }

        public string Contract { get; private set; }

        public string IsRemote { get; private set; }

        public string LocaName { get; private set; }

        public string LocaNo { get; private set; }

        public string PartDescription { get; private set; }

        [SummaryItem]
        public string PartNo { get; private set; }

        public string ConditionCode { get; private set; }

        public double? ActivitySeq { get; private set; }

        /// <summary>
        /// Copies each task property into the value constructor, so both routes fill the item the
        /// same way.
        /// </summary>
        public InventoryTaskLookupItem(InventoryTransTask transportTask) : this(transportTask.PartNo, transportTask.PartDescription, 
            transportTask.QtyAvailable, transportTask.Contract, transportTask.IsRemote, transportTask.LocaNo, transportTask.LocaName, transportTask.ConditionCode, transportTask.ActivitySeq)
        {

        }

        public InventoryTaskLookupItem(string partNo, string partDescription, double? qtyAvailable, string contract, string isRemote, string locaNo, string locaName, string conditionCode, double? activitySeq)
        {
            PartNo = partNo;
            QtyAvailable = qtyAvailable;
            Contract = contract;
            IsRemote = isRemote;
            LocaName = locaName;
            LocaNo = locaNo;
            ConditionCode = conditionCode;
            PartDescription = partDescription;
            ActivitySeq = activitySeq;
        }
        /// <summary>
        /// Three rows: part number with quantity, then description, then contract with location
        /// number; IsRemote, LocaName, ConditionCode and ActivitySeq are not laid out.
        /// </summary>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow("PartNo", "QtyAvailable");
            builder.AddRow("PartDescription");
            builder.AddRow("Contract", "LocaNo");
        }
    }
}
