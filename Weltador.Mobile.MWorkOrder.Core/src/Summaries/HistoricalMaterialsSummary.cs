using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// A summary of a historical material issue line
    /// </summary>
    [Summary]
    public class HistoricalMaterialsSummary : SummaryBase<HistoricalMaterialsSummary>
    {
        /// <summary>
        /// This is the only row the summary holds, and both device variants read it.
        /// </summary>
        private MaintMaterialReqLineRow _material;

        /// <summary>
        /// Material history requisition line information
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public MaintMaterialReqLineRow Material
        {
            get { return _material; }
            set
            {
                if (_material != value)
                {
                    _material = value;
                    OnPropertyChanged(() => Material);
                }
            }
        }

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="material">The <see cref="MaintMaterialReqLineRow"/> data</param>
        public HistoricalMaterialsSummary(MaintMaterialReqLineRow material)
        {
            Material = material;
        }

        /// <summary>
        /// The Default Layout for the Wide Devices
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout(Variant = "Wide")]
        public static void DefaultLayoutWide(ISummaryLayoutBuilder builder)
        {
            // Wide devices show part number, planned quantity and issued quantity in one row.
            builder.AddRow(
                Path(x => x.Material.PartNo),
                Path(x => x.Material.PlanQty),
                Path(x => x.Material.Qty));
            builder.AddRow(
                Path(x => x.Material.PartDescription));
        }

        /// <summary>
        /// The Default Layout for the Regular Devices
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout(Variant = "Regular")]
        public static void DefaultLayoutRegular(ISummaryLayoutBuilder builder)
        {
            // Regular devices fit only two values per row, so planned quantity moves down beside
            // the description.
            builder.AddRow(
                Path(x => x.Material.PartNo),

                Path(x => x.Material.Qty));
            builder.AddRow(
                Path(x => x.Material.PartDescription),
                Path(x => x.Material.PlanQty));
        }
    }
}
