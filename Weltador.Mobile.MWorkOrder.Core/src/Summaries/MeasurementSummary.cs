/*
 * Presents an object measurement row, with its equipment object, in three layouts. These are a
 * compact default, a large layout that adds the equipment name and remark, and a history layout
 * with only date, value and remark. The constructor just stores both rows, and the layouts read
 * every field through paths on them.
 */
using System;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
	[Summary]
	public class MeasurementSummary: SummaryBase<MeasurementSummary>
	{
		private MobileObjectMeasurementRow _measurement;

		[SummaryRowItem(IsPrimary = true)]
		public MobileObjectMeasurementRow Measurement
		{
			get { return _measurement; }
			// Both setters notify only when a different row is assigned.
			set { if (_measurement != value) { _measurement=value; OnPropertyChanged(()=> Measurement);} }
		}

		private EquipmentObjectRow _equipmentObject;

		[SummaryRowItem]
		public EquipmentObjectRow EquipmentObject
		{
			get { return _equipmentObject; }
			set { if (_equipmentObject != value) { _equipmentObject=value; OnPropertyChanged(()=> EquipmentObject);} }
		}

		/// <summary>
		/// Layout names used by the attributes below. SmallLayoutName is also placed on
		/// DefaultLayout, alongside the unnamed attribute.
		/// </summary>
		public const string SmallLayoutName = "";
		public const string LargeLayoutName = "Large";
		public const string HistoryLayoutName = "History";

		public MeasurementSummary(MobileObjectMeasurementRow measurement, EquipmentObjectRow equipmentObject)
		{
			Measurement = measurement;
			EquipmentObject = equipmentObject;
		}

		[SummaryLayout]
		[SummaryLayout(Name=SmallLayoutName)]
		public static void DefaultLayout(ISummaryLayoutBuilder builder)
		{
			builder.AddRow(Path<string>(x=> x.Measurement.MchCode));
			builder.AddRow(Path<string>(x=> x.Measurement.ParameterCode),Path<double?>(x=>x.Measurement.RecordedValue));
            builder.AddRow(Path<DateTime?>(x => x.Measurement.RegDate));
		    builder.AddRow(Path<MeasurementType?>(x => x.Measurement.MeasurementType));
            builder.SetMaxLines(Path<string>(x=>x.Measurement.Remark),0);
		}

		[SummaryLayout(Name=LargeLayoutName)]
		public static void LargeLayout(ISummaryLayoutBuilder builder)
		{
            builder.AddRow(Path<string>(x => x.Measurement.MchCode));
            // Only this layout reads EquipmentObject; the others take all their fields from
            // Measurement.
            builder.AddRow(Path<string>(x => x.EquipmentObject.MchName));
            builder.AddRow(Path<string>(x => x.Measurement.ParameterCode), Path<double?>(x => x.Measurement.RecordedValue));
            builder.AddRow(Path<DateTime?>(x => x.Measurement.RegDate));
            builder.AddRow(Path<MeasurementType?>(x => x.Measurement.MeasurementType));
            // Remark gets its own row only here and in HistoryLayout.
            builder.AddRow(Path<string>(x=> x.Measurement.Remark));
            builder.SetMaxLines(Path<string>(x => x.Measurement.Remark), 0); 
		}

		[SummaryLayout(Name=HistoryLayoutName)]
		public static void HistoryLayout(ISummaryLayoutBuilder builder)
		{
            // Omits MchCode, ParameterCode and MeasurementType, which the other two layouts show.
            builder.AddRow(Path<DateTime?>(x => x.Measurement.RegDate), Path<double?>(x => x.Measurement.RecordedValue));
            builder.AddRow(Path<string>(x => x.Measurement.Remark));
            builder.SetMaxLines(Path<string>(x => x.Measurement.Remark), 0); 
		}
	}
}
