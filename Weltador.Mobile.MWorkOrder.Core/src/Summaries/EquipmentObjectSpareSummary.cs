using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// A summary of the values to be used when removing a spare part from equipment
    /// </summary>
    [Summary]
    public class EquipmentObjectSpareSummary : SummaryBase<EquipmentObjectSpareSummary>
    {
        /// <summary>
        /// This is the primary row and the only data this summary holds.
        /// </summary>
        private EquipmentObjectSpareRow _equipmentObjectSpare;

        /// <summary>
        /// The equipment object spare information currently attached to the equipment
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public EquipmentObjectSpareRow EquipmentObjectSpare
        {
            get
            {
                return _equipmentObjectSpare;
            }
            set
            {
                if (_equipmentObjectSpare != value)
                {
                    _equipmentObjectSpare = value;
                    OnPropertyChanged(() => EquipmentObjectSpare);
                }
            }
        }

        /// <summary>
        /// Accepts the row as given. A null row leaves both layouts without values.
        /// </summary>
        public EquipmentObjectSpareSummary(EquipmentObjectSpareRow equipmentObjectSpare)
        {
            EquipmentObjectSpare = equipmentObjectSpare;
        }

        /// <summary>
        /// Default layout for non-LOV view
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // Non-lookup views show the spare id and the equipment part on separate rows.
            builder.AddRow(
                Path(x => x.EquipmentObjectSpare.SpareId));

            builder.AddRow(
                Path(x => x.EquipmentObjectSpare.MchPart));
        }

        /// <summary>
        /// Default LOV layout for full Information
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // The lookup layout puts the same two values side by side on one row.
            builder.AddRow(
                Path(x => x.EquipmentObjectSpare.SpareId),
                Path(x => x.EquipmentObjectSpare.MchPart));
        }
    }
}
