/*
 * Shows an inventory part together with a quantity the caller supplies separately, in a small and
 * a large layout. The part row and the quantity are independent notifying properties, so a caller
 * can update the quantity without replacing the part. The small layout gives the part number with
 * the quantity, then the description. The large layout adds the unit of measure as a third row.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{ 
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using WelriVio.UI.Summaries;

    [Summary]
    public class StockSummary : SummaryBase<StockSummary>
    {
        public const string SmallLayoutName = "";
        public const string LargeLayoutName = "Large";

        private InventoryPartRow _syncPart;
        [SummaryRowItem(IsPrimary = true)]
        public InventoryPartRow SyncPart
        {
            get { return _syncPart; }
            set 
            { 
                if (this._syncPart != value)
                {
                    _syncPart = value;
                    OnPropertyChanged(() => SyncPart);
                }
            }
        }

        /// <summary>
        /// Nullable. The constructor accepts null and stores it as given, with no substitute value.
        /// </summary>
        private double? _quantity;
        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "Quantity")]
        public double? Quantity
        {
            get { return _quantity; }
            set
            {
                if (this._quantity != value)
                {
                    _quantity = value;
                    OnPropertyChanged(() => Quantity);
                }
            }
        }

        public StockSummary(InventoryPartRow stock, double? quantity)
        {
            SyncPart = stock;
            Quantity = quantity;
        }

        /// <summary>
        /// Registered under SmallLayoutName and also through the unnamed attribute.
        /// </summary>
        [SummaryLayout(Name = SmallLayoutName)]
        [SummaryLayout]
        public static void SmallLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.SyncPart.PartNo), Path(x => x.Quantity));
            builder.AddRow(Path(x => x.SyncPart.PartDesc));
            
            builder.SetMaxLines(Path(x => x.SyncPart.PartNo), 0);
            builder.SetMaxLines(Path(x => x.SyncPart.PartDesc), 0);
        }

        /// <summary>
        /// Same first two rows and line settings as SmallLayout, plus UnitMeasure. Edits to one
        /// layout are not copied into the other.
        /// </summary>
        [SummaryLayout(Name = LargeLayoutName)]
        public static void LargeLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.SyncPart.PartNo), Path(x => x.Quantity));
            builder.AddRow(Path(x => x.SyncPart.PartDesc));
            builder.AddRow(Path(x => x.SyncPart.UnitMeasure));

            builder.SetMaxLines(Path(x => x.SyncPart.PartNo), 0);
            builder.SetMaxLines(Path(x => x.SyncPart.PartDesc), 0);
        }
    }
}
