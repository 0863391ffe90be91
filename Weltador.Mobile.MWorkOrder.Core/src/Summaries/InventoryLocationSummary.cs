/*
 * Wraps one InventoryLocationRow as a summary item and declares two layouts that place its columns
 * into rows through an ISummaryLayoutBuilder. The constructor routes the row through the Location
 * setter, which notifies only when the held row changes. Neither layout sets a line limit, unlike
 * the description-based summaries beside it; each Path lambda reaches a column through Location.
 */
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [WelriVio.UI.Summaries.Summary]
    public class InventoryLocationSummary : WelriVio.UI.Summaries.SummaryBase<Weltador.Mobile.MWorkOrder.Core.Summaries.InventoryLocationSummary>
    {
        #region SummaryRowItems
        private Weltador.Mobile.MWorkOrder.Data.InventoryLocationRow _location;
        [WelriVio.UI.Summaries.SummaryRowItem(IsPrimary = true)]
        public Weltador.Mobile.MWorkOrder.Data.InventoryLocationRow Location
        {
            get { return _location; }
            set
            {
                // Guards the notification so that assigning the same row again raises no property
                // change.
                if (_location != value)
                {
                    _location = value;
                    OnPropertyChanged(() => Location);
                }
            }
        }
        #endregion

        #region Constructors
        public InventoryLocationSummary(Weltador.Mobile.MWorkOrder.Data.InventoryLocationRow location)
        {
            Location = location;
        }
        #endregion

        #region Methods
        #endregion

        #region SummaryLayouts
        [WelriVio.UI.Summaries.SummaryLayout]
        public static void DefaultLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // The default layout gives each of LocationName, LocationNo and Warehouse a row of its
            // own, in that order.
            builder.AddRow(Path(x => x.Location.LocationName));
            builder.AddRow(Path(x => x.Location.LocationNo));
            builder.AddRow(Path(x => x.Location.Warehouse));
        }
        [WelriVio.UI.Summaries.SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // The lookup form collapses to one row, name first and number second, and leaves out
            // Warehouse.
            builder.AddRow(Path(x => x.Location.LocationName), Path(x => x.Location.LocationNo));
        }
        #endregion
    }
}
