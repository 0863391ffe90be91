/*
 * Writes object measurement rows to the local app database, reads them back per equipment object,
 * and announces inserted rows to listeners. Each public method runs inside WithDataContextAsync
 * from the base data accessor, clones the given row into the context and submits it. New rows get
 * negative, decreasing ValuesSeq numbers from a shared helper. Rows inserted by meter setup and
 * change are published as a data changed event on a background task, and the reader skips the MC
 * change rows that ChangeMeter writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Utility;
using Prism.Events;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
	using System.Collections.Generic;
	using System.Linq;

	public class MeasurementHandler : DataAccessor<AppsDataContext>, IMeasurementsHandler
	{
		readonly IAppsDataContextProvider _dbContext;
		readonly ILogger _logger;
		readonly ISyncController _syncController;
		readonly IPerfLogger _perfLogger;
		readonly IAppPermissions _permissions;
		readonly IUser _userInfo;
		readonly IEventAggregator _eventAggregator;



		public MeasurementHandler(IAppsDataContextProvider db, ILogger logger, IPerfLogger perfLogger,
			ISyncController syncController,
			IAppPermissions permissions, IUser userInfo, IEventAggregator eventAggregator)
			: base(db, logger, perfLogger)
		{
			this._dbContext = db;
			this._logger = logger;
			this._perfLogger = perfLogger;
			this._syncController = syncController;
			this._permissions = permissions;
			this._userInfo = userInfo;
			this._eventAggregator = eventAggregator;
		}



		public async Task<bool> UpdateClientPreliminaryReading(MobileObjectMeasurementRow measurementRow, double? preliminaryMeasuredValue)
		{
			return await WithDataContextAsync(ctx =>
			{
				// A null value writes nothing and returns false; otherwise a clone of the row is
				// attached, given the new MeasuredValue and submitted. No data changed event is
				// raised here.
				if (preliminaryMeasuredValue.HasValue)
				{
					var measurement = ctx.CloneRow(measurementRow, true);
					ctx.MobileObjectMeasurements.Attach(measurement);
					measurement.MeasuredValue = preliminaryMeasuredValue;
					ctx.SubmitChanges(false);
					return true;
				}

				return false;
			}, "UpdateClientPreliminaryReading");
		}

		public async Task<bool> SetupNewMeter(MobileObjectMeasurementRow measurement, string meterId)
		{
			// The caller's own row is marked as a meter setup before any database work and stays
			// so after the call.
			measurement.MeasurementType = MeasurementType.MeterSetup;
			measurement.HandlerMethod = "METER_SETUP_OR_CHANGE";

			return await WithDataContextAsync(ctx =>
			{
				var changedRows = new HashSet<RowBase>();

				//Function call for the measurement of Meter setup
				MobileObjectMeasurementRow meterSetup = ctx.CloneRow(measurement, true);
				// The new row takes the next negative sequence, e.g. -1 in an empty table or -6
				// when the lowest existing ValuesSeq is -5.
				meterSetup.ValuesSeq = GetNextWorkOrderMeasurementValueSeq(ctx);
				meterSetup.MeterId = meterId;
				meterSetup.Remark = "MS";

				meterSetup.HandlerMethod = "METER_SETUP_OR_CHANGE";
				ctx.MobileObjectMeasurements.InsertOnSubmit(meterSetup);
				changedRows.Add(meterSetup);



				ctx.SubmitChanges(true);
				this.FireDataChangeEvent(changedRows);
				return true;
			}, "SetupNewMeter");
		}

		public async Task<bool> ChangeMeter(MobileObjectMeasurementRow meterChangeRow, string oldMeterId, double? oldMeterFlipValue, double? oldMeterLastReading, double? newMeterReading, double? calculatedMeasuredValue)
		{
			meterChangeRow.MeasurementType = MeasurementType.MeterSetup;
			meterChangeRow.HandlerMethod = "METER_SETUP_OR_CHANGE";

			return await WithDataContextAsync(ctx =>
			{
				// One sequence serves three rows: with nextSeq -4 the change row gets -4, the
				// before row -5 and the after row -6, all below existing rows.
				var nextSeq = GetNextWorkOrderMeasurementValueSeq(ctx);

				meterChangeRow.ValuesSeq = nextSeq;
				// The change row records the old meter's last reading and is tagged MC, which
				// GetUpdatedMeasurementItems uses to leave it out; the before and after rows
				// replace MC with the default remark.
				meterChangeRow.MeasuredValue = oldMeterLastReading;
				meterChangeRow.Remark = "MC";

				//Make a clone of the measurement for the active work order
				var measurement = ctx.CloneRow(meterChangeRow, true);

				ctx.MobileObjectMeasurements.InsertOnSubmit(measurement);
				// This row is submitted on its own and is not added to changedRows, so the event
				// reports only the before and after rows.
				ctx.SubmitChanges(true);

				var changedRows = new HashSet<RowBase>();

				MobileObjectMeasurementRow meterChangeBefore = ctx.CloneRow(meterChangeRow, true);
				ctx.MobileObjectMeasurements.InsertOnSubmit(meterChangeBefore);
				meterChangeBefore.ValuesSeq = nextSeq - 1;
				meterChangeBefore.MeasurementType = MeasurementType.MeterChangeBefore;
				meterChangeBefore.MeasuredValue = calculatedMeasuredValue;
				meterChangeBefore.MeasurementNote = null;
				meterChangeBefore.MeterFlipValue = oldMeterFlipValue;
				meterChangeBefore.MeterId = oldMeterId;
				meterChangeBefore.RecordedValue = oldMeterLastReading;
				meterChangeBefore.Remark = GetRemarkDefault();
				changedRows.Add(meterChangeBefore);

				MobileObjectMeasurementRow meterChangeAfter = ctx.CloneRow(meterChangeRow, true);
				ctx.MobileObjectMeasurements.InsertOnSubmit(meterChangeAfter);
				meterChangeAfter.ValuesSeq = nextSeq - 2;
				meterChangeAfter.MeasurementType = MeasurementType.MeterChangeAfter;
				meterChangeAfter.MeasuredValue = calculatedMeasuredValue;
				meterChangeAfter.MeterId = meterChangeRow.MeterId;
				// One second is added to the change row's date, so the after reading is dated
				// later than it.
				meterChangeAfter.RegDate = meterChangeRow.RegDate + TimeSpan.FromSeconds(1);
				meterChangeAfter.RecordedValue = newMeterReading;
				meterChangeAfter.Remark = GetRemarkDefault();
				changedRows.Add(meterChangeAfter);

				ctx.SubmitChanges(false);

				FireDataChangeEvent(changedRows);

				return true;
			}, "ChangeMeter");
		}

		public async Task<IEnumerable<MeasurementItem>> GetUpdatedMeasurementItems(string contract, string mchCode, string defaultTestPointId, double? defaultValueSeq)
		{
			var measurementItems = new List<MeasurementItem>();

			return await WithDataContextAsync(ctx =>
			{
				var equipmentObject = ctx.EquipmentObjects.FirstOrDefault(x =>
					x.Contract == contract &&
					x.MchCode == mchCode);

				if (equipmentObject != null)
				{
					// Measurements are matched on the found object's contract and mch code; when
					// no object matches, the list comes back empty.
					var measurements = ctx.MobileObjectMeasurements.Where(a => a.Contract == equipmentObject.Contract && a.MchCode == equipmentObject.MchCode).ToArray();

					if (measurements != null)
					{
						foreach (MobileObjectMeasurementRow measure in measurements)
						{
							if (measure.Remark == "MC") continue;

							var equipmentObjectParent =
								ctx.EquipmentObjects.FirstOrDefault(x =>
									x.Contract == measure.Contract &&
									x.MchCode == measure.MchCode);

							measurementItems.Add(new MeasurementItem(measure, equipmentObjectParent));
						}
					}
				}

				return measurementItems;
			}, "GetUpdatedMeasurementItems");
		}

		/// <summary>
		/// Finds the lowest ValuesSeq. If it is negative, one less is returned (lowest -3 gives
		/// -4); if it is zero or positive, or the table is empty, -1 is returned, so the result is
		/// always negative and below every existing sequence.
		/// </summary>
		static long GetNextWorkOrderMeasurementValueSeq(AppsDataContext ctx)
		{
			var measurement = ctx.MobileObjectMeasurements.OrderBy(x => x.ValuesSeq).FirstOrDefault();

			if (measurement != null)
			{
				if (measurement.ValuesSeq >= 0)
					return -1;

				return measurement.ValuesSeq - 1;
			}

			return -1;
		}

		/// <summary>
		/// Builds the localised default text, a space and the user ID, using the localised unknown
		/// ID text when the user ID is null.
		/// </summary>
		private string GetRemarkDefault()
		{
			var sb = new StringBuilder();
			sb.Append(Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.RemarkDefault);
			sb.Append(" ");
			sb.Append(_userInfo.UserId ?? Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.UnknownID);
			return sb.ToString();
		}

		private void FireDataChangeEvent(HashSet<RowBase> rows)
		{
			// There is no reason to fire an event if there were no rows changed.
			if (this._eventAggregator != null && rows.Any())
			{
				// The meta model is read on the calling thread; building the args and publishing
				// run on a task the caller does not wait for.
				var metaModel = this._dbContext.GetMetaModel();
				// Start a task so we dont wait for external consumers to process change event
				#pragma warning disable Async
				Task.Run(() =>
				{
					try
					{
						DataChangedEventArgs args = DataChangedEventArgs.FromRows(metaModel, rows, "User");
						this._eventAggregator.GetEvent<DataChangedEvent>().Publish(args);
					}
					catch (Exception ex)
					{
						// A failure while building or publishing is logged as a user error when a
						// logger exists and never reaches the caller.
						if (this._logger != null)
						{
							this._logger.HandleException(ExceptionType.USER_ERROR, ex);
						}
					}
				});
				#pragma warning restore Async
			}

		}
	}

	public class MeasurementItem
	{
		public MobileObjectMeasurementRow Measurement { get; private set; }
		public EquipmentObjectRow EquipmentObject { get; private set; }

		public MeasurementItem(MobileObjectMeasurementRow measure, EquipmentObjectRow equipmentObject)
		{
			Measurement = measure;
			EquipmentObject = equipmentObject;
		}
	}

}
