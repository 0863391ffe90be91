/*
 * Presents an inventory part row as a summary with two layouts over its description and part
 * number. The default layout gives each field its own row, description first, and the LookupField
 * layout places both on one row.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using Weltador.Mobile.MWorkOrder.Data;
    using WelriVio.UI.Summaries;

    [Summary]
    public class SyncPartSummary : SummaryBase<SyncPartSummary>
    {
        private InventoryPartRow _syncPart;
        [SummaryRowItem(IsPrimary = true)]
        public InventoryPartRow SyncPart
        {
            get { return _syncPart; }
            set
            {
                // Notifies only when != finds a change, so reassigning the same row raises
                // nothing.
                if (this._syncPart != value)
                {
                    _syncPart = value;
                    OnPropertyChanged(() => SyncPart);
                }
            }
        }

        public SyncPartSummary(InventoryPartRow syncPart)
        {
            SyncPart = syncPart;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.SyncPart.PartDesc));
            builder.AddRow(Path(x => x.SyncPart.PartNo));
            builder.SetMaxLines(Path(x => x.SyncPart.PartDesc), 0);
        }

        /// <summary>
        /// Chosen by the name LookupField. Unlike the default layout, it makes no SetMaxLines call.
        /// </summary>
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(
                Path(x => x.SyncPart.PartDesc),
                Path(x => x.SyncPart.PartNo));
        }

    }
}
