/*
 * Drives a form for setting up a new measurement meter or replacing an old one. The constructor
 * stores its handlers and calls SetupForm, and OnSetupForm lays out the new-meter fields and the
 * old-meter fields. InitializeData must then supply the measurement row, the latest measurement
 * summary and the old meter: it picks Setup or Change from OldMeterId, shows or hides the
 * old-meter fields and begins tracking edits. OnValidate checks the fields. OnSaveChangesAsync
 * then either sets up the meter or computes the carried-over values and hands a meter change to
 * the measurements handler.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.Metadata.Attributes;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Model;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.WoActions
{
   [Client]
   public class MeasurementMeterSetupChangeFormData : FormData
   {
      /// <summary>
      /// Setup is chosen when no old meter id is known; Change means an old meter is being replaced
      /// and needs an end reading.
      /// </summary>
      public enum MeterOperation
      {
         Setup,
         Change
      }

      private const string MeasurementMeterSetupFormName = "MeasurementMeterSetup";
      private const string OldMeterHeaderFieldId = "OldMeterHeader";
      private const string NewMeterHeaderFieldId = "NewMeterHeader";

      private readonly IDataHandler _data;
      private readonly IUiController _uiController;
      private readonly IUpdateHandler _updateHandler;
      private readonly IMeasurementsHandler _measurementsHandler;
      private readonly IUser _userInfo;
      private readonly IUiMetaModel _uiMetaModel;
      private Field _newMeterHeaderField;
      private Field _setupDateField;
      private Field _meterIdField;
      private Field _meterFlipValueField;
      private Field _noteField;
      private Field _oldMeterHeaderField;
      private Field _oldMeterIdField, _endValueField;
      private Field _recordedValueField;
      private MeasurementSummary _lastestMeasurementSummary;
      private MobileObjectMeasurementRow _oldMeter;
      private string _oldMeterId;

      public MeterOperation Operation { get; private set; }

      /// <summary>
      /// Like the other notifying properties here, the setter raises PropertyChanged only when the
      /// value actually differs.
      /// </summary>
      public string OldMeterId
      {
         get { return _oldMeterId; }
         set
         {
            if (_oldMeterId != value)
            {
               _oldMeterId = value;
               OnPropertyChanged(() => OldMeterId);
            }
         }
      }

      private string _formTitleText = Localisation.Properties.Resources.MeasurementDetails;
      public string FormTitleText
      {
         get { return _formTitleText; }
         set
         {
            if (_formTitleText != value)
            {
               _formTitleText = value;
               OnPropertyChanged(() => FormTitleText);
            }
         }
      }

      private MobileObjectMeasurementRow _measurement;
      public MobileObjectMeasurementRow Measurement
      {
         get { return _measurement; }
         set
         {
            if (_measurement != value)
            {
               _measurement = value;
               OnPropertyChanged(() => Measurement);
            }
         }
      }

      private double? _endValue;
      public double? EndValue
      {
         get { return _endValue; }
         set
         {
            if (_endValue != value)
            {
               _endValue = value;
               OnPropertyChanged(() => EndValue);
            }
         }
      }

      /// <summary>
      /// Copied from Measurement.MeterId at the start of each save, so it reflects the id that was
      /// last submitted.
      /// </summary>
      public string NewMeterId { get; private set; }

      public MeasurementMeterSetupChangeFormData(IDataHandler data, IUiController uiController, IUpdateHandler updateHandler, IMeasurementsHandler measurementsUpdateHandler, IUser userInfo, IUiMetaModel uiMetaModel)
      {
         _data = data;
         _uiController = uiController;
         _updateHandler = updateHandler;
         _userInfo = userInfo;
         _measurementsHandler = measurementsUpdateHandler;
         _uiMetaModel = uiMetaModel;
         SetupForm();
      }

      protected override Form OnSetupForm()
      {
         // Measurement's own row fields are added first, and the header and extra fields are added
         // afterwards, so GetField can look the row fields up by path.
         var builder = _uiController.CreateFormBuilder(this, MeasurementMeterSetupFormName);
         builder.AddRowFields(x => x.Measurement);
         _newMeterHeaderField = builder.AddHeaderField(NewMeterHeaderFieldId, Localisation.Properties.Resources.NewMeter);
         _setupDateField = builder.GetField(builder.Path(x => x.Measurement.RegDate));
         _meterIdField = builder.GetField(builder.Path(x => x.Measurement.MeterId));
         _meterIdField.IsRequired = true;
         _recordedValueField = builder.GetField(builder.Path(x => x.Measurement.RecordedValue));
         _recordedValueField.Name = Localisation.Properties.Resources.StartValue;
         _recordedValueField.IsRequired = true;
         _meterFlipValueField = builder.GetField(builder.Path(x => x.Measurement.MeterFlipValue));
         // The flip-value label comes from the metadata of EquipmentObjectParamRow, not from a
         // resource; First throws if that table has no member with this name.
         _meterFlipValueField.Name = _uiMetaModel.GetTable(typeof(EquipmentObjectParamRow)).DataMembers.First(x => x.Name == nameof(Measurement.MeterFlipValue)).DisplayName;
         _noteField = builder.GetField(builder.Path(x => x.Measurement.MeasurementNote));
         _noteField.Name = Localisation.Properties.Resources.Note;
         _oldMeterHeaderField = builder.AddHeaderField(OldMeterHeaderFieldId, Localisation.Properties.Resources.OldMeter);
         _oldMeterIdField = builder.AddField(x => x.OldMeterId);
         _oldMeterIdField.IsRequired = true;
         _endValueField = builder.AddField(x => x.EndValue);
         _endValueField.Name = Localisation.Properties.Resources.EndValue;
         _endValueField.IsRequired = true;

         // Each inner array is one layout row, so the fields stack one per line: new-meter block
         // first, old-meter block last.
         builder.SetLayout(new[] {
            new[] { _newMeterHeaderField.Id },
            new[] { builder.Path(x => x.Measurement.RegDate) },
            new[] { builder.Path(x => x.Measurement.MeterId) },
            new[] { builder.Path(x => x.Measurement.RecordedValue) },
            new[] { builder.Path(x => x.Measurement.MeterFlipValue) },
            new[] { builder.Path(x => x.Measurement.MeasurementNote) },
            new[] { _oldMeterHeaderField.Id },
            new[] { _oldMeterIdField.Id },
            new[] { _endValueField.Id }
         });

         builder.Form.IsDesignerAllowed = false;
         return builder.Form;
      }

      public void InitializeData(MobileObjectMeasurementRow measurement, MeasurementSummary lastestMeasurement, MobileObjectMeasurementRow oldMeter)
      {
         // Detaching from the previous row before replacing it keeps edits to an earlier
         // measurement from marking this form as changed.
         if (Measurement != null) Measurement.PropertyChanged -= Measurement_PropertyChanged;

         Form.ClearValidation();
         HasChanges = false;
         Measurement = measurement;
         _lastestMeasurementSummary = lastestMeasurement;
         _oldMeter = oldMeter;
         // When oldMeter is null, OldMeterId keeps whatever value it already holds, and that value
         // decides the operation below.
         if (oldMeter != null)
         {
            OldMeterId = oldMeter.MeterId;
         }
         Operation = string.IsNullOrEmpty(OldMeterId) ? MeterOperation.Setup : MeterOperation.Change;
         UpdateFormTitleText(Operation);

         SetFieldVisibility(Operation);

         // Subscribing only after all assignments means that only edits made after initialization
         // set HasChanges.
         if (Measurement != null) Measurement.PropertyChanged += Measurement_PropertyChanged;
      }

      private void SetFieldVisibility(MeterOperation setupOrChange)
      {
         // One chained assignment keeps the old-meter header, id and end-value fields visible
         // together, and only for Change.
         _oldMeterHeaderField.IsVisible = _endValueField.IsVisible = _oldMeterIdField.IsVisible = setupOrChange == MeterOperation.Change;
      }

      private void Measurement_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         HasChanges = true;
      }

      /// <summary>
      /// Pending updates held by the update handler are discarded before the base cancel runs, and
      /// validation marks and the changed flag are reset.
      /// </summary>
      protected override Task OnCancelChangesAsync()
      {
         Form.ClearValidation();
         _updateHandler.ForgetChanges();
         HasChanges = false;
         return base.OnCancelChangesAsync();
      }

      protected override async Task OnSaveChangesAsync()
      {
         // A new row receives its ValuesSeq from the data handler before it is submitted; an
         // existing row keeps its own.
         if (Measurement.IsNew()) Measurement.ValuesSeq = await _data.GetNextWorkOrderMeasurementValueSeq();

         bool success;
         NewMeterId = Measurement.MeterId;
         if (Operation == MeterOperation.Setup)
         {
            success = await _measurementsHandler.SetupNewMeter(Measurement, NewMeterId);
         }
         else
         {
            // EndValue.Value throws when EndValue is null; OnValidate requires it for Change, so
            // validation must pass before this path runs.
            var oldMeterLastReading = EndValue.Value;
            var newMeterReading = Measurement.RecordedValue;
            // In a change, the row's MeasuredValue carries the old meter's final reading, and
            // RecordedValue stays the new meter's start value.
            Measurement.MeasuredValue = oldMeterLastReading;
            var latestMeterFlipValue = await GetLatestMeterFlipValueAsync(_lastestMeasurementSummary);
            double? measuredValue = GetMeasuredValue();
            success = await _measurementsHandler.ChangeMeter(Measurement, OldMeterId, latestMeterFlipValue, oldMeterLastReading, newMeterReading, measuredValue);
         }

         // HasChanges is cleared only when the handler reports success, so a failed save leaves
         // the form marked as changed.
         if (success)
         {
            HasChanges = false;
         }
      }

      /// <summary>
      /// Computes the measured value carried past the old meter. With a latest summary, the value
      /// is the latest MeasuredValue plus the rise from the latest recorded reading to the end
      /// value. For example, latest recorded 900, latest measured 1500 and end 950 give 1500 + 50 =
      /// 1550. The result stays null when there is no latest recorded reading or when it is not
      /// below the end value. Without a summary but with an old meter, it starts at 0.
      /// </summary>
      private double? GetMeasuredValue()
      {
         double? measuredValue = null;
         if (_lastestMeasurementSummary != null)
         {
            var latestRecordedValue = _lastestMeasurementSummary.Measurement.RecordedValue;
            var latestMeasuredValue = _lastestMeasurementSummary.Measurement.MeasuredValue;
            var newMeterLastReading = Measurement.RecordedValue;
            var endValue = EndValue.Value;
            // The strict comparison means an end value equal to the latest reading yields null
            // rather than adding zero.
            if (latestRecordedValue != null && latestRecordedValue < endValue)
            {
               double measureDiff = Math.Abs(endValue - latestRecordedValue.Value);
               measuredValue = latestMeasuredValue + measureDiff;
            }
         }
         else if (_oldMeter != null)
         {
            measuredValue = 0;
         }

         return measuredValue;
      }

      /// <summary>
      /// Looks for a flip value in order of precedence: the equipment parameter's value, then the
      /// measurement's own value, then the previous measurement's value, and the first that is not
      /// null wins. Without a parameter code, no lookup is made and the result is null.
      /// </summary>
      private async Task<double?> GetLatestMeterFlipValueAsync(MeasurementSummary lastMeasurement)
      {
         EquipmentObjectParamRow obj = null;
         if (lastMeasurement != null)
         {
            var parameterCode = lastMeasurement.Measurement.ParameterCode;
            var testPntSeq = lastMeasurement.Measurement.TestPntSeq;
            var valuesSeq = lastMeasurement.Measurement.ValuesSeq;
            var measurementData = parameterCode == null ? null : await _data.GetMeasurementData(parameterCode, testPntSeq, valuesSeq);
            if (measurementData != null)
            {
               obj = measurementData.ObjParameter;
               if (obj.MeterFlipValue != null)
               {
                  return obj.MeterFlipValue;
               }

               if (measurementData.Measurement != null)
               {
                  if (measurementData.Measurement.MeterFlipValue != null)
                  {
                     return measurementData.Measurement.MeterFlipValue;
                  }
               }

               if (measurementData.PreviousMeasurement != null)
               {
                  if (measurementData.PreviousMeasurement.MeterFlipValue != null)
                  {
                     return measurementData.PreviousMeasurement.MeterFlipValue;
                  }
               }
            }
         }
         else if (!string.IsNullOrEmpty(OldMeterId))
         {
            //no measurements found for old meter, use old meter's flip value. this could be the first measurement we record on this meter. 
            return _oldMeter?.MeterFlipValue;
         }

         return null;
      }

      /// <summary>
      /// Every failing check marks its field and requests focus, so the focus request made last
      /// comes from the last failing check in this order.
      /// </summary>
      protected override bool OnValidate()
      {
         Form.ClearValidation();
         var isValid = base.OnValidate();
         if (Measurement.RecordedValue == null)
         {
            Form.SetFieldInvalid(_recordedValueField, Localisation.Properties.Resources.StartValueRequired);
            Form.FocusOnField(_recordedValueField);
            isValid = false;
         }
         if (Measurement.RegDate == null)
         {
            Form.SetFieldInvalid(_setupDateField, Localisation.Properties.Resources.RegistrationDateRequired);
            Form.FocusOnField(_setupDateField);
            isValid = false;
         }
         if (string.IsNullOrEmpty(Measurement.MeterId))
         {
            Form.SetFieldInvalid(_meterIdField, Localisation.Properties.Resources.MeterIdRequired);
            Form.FocusOnField(_meterIdField);
            isValid = false;
         }
         // The lifted comparison is false when either side is null, so a missing flip value skips
         // this check. For example, a start value of 1200 with a flip value of 1000 fails it.
         if (Measurement.RecordedValue > Measurement.MeterFlipValue)
         {
            Form.SetFieldInvalid(_meterFlipValueField, Localisation.Properties.Resources.NewMeasurementValueIsGreaterThanFlipValue);
            Form.FocusOnField(_meterFlipValueField);
            isValid = false;
         }

         // End-value and date checks against the latest measurement apply only to a meter change.
         if (Operation == MeterOperation.Change)
         {
            if (EndValue == null)
            {
               Form.SetFieldInvalid(_endValueField, Localisation.Properties.Resources.EndValueRequired);
               Form.FocusOnField(_endValueField);
               isValid = false;
            }
            else if (_lastestMeasurementSummary?.Measurement != null && EndValue < _lastestMeasurementSummary.Measurement.RecordedValue)
            {
               Form.SetFieldInvalid(_endValueField, Localisation.Properties.Resources.EndValueCannotBeLessThanLatest);
               Form.FocusOnField(_endValueField);
               isValid = false;
            }

            // A null registration date on either side makes this comparison false, so only a known
            // earlier date is rejected here.
            if (_lastestMeasurementSummary?.Measurement != null && Measurement.RegDate < _lastestMeasurementSummary.Measurement.RegDate)
            {
               Form.SetFieldInvalid(_setupDateField, Localisation.Properties.Resources.SetupDateCannotBeEarlierThanLatestValue);
               Form.FocusOnField(_setupDateField);
               isValid = false;
            }
         }

         return isValid;
      }

      /// <summary>
      /// The title follows the operation chosen in InitializeData, and it is set through
      /// FormTitleText so that bound views are notified.
      /// </summary>
      private void UpdateFormTitleText(MeterOperation operation)
      {
         if (operation == MeterOperation.Setup)
         {
            FormTitleText = Localisation.Properties.Resources.MeterSetup;
         }
         else
         {
            FormTitleText = Localisation.Properties.Resources.MeterChange;
         }
      }
   }
}
