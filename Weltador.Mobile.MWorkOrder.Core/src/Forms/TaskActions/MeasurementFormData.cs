/*
 * Runs a form for one measurement reading on an equipment object's parameter and test point: it
 * loads a new or existing reading, decides what may be edited, validates the reading, works out
 * its type and total on save, and can mark it incorrect. LoadNewMeasurementAsync or
 * LoadExistingMeasurementAsync fetches the rows through IDataHandler and hands them to
 * InitializeMeasurement. That method resets change tracking, recomputes form and field states,
 * then attaches the reading to IUpdateHandler and watches it for edits. The type and total
 * calculations read _filteredMeasurements, the parameter's reading history. That history must be
 * supplied through SetCurrentMeasurementData after a load has set Parameter, because both
 * overloads store null while Parameter is null. A save assigns the sequence number, finds the
 * meter flip value, sets the type and the measured or preliminary value, submits, publishes
 * MeasurementSavedEvent and reloads with the arguments kept in _oldLoadingParam.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
    using Localisation.Properties;
    using Data;
    using Data.Enumerations;
    using Data.Interfaces;
    using Data.Models;

    using Events.Events;

    using Interfaces;
    using WelriVio.UI;
    using WelriVio.UI.Fields;
    using WelriVio.UI.Forms;
    using WelriVio.Framework.UI;
    using WelriVio.Framework.Data;
    using Services;
    using Summaries;
    using Data.NavParams;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using WelriVio.Data;

    public partial class MeasurementFormData : FormData
    {
        /// <summary>
        /// Holds the arguments of the last public load call so ReloadAsync can repeat it. The
        /// second constructor leaves ParameterCode null, which ReloadAsync reads as an existing
        /// reading to be fetched again by sequence. The default value, before any load, also has a
        /// null ParameterCode.
        /// </summary>
        private struct ObjParam
        {
            public long TestPntSeq { get; set; }
            public string ParameterCode { get; set; }
            public string MeterId { get; set; }
            public long ValueSeq { get; set; }

            public ObjParam(string parameterCode, long testPntSeq, long valueSeq, string meterId)
                : this()
            {
                ParameterCode = parameterCode;
                TestPntSeq = testPntSeq;
                MeterId = meterId;
                ValueSeq = valueSeq;
            }
            public ObjParam(long testPntSeq, long valueSeq, string meterId)
                : this()
            {
                ParameterCode = null;
                MeterId = meterId;
                ValueSeq = valueSeq;
                TestPntSeq = testPntSeq;
            }
        }
        #region Consts
        private const string MeasurementDetailFormName = "TaskMeasurements";
        /// <summary>
        /// Id of the header field that separates the current reading's rows from the previous
        /// reading's rows in the layout.
        /// </summary>
        private const string PreviousMeasurementHeaderFieldId = "PreviousMeasurementHeader";
        #endregion Consts

        #region Fields
        private readonly IDataHandler _data;

        private readonly IUiController _uiController;
        private readonly IUpdateHandler _updateHandler;
        private readonly IUser _userInfo;
        private readonly IMeasurementNotePopup _measurementNotePopup;
        private readonly IAppPermissions _permissions;
        private readonly IToastService _toastService;
        private readonly IAppNavigationService _navigation;
        /// <summary>
        /// Publishes MeasurementSavedEvent after a successful submit.
        /// </summary>
        private readonly Prism.Events.IEventAggregator _eventAggregator;
        /// <summary>
        /// Written only by the two public load methods and not by the inner loaders, so every
        /// reload points back at the reading first requested.
        /// </summary>
        private ObjParam _oldLoadingParam;
        private EditingControlState _measurementDetailState;
        /// <summary>
        /// Starts as the generic details title; UpdateFormTitleText replaces it from the
        /// constructor on.
        /// </summary>
        private string _formTitleText = Resources.MeasurementDetails;
        /// <summary>
        /// Built once in the constructor and preset as the remark on every new reading.
        /// </summary>
        private string _defaultRemark;
        /// <summary>
        /// History of readings for the loaded parameter, set by SetCurrentMeasurementData and null
        /// until then; most calculations below treat null as no history.
        /// </summary>
        private List<MeasurementSummary> _filteredMeasurements;

        /// <summary>
        /// Fields of the previous-reading row, shown or hidden together by UpdateFieldStates.
        /// </summary>
        private IEnumerable<Field> _previousMeasurementFields;

        /// <summary>
        /// Field handles captured in OnSetupForm. UpdateFieldStates changes visibility and
        /// read-only state through them, and validation reads the flip value field's name.
        /// </summary>
        private Field _measurementRegDataField;
        private Field _pmHeader;
        private Field _prevMeasureValueField;
        private Field _prevMeasureRegDateField;
        private Field _prevMeasureTypeField;
        private Field _prevMeasurementNoteField;
        private Field _measurementTypeField;
        private Field _meterFlipValueField;

        private bool _canCreateNew;
        private bool _showMarkAsIncorrect;

        private MobileObjectMeasurementRow _measurement;
        private MobileObjectMeasurementRow _previousMeasurement;
        private EquipmentObjectRow _equipmentObj;
        private EquipmentObjectTestPntRow _objTestPoint;
        private EquipmentObjectParamRow _objParameter;
        private MeasurementParameterRow _parameter;

        /// <summary>
        /// Set on each load. For an existing reading it comes from the data layer; a new reading is
        /// loaded with true and an empty form with false.
        /// </summary>
        private bool _isLatestMeasurement;
        private WorkTask _relatedWorkTask;
        #endregion Fields

        #region Properties

        public IMeasurementNotePopup MeasurementNotePopup
        {
            get { return _measurementNotePopup; }
        }

        /// <summary>
        /// A null Parameter makes the comparison true, so the permission alone decides. A parameter
        /// whose meter id is required at execution always turns meter setup off.
        /// </summary>
        public bool CanSetupEditMeter
        {
            get
            {
                return _permissions.CanManageSetupChangeMeter()
               && (Parameter?.MeterIdRequired != MeterIdRequired.Execution);
            }
        }

        /// <summary>
        /// Needs all three: the permission, an accumulated parameter, and a meter id that is not
        /// required at execution. A null Parameter fails the type check and gives false.
        /// </summary>
        public bool CanChangeMeterRollover
        {
            get
            {
                return _permissions.CanManageMeterRolloverValue()
                    && Parameter?.MeasurementParamType == MeasurementParamType.Accumulated
                    && Parameter?.MeterIdRequired != MeterIdRequired.Execution;
            }
        }

        public bool CanCreateNew
        {
            get { return _canCreateNew; }
            set
            {
                if (_canCreateNew != value)
                {
                    _canCreateNew = value;
                    OnPropertyChanged(() => CanCreateNew);
                }
            }
        }

        /// <summary>
        /// Gates MarkAsIncorrectMeasurement, which returns false while this is off.
        /// </summary>
        public bool ShowMarkAsIncorrect
        {
            get { return _showMarkAsIncorrect; }
            set
            {
                if (_showMarkAsIncorrect != value)
                {
                    _showMarkAsIncorrect = value;
                    OnPropertyChanged(() => ShowMarkAsIncorrect);
                }
            }
        }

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

        public MobileObjectMeasurementRow PreviousMeasurement
        {
            get { return _previousMeasurement; }
            set
            {
                if (_previousMeasurement != value)
                {
                    _previousMeasurement = value;
                    OnPropertyChanged(() => PreviousMeasurement);
                }
            }
        }

        public EquipmentObjectRow EquipmentObj
        {
            get { return _equipmentObj; }
            set
            {
                if (_equipmentObj != value)
                {
                    _equipmentObj = value;
                    OnPropertyChanged(() => EquipmentObj);
                }
            }
        }

        public EquipmentObjectTestPntRow ObjTestPoint
        {
            get { return _objTestPoint; }
            set
            {
                if (_objTestPoint != value)
                {
                    _objTestPoint = value;
                    OnPropertyChanged(() => ObjTestPoint);
                }
            }
        }

        public EquipmentObjectParamRow ObjParameter
        {
            get { return _objParameter; }
            set
            {
                if (_objParameter != value)
                {
                    _objParameter = value;
                    OnPropertyChanged(() => ObjParameter);
                }
            }
        }

        public MeasurementParameterRow Parameter
        {
            get { return _parameter; }
            set
            {
                if (_parameter != value)
                {
                    _parameter = value;
                    OnPropertyChanged(() => Parameter);
                }
            }
        }

        /// <summary>
        /// Meter id for the loaded parameter, set on every load and by SetOnMeterSetupMeterId. New
        /// readings copy it as their MeterId, SetMeasurementType fills it in after a stop-user
        /// reading, and validation requires it when the meter id is required at execution.
        /// </summary>
        public String ParameterMeterId { get; private set; }

        /// <summary>
        /// Allows an existing reading to be edited in UpdateFormState, and shows the
        /// previous-reading fields in UpdateFieldStates.
        /// </summary>
        public bool IsLatestMeasurement
        {
            get { return _isLatestMeasurement; }
            set
            {
                if (_isLatestMeasurement != value)
                {
                    _isLatestMeasurement = value;
                    OnPropertyChanged(() => IsLatestMeasurement);
                }
            }
        }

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

        /// <summary>
        /// Each change also refreshes FormTitleText, so the title follows Adding, Viewing and
        /// Editing without a separate call.
        /// </summary>
        public EditingControlState MeasurementDetailState
        {
            get { return _measurementDetailState; }
            set
            {
                if (_measurementDetailState != value)
                {
                    _measurementDetailState = value;
                    OnPropertyChanged(() => MeasurementDetailState);
                    UpdateFormTitleText();
                }
            }
        }

        /// <summary>
        /// Setting the task after a load recomputes edit rights at once: a task that is neither
        /// working nor assigned makes an existing reading read-only, and a task that is not working
        /// stops new readings.
        /// </summary>
        public WorkTask RelatedWorkTask
        {
            get { return _relatedWorkTask; }
            set
            {
                if (_relatedWorkTask != value)
                {
                    _relatedWorkTask = value;
                    OnPropertyChanged(() => RelatedWorkTask);
                    UpdateFormState();
                }
            }
        }

        /// <summary>
        /// Total computed on save for an accumulated, automatically generated reading. It is reset
        /// to null at the start of each save and is never written into the reading row.
        /// </summary>
        public double? PreliminaryMeasuredValue { get; private set; }

        #endregion

        #region Commands

        public Command MarkAsIncorrectCommand { get; private set; }

        public Command MeterSetupEditCommand { get; private set; }

        public Command ChangeMeterRolloverCommand { get; private set; }

        #endregion Commands

        #region Constructors
        /// <summary>
        /// SetupRemarkDefault needs _userInfo, so it follows the assignments; SetupForm runs last,
        /// after the commands are created.
        /// </summary>
        public MeasurementFormData(IDataHandler data, IUiController uiController, IAppNavigationService navigation, IToastService toast, IUpdateHandler updateHandler, IUser userInfo, IMeasurementNotePopup measurementNotePopup, IAppPermissions permissions, Prism.Events.IEventAggregator eventAggregator)
        {
            _data = data;
            _uiController = uiController;
            _updateHandler = updateHandler;
            _userInfo = userInfo;
            _measurementNotePopup = measurementNotePopup;
            _permissions = permissions;
            _navigation = navigation;
            _toastService = toast;
            _eventAggregator = eventAggregator;
            SetupRemarkDefault();
            UpdateFormTitleText();
            MarkAsIncorrectCommand = Command.FromAsyncMethod(MarkAsIncorrectMeasurement);
            MeterSetupEditCommand = Command.FromMethod(OnMeterSetupEditCommand);
            ChangeMeterRolloverCommand = Command.FromMethod(OnChangeMeterRolloverCommand);
            SetupForm();
        }

        /// <summary>
        /// Nothing executes the form's two meter commands: the meter setup and rollover dialogs
        /// need the platform's wizard, so the phone's new-reading tab and the UWP measurement view
        /// open them with buttons and commands of their own.
        /// </summary>
        private void OnMeterSetupEditCommand()
        {
        }

        private void OnChangeMeterRolloverCommand()
        {
        }

        /// <summary>
        /// Joins the remark resource and the user id with a space; a null user id is replaced by
        /// the unknown-id resource.
        /// </summary>
        private void SetupRemarkDefault()
        {
            var stc = new StringBuilder();
            stc.Append(Resources.RemarkDefault);
            stc.Append(" ");
            stc.Append(_userInfo.UserId ?? Resources.UnknownID);
            _defaultRemark = stc.ToString();
        }

        #endregion Constructors
        /// <summary>
        /// Measurement fields are added as editable and every other row as read-only. Selected
        /// fields are then made read-only, renamed or relabelled, and SetLayout fixes the order,
        /// with the previous reading's rows below the header field.
        /// </summary>
        protected override Form OnSetupForm()

        {
            var builder = _uiController.CreateFormBuilder<MeasurementFormData>(this, MeasurementDetailFormName);

            builder.AddRowFields(x => x.Measurement, true, Resources.MeasurementDetails);
            // The returned fields are kept so the whole previous-reading block can be hidden at
            // once.
            _previousMeasurementFields =
                builder.AddRowReadOnlyFields(x => x.PreviousMeasurement, false,
                    Resources.PreviousMeasurement);
            builder.AddRowReadOnlyFields(x => x.Parameter, false);
            builder.AddRowReadOnlyFields(x => x.EquipmentObj, false);
            builder.AddRowReadOnlyFields(x => x.ObjParameter, false);
            builder.AddRowReadOnlyFields(x => x.ObjTestPoint, false);
            _pmHeader =
                builder.AddHeaderField(
                    PreviousMeasurementHeaderFieldId,
                    Resources.LastMeasurement);

            // The reading's flip value is shown read-only but takes the name of the object
            // parameter's flip value field; that name also appears in the over-flip validation
            // message.
            _meterFlipValueField = builder.GetField(builder.Path(x => x.Measurement.MeterFlipValue));
            _meterFlipValueField.IsReadOnly = true;
            _meterFlipValueField.Name = builder.GetField(builder.Path(x => x.ObjParameter.MeterFlipValue)).Name;

            // Meter id and remark are shown but not typed in: the meter id comes from
            // ParameterMeterId and the remark from the default remark.
            builder.GetField(builder.Path(x => x.Measurement.MeterId)).IsReadOnly = true;
            _measurementRegDataField = builder.GetField(builder.Path(x => x.Measurement.RegDate));
            builder.GetField(builder.Path(x => x.Measurement.Remark)).IsReadOnly = true;

            // The recorded value field is cast to DoubleField and marked signed.
            var measuramentRecordReadingField = builder.GetField(builder.Path(x => x.Measurement.RecordedValue));
            var measurementRecordFieldVariable = measuramentRecordReadingField as DoubleField;
            measurementRecordFieldVariable.IsSigned = true;

            // Save decides the type; the user does not set it.
            _measurementTypeField = builder.GetField(builder.Path(x => x.Measurement.MeasurementType));
            _measurementTypeField.IsReadOnly = true;

            _prevMeasureValueField = builder.GetField(builder.Path(x => x.PreviousMeasurement.RecordedValue));
            _prevMeasureRegDateField = builder.GetField(builder.Path(x => x.PreviousMeasurement.RegDate));
            _prevMeasureTypeField = builder.GetField(builder.Path(x => x.PreviousMeasurement.MeasurementType));
            _prevMeasurementNoteField = builder.GetField(builder.Path(x => x.PreviousMeasurement.MeasurementNote));

            var objTestPointField = builder.GetField(builder.Path(x => x.ObjTestPoint.Description));
            objTestPointField.Name = Resources.TestPointDescription;

            var parameterField = builder.GetField(builder.Path(x => x.Parameter.Description));
            parameterField.Name = Resources.ParameterDescription;

            // The previous reading's measured value is labelled as the running total.
            var preMeasureField = builder.GetField(builder.Path(x => x.PreviousMeasurement.MeasuredValue));
            preMeasureField.Label = Resources.TotalValue;

            builder.SetLayout(new[] {
                  new[] { objTestPointField.Id, parameterField.Id },
                  new[] { builder.Path(x => x.Measurement.MeterId), builder.Path(x => x.ObjParameter.UnitCode) },
                  new[] { _meterFlipValueField.Id },
                  new[] { builder.Path(x => x.Measurement.RegDate) },
                  new[] { builder.Path(x => x.Measurement.RecordedValue) },
                  new[] { builder.Path(x => x.Measurement.MeasurementNote) },
                  new[] { builder.Path(x => x.Measurement.Remark) },
                  new[] { builder.Path(x => x.Measurement.MeasurementType) },
                  new[] { _pmHeader.Id },
                  new[] { builder.Path(x => x.PreviousMeasurement.RecordedValue) },
                  new[] { builder.Path(x => x.PreviousMeasurement.MeasuredValue) },
                  new[] { builder.Path(x => x.PreviousMeasurement.RegDate) },
                  new[] { builder.Path(x => x.PreviousMeasurement.MeasurementType)}});

            return builder.Form;
        }


        #region Form state

        /// <summary>
        /// With no reading, the form shows Adding but is read-only. Otherwise a new reading or the
        /// latest existing one may be edited, and a related task must also be working or assigned.
        /// New readings in general need no task or a working one. Example: the latest existing
        /// reading under an assigned but not working task stays editable, yet CanCreateNew is
        /// false.
        /// </summary>
        private void UpdateFormState()
        {
            if (Measurement == null)
            {
                MeasurementDetailState = EditingControlState.Adding;
                Form.EditState = FieldEditState.ReadOnly;
                ShowMarkAsIncorrect = false;
            }
            else
            {
                MeasurementDetailState = Measurement.IsNew()
                    ? EditingControlState.Adding
                    : EditingControlState.Viewing;

                var canEdit = Measurement.IsNew() || IsLatestMeasurement;
                var relatedWorkTask = RelatedWorkTask;

                if (canEdit)
                {
                    if (relatedWorkTask != null)
                    {
                        canEdit = relatedWorkTask.WorkState == ExecutionInstanceWorkState.Working
                                  || relatedWorkTask.IsAssigned;
                    }
                }

                CanCreateNew = (relatedWorkTask == null ||
                                relatedWorkTask.WorkState == ExecutionInstanceWorkState.Working);

                // Only recorded and automatically generated readings can be marked incorrect; any
                // other type, such as incorrect or stop-user, hides the command.
                if (Measurement.MeasurementType == MeasurementType.RecordedReading || Measurement.MeasurementType == MeasurementType.AutomaticallyGenerated)
                {
                    ShowMarkAsIncorrect = true;
                }
                else
                {
                    ShowMarkAsIncorrect = false;
                }

                if (canEdit)
                {
                    Form.EditState = Measurement.IsNew()
                        ? FieldEditState.Insert
                        : FieldEditState.Update;
                }
                else
                {
                    Form.EditState = FieldEditState.ReadOnly;
                }
            }

            // CanAddNew stays true while this reading is editable or a new one may be created.
            // With no reading, CanCreateNew is not recomputed and keeps its last value.
            CanAddNew = Form.EditState != FieldEditState.ReadOnly || CanCreateNew;
        }
        /// <summary>
        /// Previous-reading fields appear only when the previous row has a recorded value and the
        /// current reading is absent, new or the latest. Measurement.IsNew() in the last clause
        /// never runs on a null reading: a null reading makes isCreateNew true, so either the first
        /// clause already holds or hasPrevMeasurement is false and short-circuits.
        /// </summary>
        private void UpdateFieldStates()
        {
            var isCreateNew = Measurement == null || Measurement.IsNew();
            var hasPrevMeasurement = PreviousMeasurement != null && PreviousMeasurement.RecordedValue != null;
            var hasPrevRecordValue = PreviousMeasurement != null && PreviousMeasurement.RecordedValue != null;

            var showPreviousFields = (isCreateNew && hasPrevMeasurement) ||
                                     (IsLatestMeasurement && hasPrevRecordValue) ||
                                     hasPrevMeasurement && Measurement.IsNew();

            foreach (var field in _previousMeasurementFields)
            {
                field.IsVisible = showPreviousFields;
            }
            _pmHeader.IsVisible = showPreviousFields;
            _prevMeasureValueField.IsVisible = showPreviousFields;
            _prevMeasureRegDateField.IsVisible = showPreviousFields;

            // Only a new reading lets the user set its date, and it hides the type, which save
            // decides.
            if (Measurement != null && Measurement.IsNew())
            {
                _measurementRegDataField.IsReadOnly = false;
                _measurementTypeField.IsVisible = false;
            }
            else
            {
                _measurementRegDataField.IsReadOnly = true;
            }
        }
        /// <summary>
        /// Editing comes from the reading's PropertyChanged handler, and a new reading being edited
        /// keeps the new-reading title. Any other state leaves the title unchanged.
        /// </summary>
        private void UpdateFormTitleText()
        {
            switch (MeasurementDetailState)
            {
                case EditingControlState.Adding:
                    FormTitleText = Resources.MeasurementNewTitle;
                    break;
                case EditingControlState.Viewing:
                    FormTitleText = Resources.MeasurementViewTitle;
                    break;
                case EditingControlState.Editing:
                    FormTitleText = (Measurement == null || Measurement.IsNew())
                        ? Resources.MeasurementNewTitle
                        : Resources.MeasurementEditTitle;
                    break;
            }
        }

        #endregion Form state

        #region Reload

        /// <summary>
        /// With no reading, a remembered parameter code loads a fresh blank reading for that
        /// parameter and test point; this is how the form restarts after a save with
        /// StartFormAsNewOnSave. With no reading and no code, the form is cleared. An unsaved
        /// reading (ValuesSeq 0) with a code is replaced by a fresh one. Otherwise the reading is
        /// fetched again by its sequence with the current ParameterMeterId.
        /// </summary>
        public async Task ReloadAsync()
        {
            if (Measurement == null)
            {
                if (_oldLoadingParam.ParameterCode != null)
                    await LoadNewMeasurementInner(_oldLoadingParam.ParameterCode, _oldLoadingParam.TestPntSeq, 0, _oldLoadingParam.MeterId);
                else
                    await LoadNewMeasurementInner(null, 0, 0, ParameterMeterId);
            }
            else
            {
                if (Measurement.ValuesSeq == 0 && _oldLoadingParam.ParameterCode != null)
                    await LoadNewMeasurementInner(_oldLoadingParam.ParameterCode, _oldLoadingParam.TestPntSeq, Measurement.ValuesSeq, _oldLoadingParam.MeterId);
                else
                    await LoadExistingMeasurementInnerAsync(Measurement.ValuesSeq, Measurement.TestPntSeq, ParameterMeterId);
            }
        }

        /// <summary>
        /// CanAddNew is forced to false after the load, overriding the value UpdateFormState set.
        /// </summary>
        public async Task LoadNewMeasurementAsync(string parameterCode, long testPntSeq, long valueSeq, string meterId)
        {
            _oldLoadingParam = new ObjParam(parameterCode, testPntSeq, valueSeq, meterId);
            await LoadNewMeasurementInner(parameterCode, testPntSeq, valueSeq, meterId);
            CanAddNew = false;
        }

        /// <summary>
        /// ParameterCode stays null in the remembered arguments, so ReloadAsync never turns this
        /// into a new reading; once the reading is gone, a reload clears the form.
        /// </summary>
        public async Task LoadExistingMeasurementAsync(long valueSeq, long testPntSeq, string meterId)
        {
            _oldLoadingParam = new ObjParam(testPntSeq, valueSeq, meterId);
            await LoadExistingMeasurementInnerAsync(valueSeq, testPntSeq, meterId);
        }

        /// <summary>
        /// Builds an unsaved row only when data exists and any related task is working; otherwise
        /// every row is cleared, which leaves a read-only empty form. A null parameter code skips
        /// the lookup and always clears.
        /// </summary>
        private async Task LoadNewMeasurementInner(string parameterCode, long testPntSeq, long valueSeq, string meterId)
        {
            ParameterMeterId = meterId;
            MeasurementData measurementData = null;
            if (parameterCode != null)
                measurementData = await _data.GetMeasurementData(parameterCode, testPntSeq, valueSeq);

            if (measurementData != null &&
                (RelatedWorkTask == null ||
                 RelatedWorkTask.WorkState == ExecutionInstanceWorkState.Working))
            {
                // A missing test point becomes "*", and the test sequence is "*" until the fetched
                // data supplies one.
                var measurement = new MobileObjectMeasurementRow
                {
                    Contract = measurementData.Object.Contract,
                    MchCode = measurementData.Object.MchCode,
                    TestPointId = measurementData.ObjTestPoint == null ? "*" : measurementData.ObjTestPoint.TestPointId,
                    TestSequenceId = "*",
                    ParameterCode = parameterCode,
                    Remark = _defaultRemark,
                    TestPntSeq = testPntSeq,
                    MeterFlipValue = measurementData.ObjParameter.MeterFlipValue
                };
                measurement.TestSequenceId = "*";

                // An empty meter id is not copied, so MeterId stays unset.
                if (!string.IsNullOrEmpty(ParameterMeterId))
                {
                    measurement.MeterId = ParameterMeterId;
                }

                if (measurementData.Measurement != null)
                {
                    measurement.TestSequenceId = measurementData.Measurement.TestSequenceId == null
                        ? "*"
                        : measurementData.Measurement.TestSequenceId;
                }

                // Local time, matching the DateTime.Now check in OnValidateAsync. The row is
                // filled before InitializeMeasurement subscribes to it, so none of these
                // assignments count as user edits.
                measurement.RegDate = DateTime.Now;
                InitializeMeasurement(measurement, measurementData.PreviousMeasurement, measurementData.Parameter,
                    measurementData.Object, measurementData.ObjParameter, measurementData.ObjTestPoint, true);
            }
            else
            {
                InitializeMeasurement(null, null, null, null, null, null, false);
            }
        }

        /// <summary>
        /// If no data comes back, the call falls through to LoadNewMeasurementInner with a null
        /// code, which clears the form.
        /// </summary>
        private async Task LoadExistingMeasurementInnerAsync(long valueSeq, long testPntSeq, string meterId)
        {
            ParameterMeterId = meterId;
            var measurementData = await _data.GetMeasurementData(valueSeq, testPntSeq);

            if (measurementData == null)
            {
                await LoadNewMeasurementInner(null, 0, 0, meterId);
                return;
            }

            InitializeMeasurement(
                measurementData.Measurement,
                measurementData.PreviousMeasurement,
                measurementData.Parameter,
                measurementData.Object,
                measurementData.ObjParameter,
                measurementData.ObjTestPoint,
                measurementData.IsLatestMeasurement);
        }

        #endregion Reload

        /// <summary>
        /// The old row is unsubscribed first so its later changes no longer mark this form dirty.
        /// Tracked changes, validation marks and HasChanges are reset before the new rows are set.
        /// Measurement is assigned last, so UpdateFormState and UpdateFieldStates see the full set.
        /// The row is attached and watched only after that, so loading does not trigger
        /// Measurement_PropertyChanged.
        /// </summary>
        private void InitializeMeasurement(MobileObjectMeasurementRow measurement, MobileObjectMeasurementRow previousMeasurement,
                                           MeasurementParameterRow parameter, EquipmentObjectRow obj,
                                           EquipmentObjectParamRow objParameter, EquipmentObjectTestPntRow objTestPoint,
                                           bool isLatestMeasurement)

        {
            if (Measurement != null)
            {
                Measurement.PropertyChanged -= Measurement_PropertyChanged;
            }

            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            HasChanges = false;

            Parameter = parameter;
            EquipmentObj = obj;
            ObjParameter = objParameter;
            ObjTestPoint = objTestPoint;
            IsLatestMeasurement = isLatestMeasurement;
            PreviousMeasurement = previousMeasurement;
            Measurement = measurement;

            UpdateFormState();
            UpdateFieldStates();

            if (Measurement != null)
            {
                _updateHandler.Attach(Measurement);
                Measurement.PropertyChanged += Measurement_PropertyChanged;
            }
        }

        /// <summary>
        /// Any property change the reading raises, including ones made by code, puts the form into
        /// Editing and flags unsaved changes.
        /// </summary>
        private void Measurement_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            MeasurementDetailState = EditingControlState.Editing;
            HasChanges = true;
        }

        /// <summary>
        /// Order matters: a new reading gets its sequence number before the calculations, because
        /// GetMeasuredPreliminaryValue picks its result by TestPntSeq and ValuesSeq. The flip value
        /// is looked up once and shared by the type step and the value step.
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            PreliminaryMeasuredValue = null;
            // Captured before submit and reload, for the toast below.
            var isNew = Measurement.IsNew();
            if (isNew)
            {
                var nextMeasurementValueNo = await _data.GetNextWorkOrderMeasurementValueSeq();
                Measurement.ValuesSeq = nextMeasurementValueNo;
            }

            var isBackdated = false;
            var meterFlipValueLatest = await GetLatestMeterFlipValue(_filteredMeasurements);

            isBackdated = SetMeasurementType(meterFlipValueLatest);
            SetMeasurementValue(isBackdated, meterFlipValueLatest);

            // The object parameter is attached before its last value and date change, so they are
            // submitted together with the reading. A reading dated before the previous one, or an
            // incorrect one, leaves them unchanged.
            if (ObjParameter != null && !(PreviousMeasurement != null && Measurement.RegDate < PreviousMeasurement.RegDate) &&
                Measurement.MeasurementType != MeasurementType.IncorrectReading)
            {
                _updateHandler.Attach(ObjParameter);
                ObjParameter.LastValue = Measurement.RecordedValue;
                ObjParameter.RegDate = Measurement.RegDate;
            }

            await _updateHandler.SubmitChangesAsync();
            // Published right after submit with the reading just saved, before Measurement may be
            // cleared below.
            _eventAggregator.GetEvent<MeasurementSavedEvent>().Publish(new MeasurementSavedEventArgs(Measurement));

            // With restart-as-new on, a new reading offers a toast that opens the saved reading.
            // The row is held in a local because Measurement is cleared next, and clearing it
            // makes ReloadAsync load a fresh blank reading.
            if (ReloadOnSave && Behaviours.StartFormAsNewOnSave)
            {
                if (isNew)
                {
                    var newMeasurement = Measurement;
                    _toastService.Show(string.Format(Resources.CreatedSuccessfully, Resources.Measurement), () => { _navigation.NavigateToMeasurementReading(MeasurementNavParam.FromReading(newMeasurement)); });
                }

                Measurement = null;
            }

            // Runs on every save and rebuilds rows and states from stored data.
            await ReloadAsync();
        }

        /// <summary>
        /// Three cases, first match wins. A previous stop-user reading makes this the last reading
        /// before the stop. An accumulated reading dated before the previous one is classified by
        /// BackdatedReadingCheck and reported as backdated. Anything else goes to
        /// GetMeasurementType. Parameter is read only when a previous reading exists.
        /// </summary>
        private bool SetMeasurementType(double? meterFlipValueLatest)
        {
            var isBackdated = false;
            if (PreviousMeasurement != null && PreviousMeasurement.MeasurementType == MeasurementType.StopUser)
            {
                Measurement.MeasurementType = MeasurementType.LastReaddingBeforeStopUser;
                if (string.IsNullOrEmpty(Measurement.MeterId))
                {
                    Measurement.MeterId = ParameterMeterId;
                }
            }
            else if (PreviousMeasurement != null &&
                     Parameter.MeasurementParamType == MeasurementParamType.Accumulated &&
                     (Measurement.RegDate < PreviousMeasurement.RegDate))
            {
                BackdatedReadingCheck(_filteredMeasurements);
                isBackdated = true;
            }
            else
            {
                Measurement.MeasurementType = GetMeasurementType(Measurement, PreviousMeasurement, meterFlipValueLatest);
            }

            return isBackdated;
        }

        /// <summary>
        /// For accumulated parameters, an automatically generated reading gets only
        /// PreliminaryMeasuredValue, while recorded and last-before-stop readings get
        /// MeasuredValue; only a backdated recorded reading uses the backdated calculation. Other
        /// parameters copy the recorded value as the measured value for those two types. Any
        /// remaining type, such as incorrect, keeps its MeasuredValue.
        /// </summary>
        private void SetMeasurementValue(bool isBackdated, double? meterFlipValueLatest)
        {
            if (Parameter.MeasurementParamType == MeasurementParamType.Accumulated)
            {
                if (Measurement.MeasurementType == MeasurementType.AutomaticallyGenerated)
                {
                    if (isBackdated)
                    {
                        PreliminaryMeasuredValue = GetMeasurementRecoredReadingBackDatedMeasuredValue(Measurement,
                            _filteredMeasurements, meterFlipValueLatest);
                    }
                    else
                    {
                        PreliminaryMeasuredValue = GetMeasuredPreliminaryValue(Measurement, _filteredMeasurements,
                            meterFlipValueLatest);
                    }
                }
                else if (Measurement.MeasurementType == MeasurementType.RecordedReading
                         || Measurement.MeasurementType == MeasurementType.LastReaddingBeforeStopUser)
                {
                    if (isBackdated && Measurement.MeasurementType == MeasurementType.RecordedReading)
                    {
                        Measurement.MeasuredValue = GetMeasurementRecoredReadingBackDatedMeasuredValue(Measurement,
                            _filteredMeasurements,
                            meterFlipValueLatest);
                    }
                    else
                    {
                        Measurement.MeasuredValue =
                            GetMeasurementRecoredReadingMeasuredValue(Measurement, _filteredMeasurements, meterFlipValueLatest);
                    }
                }
            }
            else if (Measurement.MeasurementType == MeasurementType.RecordedReading
                     || Measurement.MeasurementType == MeasurementType.LastReaddingBeforeStopUser)
            {
                Measurement.MeasuredValue = Measurement.RecordedValue;
            }
        }

        /// <summary>
        /// Calculates the preliminary value for a recorded reading that has a backdated reg date
        /// </summary>
        private static double? GetMeasurementRecoredReadingBackDatedMeasuredValue(MobileObjectMeasurementRow currentMeasurementRow,
            IEnumerable<MeasurementSummary> filteredMeasurements, double? meterFlipValue)
        {
            if (currentMeasurementRow == null || filteredMeasurements == null || !filteredMeasurements.Any())
            {
                return null;
            }

            double? value = null;

            // Readings are sorted by date first. Because OrderBy is stable, the later sort by
            // distance keeps the earlier reading when two are equally close.
            var measurementList = filteredMeasurements.Select(x => x.Measurement).OrderBy(x => x.RegDate).ToArray();

            var currentMeasurementDate = currentMeasurementRow.RegDate.Value;

            var nearestMeasurement = measurementList.OrderBy(x => Math.Abs((x.RegDate.Value - currentMeasurementDate).TotalSeconds))
                .First();

            if (nearestMeasurement.MeasuredValue == null)
            {
                return value;
            }

            // When the nearest reading is later, step back from its total. Example: a later
            // reading recorded at 50 with total 1050 and this one at 40 gives 1050 - 10 = 1040. If
            // the later reading is lower, the meter rolled over in between: flip 100, this one 90,
            // later 5 with total 1105 gives 1105 - (10 + 5) = 1090.
            if (nearestMeasurement.RegDate.Value > currentMeasurementDate)
            {
                if (nearestMeasurement.RecordedValue >= currentMeasurementRow.RecordedValue)
                {
                    var difference = nearestMeasurement.RecordedValue -
                                     currentMeasurementRow.RecordedValue;
                    value = nearestMeasurement.MeasuredValue - difference;
                }
                else
                {
                    var diff = meterFlipValue - currentMeasurementRow.RecordedValue;
                    var currentValue = diff + nearestMeasurement.RecordedValue;
                    value = nearestMeasurement.MeasuredValue - currentValue;
                }
            }
            else
            {
                // When the nearest reading is earlier or at the same time, step forward. Example:
                // earlier 30 with total 1030 and this one 45 gives 1045. After a rollover, flip
                // 100, earlier 90 with total 1090 and this one 5 give 1090 + 10 + 5 = 1105. A null
                // flip value makes the rollover results null.
                if (nearestMeasurement.RecordedValue <= currentMeasurementRow.RecordedValue)
                {
                    var difference = currentMeasurementRow.RecordedValue -
                                     nearestMeasurement.RecordedValue;
                    value = nearestMeasurement.MeasuredValue + difference;
                }
                else
                {
                    var diff = meterFlipValue - nearestMeasurement.RecordedValue;
                    var currentValue = diff + currentMeasurementRow.RecordedValue;
                    value = nearestMeasurement.MeasuredValue + currentValue;
                }
            }

            return value;
        }

        /// <summary>
        /// Totals from the latest earlier correct reading, meaning one not incorrect, generated or
        /// stop-user. With no such reading, the recorded value itself becomes the total. If one is
        /// found but does not match PreviousMeasurement by test point and either by sequence or by
        /// an incorrect PreviousMeasurement type, the result stays null. The search date and that
        /// check use the form's Measurement and PreviousMeasurement, not the argument.
        /// </summary>
        private double? GetMeasurementRecoredReadingMeasuredValue(MobileObjectMeasurementRow currentMeasurementRow, IEnumerable<MeasurementSummary> filteredMeasurements, double? meterFlipValue)
        {
            double? value = null;

            var measurementList = filteredMeasurements?.Select(x => x.Measurement).OrderBy(x => x.RegDate).ToArray();
            var previousMeasurement = GetPreviousCorrectRecord(Measurement.RegDate.Value, measurementList);

            if (previousMeasurement != null)
            {
                if (PreviousMeasurement != null &&
                    previousMeasurement.TestPntSeq == PreviousMeasurement.TestPntSeq &&
                    (previousMeasurement.ValuesSeq == PreviousMeasurement.ValuesSeq ||
                     PreviousMeasurement.MeasurementType == MeasurementType.IncorrectReading))
                {
                    bool backdatedReading = false;
                    if ((previousMeasurement.RecordedValue != null && Measurement.RecordedValue != null) &&
                        (previousMeasurement.RecordedValue > Measurement.RecordedValue))
                    {
                        backdatedReading = true;
                    }

                    // Rollover case: flip 100, earlier recorded 90 with total 1090, new 5, gives
                    // 1090 + 100 - 90 + 5 = 1105. A null flip value gives null.
                    if (backdatedReading)
                    {
                        value = previousMeasurement.MeasuredValue + meterFlipValue - previousMeasurement.RecordedValue.Value +
                                currentMeasurementRow.RecordedValue.Value;
                    }
                    else if (previousMeasurement.MeasuredValue != null &&
                        previousMeasurement.MeasuredValue.Value > meterFlipValue)
                    {
                        var diff = Math.Abs(previousMeasurement.RecordedValue.Value - currentMeasurementRow.RecordedValue.Value);
                        var currentValue = diff;

                        value = previousMeasurement.MeasuredValue + currentValue;
                    }
                    else if ((previousMeasurement.MeasurementType == MeasurementType.LastReaddingBeforeStopUser ||
                              previousMeasurement.MeasurementType == MeasurementType.RecordedReading)
                             && previousMeasurement.MeasuredValue != null
                             && previousMeasurement.RecordedValue != null
                             && currentMeasurementRow.RecordedValue != null)
                    {
                        var diff = Math.Abs(previousMeasurement.RecordedValue.Value - currentMeasurementRow.RecordedValue.Value);
                        double currentValue = diff;

                        value = previousMeasurement.MeasuredValue + currentValue;
                    }
                    else
                    {
                        // Otherwise, for example when the previous total is null, the recorded
                        // value starts the total anew.
                        value = currentMeasurementRow.RecordedValue.Value;
                    }
                }
            }
            else
            {
                value = currentMeasurementRow.RecordedValue;
            }

            return value;
        }

        /// <summary>
        /// Takes the flip value from the latest reading dated strictly before this one; with no
        /// such reading, or no history, it is null. That reading's data is fetched and checked in
        /// order: its object parameter, the reading itself, its previous reading, and last the
        /// newest reading in the history that has a flip value, which may be dated after this one.
        /// </summary>
        private async Task<double?> GetLatestMeterFlipValue(IEnumerable<MeasurementSummary> filteredMeasurements)
        {
            EquipmentObjectParamRow objectParam = null;
            if (filteredMeasurements == null)
            {
                return null;
            }

            var localMeasurements = filteredMeasurements
                .OrderByDescending(x => x.Measurement.RegDate)
                .ToList();

            var latestMeasurement = localMeasurements.FirstOrDefault();
            // Among readings strictly earlier than this one, takes the closest in time, which is
            // the latest of them.
            latestMeasurement = filteredMeasurements.Where(x => x.Measurement.RegDate.Value < Measurement.RegDate.Value)
                .OrderBy(x => Math.Abs((x.Measurement.RegDate.Value - Measurement.RegDate.Value).TotalSeconds))
                .FirstOrDefault();
            if (latestMeasurement != null)
            {
                MeasurementData measurementCollection = null;
                if (latestMeasurement.Measurement.ParameterCode != null)
                {
                    measurementCollection = await _data.GetMeasurementData(latestMeasurement.Measurement.ParameterCode,
                        latestMeasurement.Measurement.TestPntSeq,
                        latestMeasurement.Measurement.ValuesSeq);
                }
                if (measurementCollection != null)
                {
                    objectParam = measurementCollection.ObjParameter;
                    if (objectParam.MeterFlipValue != null)
                    {
                        return objectParam.MeterFlipValue;
                    }

                    if (measurementCollection.Measurement != null)
                    {
                        if (measurementCollection.Measurement.MeterFlipValue != null)
                        {
                            return measurementCollection.Measurement.MeterFlipValue;
                        }
                    }

                    if (measurementCollection.PreviousMeasurement != null)
                    {
                        if (measurementCollection.PreviousMeasurement.MeterFlipValue != null)
                        {
                            return measurementCollection.PreviousMeasurement.MeterFlipValue;
                        }
                    }

                    var sharedFlipValue = localMeasurements
                        .Where(x => x.Measurement.MeterFlipValue != null).FirstOrDefault();
                    if (sharedFlipValue != null)
                    {
                        return sharedFlipValue.Measurement.MeterFlipValue;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Setting the measurement type for reading
        /// </summary>
        private MeasurementType? GetMeasurementType(MobileObjectMeasurementRow currentMeasurementRow,
                                                    MobileObjectMeasurementRow previousMeasurementRow, double? meterFlip)
        {
            if (currentMeasurementRow == null)
            {
                return null;
            }

            // A type already set is kept, so an existing reading, or one marked incorrect, keeps
            // its type here.
            if (currentMeasurementRow.MeasurementType != null)
            {
                return currentMeasurementRow.MeasurementType;
            }

            if (currentMeasurementRow.RegDate == null || currentMeasurementRow.RecordedValue == null)
            {
                return null;
            }

            // Text parameters are always recorded readings.
            if (Parameter.MeasurementParamType == MeasurementParamType.Text)
            {
                return MeasurementType.RecordedReading;
            }


            DateTime? prevMeasurementRegDate = null;
            double? prevMeasurementRecordedValue = null;
            MeasurementType? prevMeasurementType = null;
            if (previousMeasurementRow != null)
            {
                prevMeasurementRegDate = previousMeasurementRow.RegDate;
                prevMeasurementRecordedValue = previousMeasurementRow.RecordedValue;
                prevMeasurementType = previousMeasurementRow.MeasurementType;
            }

            var currentMeasurementValue = currentMeasurementRow.RecordedValue.Value;
            var currentMeasurementRowRegDate = currentMeasurementRow.RegDate.Value;
            // With no previous type, as for a first reading, the result is recorded, unless the
            // meter id is required at execution, which makes it automatically generated.
            if (!prevMeasurementType.HasValue)
            {
                if (Parameter.MeterIdRequired != MeterIdRequired.Execution)
                {
                    return MeasurementType.RecordedReading;
                }
                
                return MeasurementType.AutomaticallyGenerated;
            }

            if (prevMeasurementRegDate != null)
            {
                // Once the previous reading is automatically generated, every later one is too.
                if (prevMeasurementType == MeasurementType.AutomaticallyGenerated)
                {
                    return MeasurementType.AutomaticallyGenerated;
                }

                // A reading later in time and not lower is recorded, unless it exceeds the flip
                // value. Example: previous 40 at 09:00 and this one 55 at 10:00 with flip 100 is
                // recorded; 120 is automatically generated. A null previous value fails this test.
                if (prevMeasurementRegDate.Value < currentMeasurementRowRegDate
                    && prevMeasurementRecordedValue <= currentMeasurementValue)
                {
                    if (meterFlip != null && currentMeasurementValue > meterFlip.Value)
                    {
                        return MeasurementType.AutomaticallyGenerated;
                    }

                    return MeasurementType.RecordedReading;
                }
            }

            // A lower value, or one not later in time, is recorded only when the history holds no
            // typed reading other than stop-user. Otherwise, or with no history at all, it is
            // automatically generated.
            if (_filteredMeasurements != null)
            {
                var measurementsFiltered = _filteredMeasurements
                   .Select(x => x.Measurement).Where(x => x.MeasurementType != null && x.MeasurementType != MeasurementType.StopUser)
                    .ToList().OrderByDescending(x => x.RegDate);

                if (!measurementsFiltered.Any())
                {
                    return MeasurementType.RecordedReading;
                }
            }

            return MeasurementType.AutomaticallyGenerated;
        }

        /// <summary>
        /// Walks every automatically generated reading, this one included, in date order, and
        /// returns the total computed at this reading, matched by TestPntSeq and ValuesSeq. It
        /// returns null if this reading is not generated or has no correct earlier reading with a
        /// total.
        /// </summary>
        public static double? GetMeasuredPreliminaryValue(MobileObjectMeasurementRow currentMeasurementRow, IEnumerable<MeasurementSummary> filteredMeasurements, double? meterFlipValue)
        {
            if (currentMeasurementRow == null || currentMeasurementRow.RecordedValue == null || filteredMeasurements == null)
            {
                return null;
            }

            var measurementList = filteredMeasurements.OrderBy(x => x.Measurement.RegDate)
                .Select(x => x.Measurement).ToList();

            // The current row is added before sorting, so it is placed by date; because OrderBy is
            // stable, it comes before other readings with the same date.
            measurementList.Insert(0, currentMeasurementRow);

            var measurementArray = measurementList.OrderBy(x => x.RegDate).ToArray();

            double? calcPreliminaryValue = null;
            double? lastBackdatedRecordedValue = null;
            // currentIncrement and lastBackdatedRecordedValue carry from one generated reading to
            // the next across the whole walk, so a run of readings after a rollover builds one
            // running total.
            double? currentIncrement = null;

            MobileObjectMeasurementRow previousMeasurement = null;

            for (var i = 0; i < measurementArray.Length; i++)
            {
                var measurement = measurementArray[i];

                if (measurement.MeasurementType != MeasurementType.AutomaticallyGenerated)
                {
                    continue;
                }

                previousMeasurement = GetPreviousCorrectRecord(measurement.RegDate.Value,
                    measurementArray);

                if (previousMeasurement == null)
                {
                    continue;
                }

                if (previousMeasurement.MeasuredValue == null)
                {
                    continue;
                }

                // A generated reading below the latest correct reading means the meter has rolled
                // over since.
                var backdatedReading = false;
                if (previousMeasurement.RecordedValue != null && measurement.RecordedValue != null)
                {
                    if (previousMeasurement.RecordedValue > measurement.RecordedValue)
                    {
                        backdatedReading = true;
                    }
                }

                double? measuredValue;

                if (backdatedReading)
                {
                    // Example with flip 100 after a correct reading of 90 totalling 1090: a
                    // generated 5 gives 1090 + 10 + 5 = 1105. A following 20 adds 15 for 1120. A
                    // following 10 is lower again, so it adds 100 - 20 + 10 = 90 for 1210. A null
                    // flip value leaves the first total null, and the next reading starts the
                    // calculation again.
                    if (currentIncrement == null)
                    {
                        var diff = meterFlipValue - previousMeasurement.RecordedValue;
                        var currentValue = diff + measurement.RecordedValue.Value;

                        lastBackdatedRecordedValue = measurement.RecordedValue;
                        currentIncrement = previousMeasurement.MeasuredValue.Value + currentValue;
                    }
                    else if (meterFlipValue >= measurement.RecordedValue.Value && measurement.RecordedValue > lastBackdatedRecordedValue)
                    {
                        var diff = measurement.RecordedValue.Value - lastBackdatedRecordedValue;
                        currentIncrement = currentIncrement + diff;
                        lastBackdatedRecordedValue = measurement.RecordedValue.Value;
                    }
                    else
                    {
                        var diff = meterFlipValue - lastBackdatedRecordedValue;
                        var currentValue = diff + measurement.RecordedValue.Value;

                        currentIncrement = currentIncrement.Value + currentValue;
                        lastBackdatedRecordedValue = measurement.RecordedValue;
                    }

                    measuredValue = currentIncrement;
                }
                else
                {
                    // A generated reading that is not below the correct one reports its recorded
                    // value unchanged.
                    measuredValue = measurement.RecordedValue.Value;
                }

                if (currentMeasurementRow.TestPntSeq == measurement.TestPntSeq
                    && currentMeasurementRow.ValuesSeq == measurement.ValuesSeq)
                {
                    calcPreliminaryValue = measuredValue;
                }
            }

            return calcPreliminaryValue;
        }

        /// <summary>
        /// Returns the latest reading strictly before the date whose type is set and is none of
        /// incorrect, generated or stop-user. Untyped or undated readings never qualify, and a null
        /// array gives null.
        /// </summary>
        private static MobileObjectMeasurementRow GetPreviousCorrectRecord(DateTime currentRegDate, MobileObjectMeasurementRow[] filteredMeasurements)
        {
            if (filteredMeasurements == null)
            {
                return null;
            }

            var value = filteredMeasurements.Where(x =>
             {
                 if (x.RegDate != null)
                 {
                     if (x.RegDate.Value < currentRegDate)
                     {
                         if (x.MeasurementType != null)
                         {
                             if (x.MeasurementType != MeasurementType.IncorrectReading
                             && x.MeasurementType != MeasurementType.AutomaticallyGenerated
                             && x.MeasurementType != MeasurementType.StopUser)
                             {
                                 return true;
                             }
                         }
                     }
                 }

                 return false;
             }
            ).OrderByDescending(x => x.RegDate).FirstOrDefault();

            return value;
        }

        /// <summary>
        /// The base result is not used and its field marks are cleared, so the outcome rests on the
        /// checks below. Each failing check marks a field and moves focus, and the meter-id check
        /// runs only when all the others passed.
        /// </summary>
        protected override async Task<bool> OnValidateAsync()
        {
            await base.OnValidateAsync();

            Form.ClearValidation();
            var valid = true;

            if (!Form.ValidateRequiredFields())
            {
                valid = false;
            }

            if (Measurement.RegDate != null)
            {
                if (Measurement.RegDate.Value > DateTime.Now)
                {
                    Form.SetFieldInvalid(Path(() => Measurement.RegDate), Resources.RegisteredTimeCanNotBeInTheFuture);
                    Form.FocusOnField(Form.FindField(Path(() => Measurement.RegDate)));
                    valid = false;
                }
            }

            if (Measurement.RecordedValue != null)
            {
                // Counts the text from DoubleToString, separator and sign included: 1234567.891
                // has 11 characters and passes, while 10000000000000000 has 17 and fails.
                if (DoubleToString(Measurement.RecordedValue.Value).Length > 16)
                {
                    Form.SetFieldInvalid(Path(() => Measurement.RecordedValue), Resources.MaximumDoubleCharacters);
                    Form.FocusOnField(Form.FindField(Path(() => Measurement.RecordedValue)));
                    valid = false;
                }

                // Uses the same flip value as save; a reading above it is rejected, and one equal
                // to it is allowed.
                var meterFlipValueLatest = await GetLatestMeterFlipValue(_filteredMeasurements);

                if (meterFlipValueLatest != null)
                {
                    if (Measurement.RecordedValue > meterFlipValueLatest)
                    {
                        Form.SetFieldInvalid(Path(() => Measurement.RecordedValue),
                            string.Format(Resources.MeterValueMustBeLessThan, _meterFlipValueField.Name,
                                meterFlipValueLatest.Value));
                        Form.FocusOnField(Form.FindField(Path(() => Measurement.RecordedValue)));
                        valid = false;
                    }
                }
            }
            else
            {
                Form.SetFieldInvalid(Path(() => Measurement.RecordedValue),
                    Resources.YouMustEnterAMeterReading);
                Form.FocusOnField(Form.FindField(Path(() => Measurement.RecordedValue)));
                valid = false;
            }

            // Requires ParameterMeterId when the parameter needs a meter id at execution; the
            // message goes on the recorded value field.
            if (valid && Parameter != null)
            {
                if (Parameter.MeterIdRequired != null)
                {
                    if (Parameter.MeterIdRequired.Value == MeterIdRequired.Execution && String.IsNullOrEmpty(ParameterMeterId))
                    {
                        Form.SetFieldInvalid(Path(() => Measurement.RecordedValue), Resources.MeterSetupIsRequiredFirst);
                        Form.FocusOnField(Form.FindField(Path(() => Measurement.RecordedValue)));
                        valid = false;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Asks for a note through the popup first; if that returns false, pending edits are
        /// discarded and nothing is saved. Otherwise the reading is made incorrect and saved
        /// through SaveChangesAsync, whose result is returned.
        /// </summary>
        public async Task<bool> MarkAsIncorrectMeasurement()
        {
            if (!ShowMarkAsIncorrect)
            {
                return false;
            }

            if (Measurement != null)
            {
                var isCorrectMeasurementNote = await _measurementNotePopup.MeasurementNote(Measurement);
                if (!isCorrectMeasurementNote)
                {
                    if (HasChanges) await CancelChangesAsync();
                    return false;
                }

                MarkAsIncorrectInner();
                var saved = await SaveChangesAsync();
                if (saved == true)
                {
                    _eventAggregator.GetEvent<MeasurementSavedEvent>().Publish(new MeasurementSavedEventArgs(Measurement));
                }
                return saved;
            }

            return false;
        }

        /// <summary>
        /// An incorrect reading carries no total, and OnSaveChangesAsync skips the object
        /// parameter's last value for this type.
        /// </summary>
        private void MarkAsIncorrectInner()
        {
            Measurement.HandlerMethod = "HANDLE_MARK_READING_INCORRECT";
            Measurement.MeasurementType = MeasurementType.IncorrectReading;
            Measurement.MeasuredValue = null;
        }
        /// <summary>
        /// Discards edits by reloading the reading from the data layer with the remembered
        /// arguments.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await ReloadAsync();
        }

        /// <summary>
        /// For a new reading the object parameter's last value wins; otherwise, or when that is
        /// null, the previous reading's recorded value is used. ObjParameter must be set for new
        /// readings.
        /// </summary>
        private double? GetPreviousMeasurementValue()
        {
            double? prevValue = null;
            if (Measurement.IsNew())
            {
                prevValue = ObjParameter.LastValue;
            }

            if (prevValue == null && PreviousMeasurement != null)
            {
                prevValue = PreviousMeasurement.RecordedValue;
            }
            return prevValue;
        }

        /// <summary>
        /// Example: 100 prints as 100.0000000000000000. Trimming zeros stops at the separator,
        /// which is then removed, giving 100. NaN, infinities and values outside the decimal range
        /// make the cast throw OverflowException.
        /// </summary>
        private static string DoubleToString(double value)
        {
            // Through decimal (15 significant digits), as the value was typed: on this runtime a
            // double prints its exact binary digits, 4.1 as "4.0999999999999996".
            return ((decimal)value).ToString("F16").TrimEnd('0').TrimEnd(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray());
        }

        /// <summary>
        /// Changes only the stored meter id, not the current row's MeterId; it affects the next
        /// save, validation and reloads of existing readings.
        /// </summary>
        public void SetOnMeterSetupMeterId(string meterId)
        {
            ParameterMeterId = meterId;
        }

        /// <summary>
        /// Keeps only readings with the loaded parameter's code; before a load sets Parameter, it
        /// stores null.
        /// </summary>
        public void SetCurrentMeasurementData(IEnumerable<MeasurementSummary> measurements)
        {
            _filteredMeasurements = measurements != null && Parameter != null
                ? measurements.Where(x => x.Measurement.ParameterCode == Parameter.ParameterCode).ToList()
                : null;
        }  
        
        /// <summary>
        /// Filters by the given parameter's code, yet still stores null while this form's Parameter
        /// is null; a null parameter keeps only readings without a code.
        /// </summary>
        public void SetCurrentMeasurementData(IEnumerable<MeasurementSummary> measurements, MeasurementParameterRow measurementParameter)
        {
            var parameterCode = measurementParameter?.ParameterCode;
            _filteredMeasurements = measurements != null && Parameter != null
                ? measurements.Where(x => x.Measurement.ParameterCode == parameterCode).ToList()
                : null;
        }

        /// <summary>
        /// Runs only for an accumulated reading dated no later than the previous one, when neither
        /// is a stop-user reading. It walks the history by date, remembers the last reading dated
        /// before this one, and stops at the first reading dated at or after it.
        /// </summary>
        private void BackdatedReadingCheck(IEnumerable<MeasurementSummary> measurements)
        {
            if (Parameter != null)
            {
                if (Parameter.MeasurementParamType != null)
                {
                    if (Parameter.MeasurementParamType.Value == MeasurementParamType.Accumulated)
                    {
                        if (PreviousMeasurement == null || Measurement == null)
                        {
                            return;
                        }

                        if (Measurement.RegDate == null || PreviousMeasurement.RegDate == null)
                        {
                            return;
                        }

                        if (Measurement.RegDate > PreviousMeasurement.RegDate)
                        {
                            return;
                        }

                        if (PreviousMeasurement.MeasurementType == MeasurementType.StopUser ||
                            Measurement.MeasurementType == MeasurementType.StopUser)
                        {
                            return;
                        }

                        var regDate = Measurement.RegDate.Value;
                        var localMeasurements = measurements.OrderBy(x => x.Measurement.RegDate).ToList();
                        MeasurementSummary firstAutoGeneratedMeasurement = null;

                        for (var i = 0; i < localMeasurements.Count; i++)
                        {
                            var currentMeasurement = localMeasurements[i].Measurement;

                            if (currentMeasurement.RegDate != null && currentMeasurement.RegDate.Value >= regDate)
                            {
                                var nextValue = currentMeasurement.RecordedValue;
                                double? prevValue = null;

                                if (firstAutoGeneratedMeasurement != null)
                                {
                                    prevValue = firstAutoGeneratedMeasurement.Measurement.RecordedValue;
                                }

                                // If the remembered earlier reading has the Backdated type, it is
                                // attached and moved one second earlier, so that change is
                                // submitted with this save.
                                if (firstAutoGeneratedMeasurement != null &&
                                    firstAutoGeneratedMeasurement.Measurement.MeasurementType == MeasurementType.Backdated)
                                {
                                    var m = firstAutoGeneratedMeasurement.Measurement;
                                    _updateHandler.Attach(m);
                                    var regTime = m.RegDate;
                                    m.RegDate = regTime - TimeSpan.FromSeconds(1);
                                }

                                // A value strictly between the earlier and next values copies a
                                // recorded earlier type, and is automatically generated otherwise.
                                // Example: earlier 30, next 50, this 40 with a recorded earlier
                                // reading gives RecordedReading; 60 gives automatically generated
                                // with no total. With no earlier reading, prevValue is null and
                                // fails the test, so firstAutoGeneratedMeasurement is non-null
                                // whenever the inner test passes.
                                if (Measurement.RecordedValue < nextValue)
                                {
                                    if (Measurement.RecordedValue > prevValue)
                                    {
                                        if (firstAutoGeneratedMeasurement.Measurement.MeasurementType == MeasurementType.RecordedReading)
                                        {
                                            Measurement.MeasurementType = MeasurementType.RecordedReading;
                                            return;
                                        }
                                        Measurement.MeasurementType = MeasurementType.AutomaticallyGenerated;
                                        return;
                                    }
                                }

                                Measurement.MeasurementType = MeasurementType.AutomaticallyGenerated;
                                Measurement.MeasuredValue = null;
                                return;
                            }

                            // Reached only for readings dated before this one; if none is dated at
                            // or after it, the loop ends and the type stays as it was.
                            firstAutoGeneratedMeasurement = localMeasurements[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when any reading in the history, whatever its date, is automatically generated;
        /// false when there is no history.
        /// </summary>
        public bool IsPreviousMeasurementPreliminary()
        {
            if (_filteredMeasurements == null)
                return false;

            foreach (var measurement in _filteredMeasurements)
            {
                if (measurement.Measurement.MeasurementType != null)
                {
                    if (measurement.Measurement.MeasurementType == MeasurementType.AutomaticallyGenerated)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
