/*
 * Summarises a stock location row and adds a derived available quantity shown beside the location
 * number. The row is set through the constructor. QtyAvailable has no backing field and is worked
 * out from the current row each time it is read.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using WelriVio.UI.Summaries;

    [Summary]
    public class StockLocationSummary : SummaryBase<StockLocationSummary>
    {
        private MobileMaterialLocationRow _stockLocation;
        [SummaryRowItem(IsPrimary = true)]
        public MobileMaterialLocationRow StockLocation
        {
            get { return _stockLocation; }
            set
            {
                if (this._stockLocation != value)
                {
                    _stockLocation = value;
                    OnPropertyChanged(() => StockLocation);
                }
            }
        }

        /// <summary>
        /// Read-only and computed, so StockLocation must be non-null whenever this is read.
        /// </summary>
        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "QuantityAvailable")]
        public double? QtyAvailable
        {
            get 
            { 
                // Null if either quantity is null, otherwise on hand minus reserved. For example,
                // 12 on hand and 5 reserved give 7, while 12 on hand and null reserved give null.
                return StockLocation.QtyOnhand == null || StockLocation.QtyReserved == null ? 
                    null : StockLocation.QtyOnhand - StockLocation.QtyReserved;
            }
        }

        public StockLocationSummary(MobileMaterialLocationRow stockLocation)
        {
            this.StockLocation = stockLocation;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.StockLocation.LocaNo), Path(x => x.QtyAvailable));
            builder.AddRow(Path(x => x.StockLocation.LocaName));
            builder.AddRow(Path(x => x.StockLocation.SerialNo), Path(x => x.StockLocation.LbNo));
            builder.AddRow(Path(x => x.StockLocation.ConditionCode));
        }
    }
}
