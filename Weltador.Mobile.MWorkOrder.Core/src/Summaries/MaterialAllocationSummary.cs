/*
 * Wraps one material allocation row so that its work order, quantity, location, configuration,
 * lot, serial and activity sequence can be shown as a four-row summary.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
	[Summary]
	public class MaterialAllocationSummary: SummaryBase<MaterialAllocationSummary>
	{
		private MaintMaterialAllocationRow _allocation;

		[SummaryRowItem(IsPrimary = true)]
		public MaintMaterialAllocationRow Allocation
		{
			get { return _allocation; }
			set {
				// Compares by identity, so assigning a distinct row object with equal contents
				// still replaces the row and notifies. Any overloaded equality on the row type is
				// not used.
				if (!ReferenceEquals(_allocation, value))
				{
					_allocation = value;
					OnPropertyChanged(()=> Allocation);
				}
			}
		}

		public MaterialAllocationSummary(MaintMaterialAllocationRow allocation)
		{
			Allocation = allocation;
		}

		[SummaryLayout]
		public static void DefaultLayout(ISummaryLayoutBuilder builder)
		{
            builder.AddRow(Path<long?>(x => x.Allocation.WoNo), Path<double?>(x => x.Allocation.QtyAssigned));
		    builder.AddRow(Path<string>(x => x.Allocation.LocationNo), Path<string>(x => x.Allocation.ConfigurationId));
		    builder.AddRow(Path<string>(x => x.Allocation.LotBatchNo), Path<string>(x => x.Allocation.SerialNo));
		    builder.AddRow(Path<long>(x => x.Allocation.ActivitySeq));
		}

	}
}
