/*
 * Wraps one EquipmentObjectSpareRow as the primary row item of a summary that raises a change
 * notification only when a different row is assigned. Its default layout shows SpareContract,
 * SpareId and PartDescription on three separate rows.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class ObjectSparesSummary : SummaryBase<ObjectSparesSummary>
    {
        private EquipmentObjectSpareRow _objectSpare;

        [SummaryRowItem(IsPrimary = true)]
        public EquipmentObjectSpareRow ObjectSpare
        {
            get { return this._objectSpare; }
            set
            {
                if (this._objectSpare != value)
                {
                    this._objectSpare = value;
                    this.OnPropertyChanged(() => this.ObjectSpare);
                }
            }
        }

        public ObjectSparesSummary(EquipmentObjectSpareRow objectWELTADOR)
        {
            // Assigns through the setter, so a non-null row raises the change notification during
            // construction.
            this.ObjectSpare = objectWELTADOR;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.ObjectSpare.SpareContract));
            builder.AddRow(Path(x => x.ObjectSpare.SpareId));
            builder.AddRow(Path(x => x.ObjectSpare.PartDescription));
        }
    }
}
