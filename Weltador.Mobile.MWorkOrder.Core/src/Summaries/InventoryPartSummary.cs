using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Main summary about part.
    /// </summary>
    [Summary]
    public class InventoryPartSummary : SummaryBase<InventoryPartSummary>
    {
        InventoryPartRow _syncPart;

        /// <summary>
        /// Inventory Part.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public InventoryPartRow SyncPart
        {
            get { return _syncPart; }
            set
            {
                // Assigning the same row again raises no notification.
                if (_syncPart != value)
                {
                    _syncPart = value;
                    OnPropertyChanged(() => SyncPart);
                }
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="syncPart">The row containing part</param>
        public InventoryPartSummary(InventoryPartRow syncPart)
        {
            // The row goes through the setter, so a notification is raised during construction as
            // well.
            SyncPart = syncPart;
        }

        /// <summary>
        /// Sets the default layout.
        /// </summary>
        /// <param name="builder">The layout builder.</param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(
                Path((InventoryPartSummary x) => x.SyncPart.PartDesc)
            );
            builder.AddRow(
                Path((InventoryPartSummary x) => x.SyncPart.PartNo)
            );

            // Max lines is set to 0 for the description, as it also is for the address text in the
            // address summary.
            builder.SetMaxLines(Path((InventoryPartSummary x) => x.SyncPart.PartDesc), 0);
        }

        /// <summary>
        /// Sets the layout of the lookup field.
        /// </summary>
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // The lookup field puts description and part number side by side on one row; the
            // default card stacks them.
            builder.AddRow(
                Path((InventoryPartSummary x) => x.SyncPart.PartDesc),
                Path((InventoryPartSummary x) => x.SyncPart.PartNo)
                );
        }


    }
}
