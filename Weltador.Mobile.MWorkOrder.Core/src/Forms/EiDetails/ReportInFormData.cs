/*
 * Backs the report-in form for a work task. It builds the form's fields, loads either a task or a
 * work task's execution instance through the data handler, and keeps the fault chain of item
 * class, fault type, cause and function consistent as lookups change it. Every load path ends in
 * InitializeData, which unhooks the previous rows, resets change tracking, assigns the new rows
 * and summaries, and recomputes combo items, required flags and edit state. It then hooks the new
 * rows so later edits mark the form as changed. Validation fills in or corrects work dates and
 * then checks them in order, and saving submits the tracked changes and reloads unless a work
 * order is being completed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.Utility;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using OperatingSystem = WelriVio.Utility.OperatingSystem;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
    /// <summary>
    /// Manages the data and state of the reportIn form.
    /// </summary>
    public class ReportInFormData : EiFormData
    {
        /// <summary>
        /// Form name handed to CreateFormBuilder together with this instance when the form is set
        /// up.
        /// </summary>
        private const string ReportInFormName = "EIReportIn";

        // Dependencies

        private readonly IDataHandler _dataHandler;
        private readonly IUpdateHandler _updateHandler;
        private readonly IUiController _uiController;
        private readonly IAppLookupService _lookupService;

        // Fields

        private ComboField _errorClassField;

        /// <summary>
        /// Each classification value has a raw id field bound to the JtTask column and a lookup
        /// field bound to a summary. The layout shows only the lookup field, and the lookup
        /// commands write the picked id back into the raw field.
        /// </summary>
        private Field _itemClassIdField;
        private LookupField _itemClassIdLookupField;

        private Field _errorTypeField;
        private LookupField _errorTypeLookupField;

        private Field _errorCauseField;
        private LookupField _errorCauseLookupField;

        /// <summary>
        /// Bound to FunctionDescription rather than to a JtTask column, so it shows the function's
        /// description text, not its id.
        /// </summary>
        private Field _itemClassFunctionField;
        private Field _failingComponentField;

        private ComboField _performedActionIdField;
        private TextField _actionTakenField;
        private TextField _performedWorkField;
        private TextField _internalRemarkField;

        /// <summary>
        /// Work start and finish are checked by the date validation further down. Assignment start
        /// is shown but can never be edited.
        /// </summary>
        private Field _workStartField;
        private Field _workFinishField;
        private Field _assignmentStartField;

        // Data

        private JtTaskRow _jtTask;
        private JtExecutionInstanceRow _executionInstance;
        /// <summary>
        /// Drives the completion rules: it makes the work dates required, enables error type and
        /// cause defaulting on load, stamps finish times in InitializeData, and skips the reload
        /// after saving.
        /// </summary>
        private bool _isCompletingWorkOrder;
        private EditingControlState _state;
        private string _functionDescription;

        private ItemClassRow _itemClass;
        private FaultTypeRow _faultType;
        private CauseRow _cause;
        private ItemClassFunctionRow _itemClassFunction;

        /// <summary>
        /// Set only on Windows and Windows Phone in LoadExecutionInstanceAsync, from the
        /// REPORT_IN_TASK workflow check. On other systems it keeps whatever value it already had.
        /// </summary>
        private bool _isReportInTaskWFCActive;
        private WorkTask _workTask;
        /// <summary>
        /// Set from the workflow in LoadExecutionInstanceAsync and read by
        /// UpdateWorkflowMandatoryFields to decide whether error class and performed action become
        /// required.
        /// </summary>
        private bool _workflowStepMandatory;
        /// <summary>
        /// Starting edit state that UpdateFormEditState may still force to read-only. LoadTaskAsync
        /// sets it to false, while LoadExecutionInstanceAsync takes it from the caller or from the
        /// workflow.
        /// </summary>
        private bool _editableForm;

        /// <summary>
        /// Hides the base property and forwards both accessors to it, so the getter and setter are
        /// reachable through this type.
        /// </summary>
        public new bool HasChanges
        {
            get { return base.HasChanges; }
            set { base.HasChanges = value; }
        }

        public JtTaskRow JtTask
        {
            get { return _jtTask; }

            set
            {
                // Replacing a row with the same instance raises no notification. Only a reference
                // change counts, not equal contents.
                if (!ReferenceEquals(_jtTask, value))
                {
                    _jtTask = value;
                    OnPropertyChanged(() => JtTask);
                }
            }
        }

        public JtExecutionInstanceRow ExecutionInstance
        {
            get { return _executionInstance; }

            set
            {
                if (!ReferenceEquals(_executionInstance, value))
                {
                    _executionInstance = value;
                    OnPropertyChanged(() => ExecutionInstance);
                }
            }
        }

        public bool IsCompletingWorkOrder
        {
            get { return _isCompletingWorkOrder; }

            set
            {
                if (_isCompletingWorkOrder != value)
                {
                    _isCompletingWorkOrder = value;
                    OnPropertyChanged(() => IsCompletingWorkOrder);
                }
            }
        }

        public EditingControlState State
        {
            get { return _state; }

            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(() => State);
                }
            }
        }

        public string FunctionDescription
        {
            get { return _functionDescription; }

            set
            {
                if (value != _functionDescription)
                {
                    _functionDescription = value;
                    OnPropertyChanged(() => FunctionDescription);
                }
            }
        }

        public ItemClassRow ItemClass
        {
            get { return _itemClass; }

            set
            {
                // The summary is rebuilt before either notification is raised, so a listener
                // reacting to ItemClass already sees the matching ItemClassSummary. Setting null
                // clears the summary too.
                if (!ReferenceEquals(_itemClass, value))
                {
                    _itemClass = value;
                    ItemClassSummary = _itemClass != null ? new ItemClassSummary(_itemClass) : null;
                    OnPropertyChanged(() => ItemClass);
                    OnPropertyChanged(() => ItemClassSummary);
                }
            }
        }
        public FaultTypeRow FaultType
        {
            get { return _faultType; }

            set
            {
                // Works like ItemClass: FaultTypeSummary is rebuilt or cleared before both change
                // notifications are raised.
                if (!ReferenceEquals(_faultType, value))
                {
                    _faultType = value;
                    FaultTypeSummary = _faultType != null ? new FaultTypeSummary(_faultType) : null;
                    OnPropertyChanged(() => FaultType);
                    OnPropertyChanged(() => FaultTypeSummary);
                }
            }
        }
        public CauseRow Cause
        {
            get { return _cause; }

            set
            {
                // Works like ItemClass: CauseSummary is rebuilt or cleared before both change
                // notifications are raised.
                if (!ReferenceEquals(_cause, value))
                {
                    _cause = value;
                    CauseSummary=_cause != null ? new CauseSummary(_cause) : null;
                    OnPropertyChanged(() => Cause);
                    OnPropertyChanged(() => CauseSummary);
                }
            }
        }
        public ItemClassFunctionRow ItemClassFunction
        {
            get { return _itemClassFunction; }

            set
            {
                if (!ReferenceEquals(_itemClassFunction, value))
                {
                    _itemClassFunction = value;
                    OnPropertyChanged(() => ItemClassFunction);
                }
            }
        }

        /// <summary>
        /// These summaries have private setters and change only through the ItemClass, FaultType
        /// and Cause setters, which are the values the lookup fields display.
        /// </summary>
        public ItemClassSummary ItemClassSummary { get; private set; }
        public FaultTypeSummary FaultTypeSummary { get; private set; }
        public CauseSummary CauseSummary { get; private set; }
        public bool IsReportInTaskWFCActive
        {
            get
            {
                return _isReportInTaskWFCActive;
            }
            protected set
            {
                if (_isReportInTaskWFCActive != value)
                {
                    _isReportInTaskWFCActive = value;
                    OnPropertyChanged(() => IsReportInTaskWFCActive);
                }
            }
        }

        /// <summary>
        /// Computed on each read and raises no change notification of its own. It is true only on
        /// Windows or Windows Phone when the report-in workflow step is not active; on any other
        /// system it is false whatever the workflow says.
        /// </summary>
        public bool ReportingInSectionIsInactive
        {
            get
            {
                // This and IsCompletingWorkOrder together switch on the completion rules: required
                // work dates, defaulting of error type and cause, and the work start and finish
                // checks.
                return (DeviceInfo.OperatingSystem == OperatingSystem.Windows || DeviceInfo.OperatingSystem == OperatingSystem.WindowsPhone) && !IsReportInTaskWFCActive;
            }
        }

        /// <summary>
        /// The dependencies are stored before SetupForm runs, so they are available when the form
        /// is built.
        /// </summary>
        public ReportInFormData(IDataHandler dataHandler, IUpdateHandler updateHandler, IUiController uiController, IAppLookupService lookupService)
        {
            _dataHandler = dataHandler;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _lookupService = lookupService;

            // Form Initialization
            Title = Resources.ReportIn;
            SetupForm();
        }

        /// <summary>
        /// Builds the form, keeps references to the fields the rest of the class drives, and fixes
        /// their editability, initial required flags and layout.
        /// </summary>
        protected override Form OnSetupForm()
        {
            // Setup the form
            var formBuilder = _uiController.CreateFormBuilder<ReportInFormData>(this, ReportInFormName);

            // Ensure that dropdowns are used. This is required for mandatory fields.
            formBuilder.OverrideFieldType(formBuilder.Path<string>(x => x.JtTask.ErrorClass), typeof(ComboField));
            // Both overrides come before AddRowFields, so the two columns are created as
            // ComboField. The casts to ComboField below depend on that order.
            formBuilder.OverrideFieldType(formBuilder.Path<string>(x => x.JtTask.PerformedActionId), typeof(ComboField));

            // Add the fields
            formBuilder.AddRowFields<JtTaskRow>(x => x.JtTask, true);
            // The true argument is passed for both rows; the raw id fields and lookup fields below
            // are then picked out of or added to this generated set.
            formBuilder.AddRowFields<JtExecutionInstanceRow>(x => x.ExecutionInstance, true);

            // Class
            _errorClassField = (ComboField)formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.ErrorClass));
            _errorClassField.Name = Resources.Class;
            // This is the starting value only. UpdateWorkflowMandatoryFields reassigns it on every
            // InitializeData, depending on the workflow and the loaded combo items.
            _errorClassField.IsRequired = true;

            // Item Class
            _itemClassIdField = formBuilder.AddField<string>(x => x.JtTask.ItemClassId);
            _itemClassIdField.Editability = FieldEditability.InsertingOrUpdating;

            // - Item Class (lookup)
            _itemClassIdLookupField = formBuilder.AddLookupField<ItemClassSummary>(Resources.ItemClass, x => x.ItemClassSummary, _uiController, _itemClassIdField);
            // The command opens the item class lookup instead of free entry. The lookup field
            // displays ItemClassSummary and is paired with the raw ItemClassId field.
            _itemClassIdLookupField.Command = Command.FromAsyncMethod(ShowItemClassLookupAsync);

            // Fault Type
            _errorTypeField = formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.ErrorType));
            _errorTypeField.Editability = FieldEditability.InsertingOrUpdating;

            // - Fault Type (lookup)
            _errorTypeLookupField = formBuilder.AddLookupField<Summaries.FaultTypeSummary>(Resources.FaultType, x => x.FaultTypeSummary, _uiController, _errorTypeField);
            _errorTypeLookupField.Command = Command.FromAsyncMethod(ShowErrorTypeLookupAsync);
            // Copies the required flag the ErrorType field has at this moment. The flags set
            // further down are not carried over to the lookup field by this line.
            _errorTypeLookupField.IsRequired = _errorTypeField.IsRequired;

            // Cause
            _errorCauseField = formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.ErrorCause));
            _errorCauseField.Editability = FieldEditability.InsertingOrUpdating;

            // - Cause (lookup)
            _errorCauseLookupField = formBuilder.AddLookupField<CauseSummary>(Resources.Cause, x => x.CauseSummary, _uiController, _errorCauseField);
            _errorCauseLookupField.Command = Command.FromAsyncMethod(ShowErrorCauseLookupAsync);
            _errorCauseLookupField.IsRequired = _errorCauseField.IsRequired;

            // Failing Component
            _failingComponentField = formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.FailingComponent));
            // The failing component can't be typed in. It is filled only from a picked or loaded
            // cause.
            _failingComponentField.Editability = FieldEditability.Never;

            // Function
            _itemClassFunctionField = formBuilder.AddField<string>(x => x.FunctionDescription);
            _itemClassFunctionField.Label = Resources.Function;
            // Read-only and visible because the value comes from the chosen fault type or cause
            // through FunctionDescription.
            _itemClassFunctionField.IsReadOnly = true;
            _itemClassFunctionField.IsVisible = true;

            // Work Start
            _workStartField = formBuilder.GetField(formBuilder.Path<DateTime?>(x => x.ExecutionInstance.WorkStart));
            // Work Finish
            _workFinishField = formBuilder.GetField(formBuilder.Path<DateTime?>(x => x.ExecutionInstance.WorkFinish));
            // Assignment Start
            _assignmentStartField = formBuilder.GetField(formBuilder.Path<DateTime?>(x => x.ExecutionInstance.AssignmentStart));
            // Assignment start is shown but never editable. It only serves as the lower bound in
            // the date checks.
            _assignmentStartField.Editability = FieldEditability.Never;
            // Performed Action
            _performedActionIdField = (ComboField)formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.PerformedActionId));
            // Action Taken
            _actionTakenField = (TextField)formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.ActionTaken));
            // Performed Work
            _performedWorkField = (TextField)formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.PerformedWork));
            // Internal Remark
            _internalRemarkField = (TextField)formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.InternalRemark));

            // Change the editabilities of the fields as desired
            formBuilder.SetFieldEditability(formBuilder.Path<string>(x => x.JtTask.ErrorClass), FieldEditability.InsertingOrUpdating);
            // Editabilities set here come after the per-field settings above, so for the same
            // column this later call is the one applied.
            formBuilder.SetFieldEditability(formBuilder.Path<string>(x => x.JtTask.ItemClassFunction), FieldEditability.Never);
            formBuilder.SetFieldEditability(formBuilder.Path<string>(x => x.JtTask.PerformedActionId), FieldEditability.InsertingOrUpdating);
            formBuilder.SetFieldEditability(formBuilder.Path<string>(x => x.JtTask.PerformedWork), FieldEditability.InsertingOrUpdating);
            formBuilder.SetFieldEditability(formBuilder.Path<string>(x => x.JtTask.ActionTaken), FieldEditability.InsertingOrUpdating);
            formBuilder.SetFieldEditability(formBuilder.Path<string>(x => x.JtTask.InternalRemark), FieldEditability.InsertingOrUpdating);
            formBuilder.SetFieldEditability(formBuilder.Path<DateTime?>(x => x.ExecutionInstance.WorkStart), FieldEditability.InsertingOrUpdating);
            formBuilder.SetFieldEditability(formBuilder.Path<DateTime?>(x => x.ExecutionInstance.WorkFinish), FieldEditability.InsertingOrUpdating);

            // Initial fields setting
            formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.ErrorClass)).IsRequired = true;
            formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.ItemClassId)).IsRequired = false;
            formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.ErrorType)).IsRequired = false;
            formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.ErrorCause)).IsRequired = true;
            formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.PerformedActionId)).IsRequired = true;
            formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.PerformedWork)).IsRequired = false;
            formBuilder.GetField(formBuilder.Path<string>(x => x.JtTask.ActionTaken)).IsRequired = false;
            // Required flags for the work dates are recomputed later by
            // UpdateMandatoryCompletionFields. Error class and performed action are recomputed by
            // UpdateWorkflowMandatoryFields.
            formBuilder.GetField(formBuilder.Path<DateTime?>(x => x.ExecutionInstance.WorkStart )).IsRequired = false;

            // Layout
            formBuilder.SetLayout (new [] { new [] { _errorClassField.Id }, new[] { _itemClassIdLookupField.Id }, new[] { _errorTypeLookupField.Id }, new[] { _errorCauseLookupField.Id },  new[] { _failingComponentField.Id }, new[] { _itemClassFunctionField.Id }, new[] { _performedActionIdField.Id }, new[] { _performedWorkField.Id }, new[] { _actionTakenField.Id }, new[] { _internalRemarkField.Id }, new[] { _assignmentStartField.Id }, new[] { _workStartField.Id }, new[] { _workFinishField.Id } });

            // The layout puts one field per row, 13 rows in this order, and shows the three lookup
            // fields in place of their raw id fields.
            return formBuilder.Form;
        }

        /// <summary>
        /// A null selectableData clears both lists through the null-conditional access instead of
        /// throwing.
        /// </summary>
        private void PopulateComboItems(EiSelectableData selectableData)
        {
            _errorClassField.ItemsSource = selectableData?.ErrorClasses;
            _performedActionIdField.ItemsSource = selectableData?.PerformedActions;
        }
		
        private void UpdateFormEditState()
        {
            // Starts from the workflow-derived flag. The check below can only lower it to
            // read-only, never raise it to Update.
            Form.EditState = _editableForm ? FieldEditState.Update : FieldEditState.ReadOnly;

            // Whatever the workflow allows, the form is read-only when there is no work task, when
            // it is on hold or pooled, or when it is not to-plan and its execution instance is
            // Completed, Incompleted or Cancelled.
            if(_workTask == null || _workTask.IsOnHold || _workTask.IsPool || _workTask.IsPoolKeep
               || (!_workTask.IsToPlan && _workTask.JtExecutionInstance.Objstate.GetValueOrDefault().IsIn(
                       JtExecutionInstanceStates.Completed, JtExecutionInstanceStates.Incompleted, JtExecutionInstanceStates.Cancelled)))
            {
                // With no work task loaded, as after LoadTaskAsync or Clear, this branch is always
                // taken. For example, a to-plan task that is not on hold or pooled keeps the
                // workflow result even if its instance is Completed.
                Form.EditState = FieldEditState.ReadOnly;
            }
        }

        /// <summary>
        /// Must run after the rows and IsReportInTaskWFCActive are set for the current load, which
        /// InitializeData ensures by calling it last among the field updates.
        /// </summary>
        private void UpdateMandatoryCompletionFields()
        {
            // Required in WFC if Reported_IN_Task workflow action is defined as mandatory
            // MembersOnlyAccess flag is unchecked: Optional. 
            // MembersOnlyAccess flag is checked: Required when ReportIn performed.
            // Windows App: Required only to Windows App (because WFC definition to Windows app not available)
            _workStartField.IsRequired = IsCompletingWorkOrder || ReportingInSectionIsInactive;
            // For example, on Android while completing a work order both dates are required. On
            // Windows with the report-in step inactive they are required even when not completing.
            _workFinishField.IsRequired = IsCompletingWorkOrder || ReportingInSectionIsInactive;
        }

        // Commands

        private async Task ShowItemClassLookupAsync()
        {
            // Nothing happens while no task is loaded. A cancelled lookup leaves every value
            // untouched.
            if(JtTask != null)
            {
                var result = await _lookupService.LookupItemClass(JtTask?.ItemClassId, true);
                if(!result.Canceled)
                {
                    var itemClass = result.Item;
                    ItemClass = itemClass;
                    // The old id is read before JtTask.ItemClassId is overwritten. Without that
                    // order, OnItemClassIdChanged would compare the new id with itself and never
                    // clear anything.
                    var oldValue = JtTask?.ItemClassId;
                    var newValue = itemClass?.ItemClassId;
                    JtTask.ItemClassId = itemClass?.ItemClassId;
                    // The id is written both to the row and to the raw field, so the form's bound
                    // field matches the row.
                    _itemClassIdField.Value = itemClass?.ItemClassId;
                    await OnItemClassIdChanged(oldValue, newValue);
                }
            }
        }

        private async Task OnItemClassIdChanged(string oldItemClassId, string newItemClassId)
        {
            // Clears the dependent values when the item class is removed, or when the data handler
            // reports that the new class has no error-type children for the task's current type,
            // symptom, cause and function. For example, going from class A to class B keeps them
            // only if B has matching children.
            if(oldItemClassId != newItemClassId)
            {
                if(newItemClassId == null || !await _dataHandler.ItemClassHasErrorTypeChildren(newItemClassId, JtTask?.ErrorType,JtTask?.ErrorSymptom, JtTask?.ErrorCause, JtTask?.ItemClassFunction))
                {
                    // Clears the whole dependent chain together: fault type, both cause columns,
                    // function and failing component, with their summaries and description, so no
                    // value refers to the old item class.
                    JtTask.ErrorType = null;
                    FaultType = null;
                    JtTask.ErrorCauseLong = null;
                    JtTask.ErrorCause = null;
                    Cause = null;
                    JtTask.ItemClassFunction = null;
                    FunctionDescription = null;
                    JtTask.FailingComponent = null;
                }
            }
        }

        private async Task ShowErrorTypeLookupAsync()
        {
            if(JtTask != null)
            {
                // The lookup is narrowed by the task's current item class, type, symptom and
                // cause. A cancelled lookup changes nothing.
                var result = await _lookupService.LookupFaultType(JtTask.ItemClassId, JtTask.ErrorType,JtTask.ErrorSymptom , JtTask.ErrorCause, true);
                if(!result.Canceled)
                {
                    var faultType = result?.Item;
                    FaultType = faultType;
                    // The old error type is captured before JtTask.ErrorType is overwritten below,
                    // for the same reason as in the item class lookup.
                    var oldErrorType = JtTask?.ErrorType;
                    var newErrorType = faultType?.ErrType;
                    // The function follows the picked fault type: it is loaded for the task's item
                    // class and the fault type's FunctionId, and both the description and the
                    // JtTask function id are refreshed from it.
                    var itemClassFunction = await _dataHandler.GetItemClassFunctionAsync(JtTask?.ItemClassId, faultType?.FunctionId);
                    ItemClassFunction = itemClassFunction;
                    FunctionDescription = ItemClassFunction?.FunctionDesc;
                    _itemClassFunctionField.Value = ItemClassFunction?.FunctionDesc;
                    JtTask.ItemClassFunction = faultType?.FunctionId;
                    JtTask.ErrorType = faultType?.ErrType;
                    _errorTypeField.Value = faultType?.ErrType;
                    // Runs last, so when the fault type was cleared it also wipes the function and
                    // description just set above.
                    OnErrorTypeChanged(oldErrorType, newErrorType);
                }
            }
        }

        private void OnErrorTypeChanged(string oldErrorType, string newErrorType)
        {
            if(oldErrorType != newErrorType)
            {
                // Only clearing the error type cascades. Switching from one type to another keeps
                // the existing cause, symptom and failing component.
                if(newErrorType == null)
                {
                    JtTask.ErrorCause = null;
                    Cause = null;
                    JtTask.ErrorCauseLong = null;
                    _errorCauseField.Value = null;
                    JtTask.ItemClassFunction = null;
                    FunctionDescription = null;
                    JtTask.ErrorSymptom = null;
                    JtTask.FailingComponent = null;
                }
            }
        }

        private async Task ShowErrorCauseLookupAsync()
        {
            if (JtTask != null)
            {
                // The cause lookup is narrowed by item class, error type, current cause and
                // function. A cancelled lookup changes nothing.
                var result = await _lookupService.LookupErrorCause(JtTask.ItemClassId, JtTask.ErrorType, JtTask.ErrorCause, JtTask.ItemClassFunction);
                if(!result.Canceled)
                {
                    var cause = result?.Item;
                    Cause = cause;
                    JtTask.FailingComponent = cause?.FailingComponent;
                    _failingComponentField.Value = cause?.FailingComponent;
                    // The failing component and function id always follow the picked cause; when
                    // the cause is cleared, both become null.
                    JtTask.ItemClassFunction = cause?.FunctionId;

                    // The function description is reloaded only when the cause belongs to the
                    // task's own item class and carries a function id. It is blanked only when
                    // both cause and error type are gone; otherwise the previous description is
                    // kept.
                    if (cause?.ItemClassId != null && JtTask?.ItemClassId == cause?.ItemClassId && cause?.FunctionId != null)
                    {
                        ItemClassFunctionRow itemClassFunction = await _dataHandler.GetItemClassFunctionAsync(cause?.ItemClassId, cause?.FunctionId);
                        ItemClassFunction = itemClassFunction;
                        FunctionDescription = ItemClassFunction?.FunctionDesc;
                        _itemClassFunctionField.Value = ItemClassFunction?.FunctionDesc;
                    }
                    else if (cause == null && JtTask?.ErrorType == null)
                    {
                        FunctionDescription = null;
                        _itemClassFunctionField.Value = null;
                    }

                    // A picked cause also sets the error type. Clearing the cause leaves the
                    // current error type in place.
                    if (cause != null)
                    {
                        // Must run before JtTask.ErrorType is assigned, because
                        // UpdateFaultTypeSummary only fetches when the task's error type still
                        // differs from the cause's. For example, with task type E1 and cause type
                        // E2, the fault type for E2 is loaded. Assigning first would make them
                        // equal and skip the fetch.
                        await UpdateFaultTypeSummary(JtTask, cause?.ErrType, cause?.ItemClassId);
                        JtTask.ErrorType = cause?.ErrType;
                    }
                    JtTask.ErrorCauseLong = cause?.CauseDescription;
                    JtTask.ErrorCause = cause?.ErrCause;
                    _errorCauseField.Value = cause?.ErrCause;
                }
            }
        }

        private async Task UpdateFaultTypeSummary(JtTaskRow jtTask, string newErrorType, string itemClassId)
        {
            // When the type is unchanged, the FaultType already shown is kept. The fetch passes
            // null as the function argument.
            if (jtTask?.ErrorType != newErrorType)
            {
                FaultType = await _dataHandler.GetFaultType(itemClassId, newErrorType, null);
            }
        }

        public override void Clear()
        {
            // Resets rows, summaries, combo items and change tracking. _workTask is not touched
            // here.
            InitializeData(jtTask: null, executionInstance: null, selectableData: null, itemClassRow: null, faultTypeRow: null, causeRow: null, itemClassFunctionRow: null);
        }

        /// <summary>
        /// Loads one task by work order and task sequence, without an execution instance, so the
        /// work date fields have no row behind them.
        /// </summary>
        public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            // With _workTask null, UpdateFormEditState always makes the form read-only for a form
            // loaded this way.
            _workTask = null;

            var result = await _dataHandler.GetTaskReportInAsync(mobileWorkOrderSeq, taskSeq);

            if(result == null)
            {
                InitializeData(jtTask: null, executionInstance: null, selectableData: null, itemClassRow: null, faultTypeRow: null, causeRow: null, itemClassFunctionRow: null);
                return;
            }

            // The lookups below are made with null-conditional access, so a missing task yields
            // null rows rather than an exception.
            var jtTask = result.TaskData?.JtTask;

            _editableForm = false;

            var selectableData = await _dataHandler.GetErrorClassesAndPerformedActionsDataAsync();
            ItemClassRow itemClassRow = await _dataHandler.GetItemClassAsync(jtTask?.ItemClassId);
            CauseRow causeRow = await _dataHandler.GetCauseDetailAsync(jtTask?.ItemClassId, jtTask?.ErrorCause, jtTask?.ErrorType, jtTask?.ItemClassFunction, jtTask?.FailingComponent);
            FaultTypeRow faultTypeRow = await _dataHandler.GetFaultType(jtTask?.ItemClassId, jtTask?.ErrorType, jtTask?.ItemClassFunction);

            // The function row is passed as null, so FunctionDescription stays empty for a form
            // loaded by task.
            InitializeData(jtTask, null, selectableData, itemClassRow, faultTypeRow, causeRow, null);
        }

        /// <summary>
        /// Loads the work task for a work order and rebuilds the form from its task row and
        /// execution instance. Callers such as save and cancel use it to reload.
        /// </summary>
        public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = default)
        {
            var result = await _dataHandler.GetExecutionInstanceReportInAsync(mobileWorkOrderSeq);

            // A missing result or a missing work task resets the form to empty, and with no work
            // task it is also read-only.
            _workTask = result?.WorkTask;

            if(_workTask == null)
            {
                InitializeData(jtTask: null, executionInstance: null, selectableData: null, itemClassRow: null, faultTypeRow: null, causeRow: null, itemClassFunctionRow: null);
                return;
            }

            FaultTypeRow faultTypeRow = null;
            CauseRow causeRow = null;

            // A caller-supplied flag takes precedence; otherwise the workflow decides through the
            // EDIT_WORK_ASSIGNMENT action.
            _editableForm = isFormEditable.HasValue ? isFormEditable.Value : await _dataHandler.IsActionAllowedByWorkflow(_workTask, "EDIT_WORK_ASSIGNMENT");
            _workflowStepMandatory = await _dataHandler.IsWorkflowActionMandatory(_workTask, "REPORT_IN_TASK");

            if(DeviceInfo.OperatingSystem == OperatingSystem.Windows || DeviceInfo.OperatingSystem == OperatingSystem.WindowsPhone)
            {
                // This runs before ReportingInSectionIsInactive is first read below, so that
                // property reflects the current work task.
                IsReportInTaskWFCActive = await _dataHandler.IsActionAllowedByWorkflow(_workTask, "REPORT_IN_TASK");
            }

            var selectableData = await _dataHandler.GetErrorClassesAndPerformedActionsDataAsync();

            var errorType = _workTask.JtTask?.ErrorType;

            // If completing work order or if Work Start and Work Finish section is hidden
            if (IsCompletingWorkOrder || ReportingInSectionIsInactive)
            {
                // If errorType is empty then it is autopopulated with the single row received from the GetErrorTypesFromSymptom call
                if (errorType == null)
                {
                    // Get all the errTypes
                    var errorTypeRows = await _dataHandler.GetErrorTypesFromSymptom(_workTask.JtTask?.ItemClassId, _workTask.JtTask?.ErrorSymptom, JtTask?.ItemClassFunction);

                    // Autofills only when exactly one error type matches. For example, one row
                    // sets both the fault type and the task's ErrorType; zero or two rows leave
                    // the error type null and faultTypeRow null.
                    if(errorTypeRows != null && errorTypeRows.Count() == 1)
                    {
                        // If no item comes from the api or more than 1 items. Then err type should not get autopopulated
                        var firstErrorTypeFromErrorTypes = errorTypeRows.FirstOrDefault();
                        faultTypeRow = firstErrorTypeFromErrorTypes;
                        errorType = firstErrorTypeFromErrorTypes.ErrType;

                        if (_workTask.JtTask != null)
                            _workTask.JtTask.ErrorType = errorType;
                    }
                }
                else
                {
                    // Get the fault type from errType
                    faultTypeRow = await _dataHandler.GetFaultType(_workTask.JtTask?.ItemClassId, errorType, _workTask.JtTask?.ItemClassFunction);
                }
            }
            else
            {
                // Get the fault type from errType
                faultTypeRow = await _dataHandler.GetFaultType(_workTask.JtTask?.ItemClassId, errorType, _workTask.JtTask?.ItemClassFunction);
            }

            // If completing work order or if Work Start and Work Finish section is hidden
            if (IsCompletingWorkOrder || ReportingInSectionIsInactive)
            {
                // Defaulting runs before the item class function and cause are loaded, so those
                // rows reflect the cause, symptom and function id it may have written into the
                // task.
                await GetTaskDefaults(_workTask.JtTask);
            }
            // Every value is fetched from the task as it stands after any autofill and defaulting,
            // and then applied in one InitializeData call.
            ItemClassRow itemClassRow = await _dataHandler.GetItemClassAsync(_workTask.JtTask?.ItemClassId);
            ItemClassFunctionRow itemClassFunction = await _dataHandler.GetItemClassFunctionAsync(_workTask.JtTask?.ItemClassId, _workTask.JtTask?.ItemClassFunction);
            causeRow = await _dataHandler.GetCauseDetailAsync(_workTask.JtTask?.ItemClassId, _workTask.JtTask?.ErrorCause, _workTask.JtTask?.ErrorType, _workTask.JtTask?.ItemClassFunction, _workTask.JtTask?.FailingComponent);
            InitializeData(_workTask.JtTask, _workTask.JtExecutionInstance, selectableData, itemClassRow, faultTypeRow, causeRow, itemClassFunction);
        }

        /// <summary>
        /// Fills at most one gap per call, and only when exactly one candidate exists. A missing
        /// cause is filled first; only when a cause is present is a missing symptom filled.
        /// </summary>
        private async Task GetTaskDefaults(JtTaskRow jtTask)
        {
            if (jtTask == null)
                return;

            if (jtTask.ErrorCause == null)
            {
                var causes = await _dataHandler.GetErrorCausesFromType(jtTask.ItemClassId, jtTask.ErrorType, jtTask.ItemClassFunction, JtTask?.FailingComponent);
                if(causes != null && causes.Count() == 1)
                {
                    //If no causes found / more than one found then autopopulation not allowed
                    var cause = causes.First();
                    // The function id and failing component are overwritten together with the
                    // cause, so all three stay consistent with the single candidate.
                    jtTask.ErrorCause = cause?.ErrCause;
                    jtTask.ErrorCauseLong = cause?.CauseDescription;
                    jtTask.ItemClassFunction = cause?.FunctionId;
                    jtTask.FailingComponent = cause?.FailingComponent;
                }
            }
            else if (jtTask.ErrorSymptom == null)
            {
                var symptoms = await _dataHandler.GetErrSymptomsAsync(jtTask.ItemClassId, jtTask.ErrorType, jtTask?.ItemClassFunction);
                if (symptoms != null && symptoms.Count() == 1)
                {
                    var symptom = symptoms.First();
                    jtTask.ErrorSymptom = symptom?.ErrSymptom;
                    jtTask.ItemClassFunction = symptom?.FunctionId;
                }
            }
        }

        /// <summary>
        /// Applies a loaded set of rows to the form. The order matters: unhook old rows, reset
        /// tracking, assign values, recompute fields, then hook new rows.
        /// </summary>
        private void InitializeData(JtTaskRow jtTask, JtExecutionInstanceRow executionInstance, EiSelectableData selectableData, ItemClassRow itemClassRow, FaultTypeRow faultTypeRow, CauseRow causeRow, ItemClassFunctionRow itemClassFunctionRow)
        {
            // Stop listening to the current values
            if (JtTask != null)
                JtTask.PropertyChanged -= Row_PropertyChanged;

            // Detaching from both old rows first means assignments made to them later no longer
            // flip HasChanges on this form.
            if (ExecutionInstance != null)
                ExecutionInstance.PropertyChanged -= Row_PropertyChanged;

            // Initialize the state of the form data
            HasChanges = false;
            // Tracking is reset before the new rows are assigned and attached, so loading itself
            // never counts as a user change.
            _updateHandler.ForgetChanges();
            Form.ClearValidation();

            JtTask = jtTask;
            ExecutionInstance = executionInstance;
            ItemClass = itemClassRow;
            FaultType = faultTypeRow;
            Cause = causeRow;
            ItemClassFunction = itemClassFunctionRow;
            // The failing component field is written directly from the cause row, independently of
            // the value stored in JtTask.
            _failingComponentField.Value = causeRow?.FailingComponent;
            FunctionDescription = itemClassFunctionRow?.FunctionDesc;

            // Update the fields
            PopulateComboItems(selectableData);
            // Runs after PopulateComboItems and uses the same selectableData. Both it and the two
            // calls after it depend on values assigned just above.
            UpdateWorkflowMandatoryFields(selectableData);
            UpdateFormEditState();
            UpdateMandatoryCompletionFields();

            // Start listening to the new values
            if (JtTask != null)
            {
                // Attach happens before the handler is subscribed, so both the update handler and
                // the form follow later edits.
                _updateHandler.Attach(JtTask);
                JtTask.PropertyChanged += Row_PropertyChanged;
            }
            if (ExecutionInstance != null)
            {
                _updateHandler.Attach(ExecutionInstance);
                ExecutionInstance.PropertyChanged += Row_PropertyChanged;

                // These timestamps are written after the handlers are attached, so if the row
                // raises PropertyChanged for them, the form is marked changed and the values are
                // saved.
                if (IsCompletingWorkOrder)
                {
                    if (ExecutionInstance.WorkFinish == null)
                    {
                        ExecutionInstance.WorkFinish = DateTime.Now;
                    }
                    // For example, an assignment that started at 10:00 with a recorded finish of
                    // 09:30 gets its finish replaced with the current time.
                    if (ExecutionInstance.AssignmentFinish == null || ExecutionInstance.AssignmentFinish < ExecutionInstance.AssignmentStart)
                    {
                        ExecutionInstance.AssignmentFinish = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// Any property change on either tracked row puts the control into Editing and marks
        /// unsaved changes, whatever the property is.
        /// </summary>
        public void Row_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            State = EditingControlState.Editing;
            HasChanges = true;
        }

        protected override async Task OnSaveChangesAsync()
        {
            // Save the form data to the database
            await _updateHandler.SubmitChangesAsync();

            // The reload uses the current work task's work order and re-runs the whole load,
            // including workflow checks and defaulting.
            if (!IsCompletingWorkOrder) // will be handled by the parent screen reload
            {
                // Reload the row from the database to ensure that the form data is up to date following saving of the changes.
                await LoadExecutionInstanceAsync(_workTask.MobileWorkOrder.MobileWorkOrderSeq);
            }
        }
        
        // Validation

        protected override bool OnValidate()
        {
            // The base validation runs first. If it fails, the short-circuit skips ValidateAll, so
            // no date is generated or corrected.
            return base.OnValidate() && ValidateAll();
        }

        private bool ValidateAll()
        {
            var valid = true;
            // Clears earlier messages so only the problems found in this run are shown.
            Form.ClearValidation();

            if (JtTask == null)
            {
                // A missing task marks the result invalid, but the date handling below still runs.
                valid = false;
            }

            // Generate an Assignment Finish DateTime value if an Assignment wasn't finished when in Windows, due to reportIn app presentation logic	
            if (DeviceInfo.OperatingSystem == OperatingSystem.Windows && !IsReportInTaskWFCActive && ExecutionInstance?.Objstate == JtExecutionInstanceStates.Workstarted)
            {
                // Runs before the required-field check, so a finish time generated here already
                // counts as filled in.
                AutomaticallySetWorkFinish();
            }

            // Validate all required fields
            if (IsCompletingWorkOrder || ReportingInSectionIsInactive)
            {
                // Required fields are enforced only under the completion rules, so an ordinary
                // save with empty required fields can still pass.
                if (!Form.ValidateRequiredFields(false))
                {
                    valid = false;
                }
            }

            // Correct any seconds that may have incorrectly been set in the WorkStart and WorkFinish DateTime values			
            CorrectStartDateSeconds();
            // Seconds are aligned before the date checks. A finish that falls within the same
            // minute as the start, but seconds earlier, is therefore not reported as out of order.
            CorrectFinishDateSeconds();

            // - Validate that the Work Start, if a value is present, has not been left as DateTime.MaxValue
            if (valid)
            {
                // Each later check runs only while everything before it passed, so at most one
                // date message is set and focused at a time.
                if (!IsWorkStartValid())
                    valid = false;
            }

            // - Validate that the Work Finish is present and has not been left as DateTime.MaxValue
            if (valid)
            {
                if (!IsWorkFinishValid())
                    valid = false;
            }

            // - Validate the order of the dates and that the Work Finish is not in the future
            if (valid)
            {
                if (!AreStartEndDatesValid())
                    valid = false;
            }               
            
            return valid;
        }

        /// <summary>
        /// Fills in finish times the user left open. A work finish that is null or
        /// DateTime.MaxValue is stamped with the current time only when the instance is
        /// work-started or at Completed or later in the state ordering.
        /// </summary>
        public void AutomaticallySetWorkFinish()
        {
            //If WFC is not active (Report In work step only active to Apps when "Members Only Action" set), makes no sense to have a static finish time
            if (ExecutionInstance.WorkFinish == null || ExecutionInstance.WorkFinish == DateTime.MaxValue)
            {
                //Set Work Finish DateTime when still "…" in the User Interface
                if (ExecutionInstance?.Objstate == JtExecutionInstanceStates.Workstarted || ExecutionInstance?.Objstate >= JtExecutionInstanceStates.Completed)
                {
                    ExecutionInstance.WorkFinish = DateTime.Now;
                }
            }

            // Assignment finish is stamped when missing or earlier than the start, whatever the
            // state.
            if (ExecutionInstance.AssignmentFinish == null || ExecutionInstance.AssignmentFinish < ExecutionInstance.AssignmentStart)
            {
                //Set Assignment Finish DateTime
                ExecutionInstance.AssignmentFinish = DateTime.Now;
            }
        }

        /// <summary>
        /// Work start may be empty. Only DateTime.MaxValue is rejected, and only under the
        /// completion rules.
        /// </summary>
        private bool IsWorkStartValid()
        {
            if (IsCompletingWorkOrder || ReportingInSectionIsInactive)
            {
                if (ExecutionInstance.WorkStart == DateTime.MaxValue)
                {
                    DateOutsideRange(ObservableBase.Path(() => ExecutionInstance.WorkStart));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike work start, an empty work finish is rejected as well as DateTime.MaxValue, again
        /// only under the completion rules.
        /// </summary>
        private bool IsWorkFinishValid()
        {
            if (IsCompletingWorkOrder || ReportingInSectionIsInactive)
            {
                if (ExecutionInstance.WorkFinish == null || ExecutionInstance.WorkFinish == DateTime.MaxValue)
                {
                    DateOutsideRange(ObservableBase.Path(() => ExecutionInstance.WorkFinish));						
                    return false;
                }
            }
            return true;
        }

        // Ensure that Assignment Start is not AFTER the Work Start, that the Work Finish is not before the Work Start and that the Work Finish is not in the future
        private bool AreStartEndDatesValid()
        {
            // These comparisons are on nullable dates, so any pair with a null side compares false
            // and passes. For example, an assignment start of 10:05 with a work start of 10:00
            // marks the work start invalid.
            if (ExecutionInstance.AssignmentStart > ExecutionInstance.WorkStart)
            {
                ValidateFormFieldCannotBeBeFore(ObservableBase.Path(() => ExecutionInstance.AssignmentStart), ObservableBase.Path(() => ExecutionInstance.WorkStart));
                return false;
            }

            if (ExecutionInstance.WorkFinish < ExecutionInstance.WorkStart)
            {
                ValidateFormFieldCannotBeBeFore(ObservableBase.Path(() => ExecutionInstance.WorkStart), ObservableBase.Path(() => ExecutionInstance.WorkFinish));
                return false;
            }
            // The finish is compared with the local clock at validation time. Values stamped by
            // AutomaticallySetWorkFinish earlier in the same run are not later than that moment.
            if (ExecutionInstance.WorkFinish > DateTime.Now)
            {
                ValidateFormFieldCannotInFuture(ObservableBase.Path(() => ExecutionInstance.WorkFinish));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Aligns the Work Start with the Assignment Start when they only differ in seconds (as captured by the DateTime picker)
        /// </summary>
        private void CorrectStartDateSeconds()
        {
            // Example: an assignment start of 10:00:40 with a work start of 10:00:00 moves the
            // work start to 10:00:40 when EqualsToMinute holds, so the order check no longer
            // fails.
            if (ExecutionInstance.AssignmentStart > ExecutionInstance.WorkStart)
            {
                if (ExecutionInstance.WorkStart.EqualsToMinute(ExecutionInstance.AssignmentStart))
                {
                    ExecutionInstance.WorkStart = ExecutionInstance.AssignmentStart;
                }
            }
        }
        /// <summary>
        /// Aligns the Work Finish with the Work Start when they only differ in seconds (as captured by the DateTime picker)
        /// </summary>
        private void CorrectFinishDateSeconds()
        {
            // There is no order check here, so whenever EqualsToMinute holds the finish is copied
            // from the start. Example: a start of 10:00:30 and a finish of 10:00:10 both become
            // 10:00:30.
            if (ExecutionInstance.WorkStart.EqualsToMinute(ExecutionInstance.WorkFinish))
            {
                ExecutionInstance.WorkFinish = ExecutionInstance.WorkStart;
            }
        }

        /// <summary>
        /// The second argument is the field marked invalid and focused. Its name is the first
        /// format argument and the start field's name the second.
        /// </summary>
        private void ValidateFormFieldCannotBeBeFore(string startFieldId, string endFieldId)
        {
            string validationMessage = string.Format(Resources.CannotBeBefore, Form.FindField(endFieldId).Name, Form.FindField(startFieldId).Name);
            Form.SetFieldInvalid(endFieldId, validationMessage);
            Form.FocusOnField(Form.FindField(endFieldId));
        }

        private void ValidateFormFieldCannotInFuture(string fieldId)
        {
            // Marks the field invalid with its display name in the message and moves focus to it.
            string validationMessage = string.Format(Resources.X_isDateCannotBeFuture, Form.FindField(fieldId).Name);
            Form.SetFieldInvalid(fieldId, validationMessage);
            Form.FocusOnField(Form.FindField(fieldId));
        }

        private void DateIsMissing(string fieldId)
        {
            string validationMessage = string.Format(Resources.X_isDateMissing, Form.FindField(fieldId).Name);
            Form.SetFieldInvalid(fieldId, validationMessage);
            Form.FocusOnField(Form.FindField(fieldId));
        }
        private void DateOutsideRange(string fieldId)
        {
            // Used for dates left empty or at DateTime.MaxValue. It marks the field and focuses it
            // so the user sees the problem.
            string validationMessage = string.Format(Resources.X_isDateOutsidePermittedRange, Form.FindField(fieldId).Name);
            Form.SetFieldInvalid(fieldId, validationMessage);
            Form.FocusOnField(Form.FindField(fieldId));
        }

        protected override async Task OnCancelChangesAsync()
        {
            // Reloading goes through LoadExecutionInstanceAsync even if the form was loaded by
            // task.
            if (JtTask == null || _workTask == null)
                return;

            // Cancelling reloads from the database, and InitializeData then discards tracked
            // changes. Cancelling does nothing when no task or no work task is loaded.
            await LoadExecutionInstanceAsync(_workTask.MobileWorkOrder.MobileWorkOrderSeq);
        }

        private void UpdateWorkflowMandatoryFields(EiSelectableData selectableData)
        {
            if(_workflowStepMandatory)
            {
                // A field becomes required only if the loaded list has at least one entry with a
                // non-null Value. A list holding only a null entry, or no list at all, leaves it
                // optional.
                _errorClassField.IsRequired = selectableData != null ? selectableData.ErrorClasses.Any(x => x.Value != null) : false;
                _performedActionIdField.IsRequired = selectableData != null ? selectableData.PerformedActions.Any(x => x.Value != null) : false;
            }
            else
            {
                // Without a mandatory workflow step, both fields are optional whatever the initial
                // setup set.
                _errorClassField.IsRequired = false;
                _performedActionIdField.IsRequired = false;
            }
        }

        public async override System.Threading.Tasks.Task<bool> ValidateForm()
        {
            // Returns whatever ValidateAsync yields for the whole form.
            return await ValidateAsync();
        }
    }
}
