/*
 * Shows and edits the details of one execution instance, or of a bare task, as a generated form.
 * The constructor builds the form once through OnSetupForm, which keeps references to the fields
 * it later changes. Either load method then fetches an EiDetail from the data handler and passes
 * its rows to InitializeData. InitializeData unhooks the previous task row, resets all change
 * tracking, binds the new rows and works out display numbers, command labels, combo lists, edit
 * state and PM visibility. Value-change listeners and the task row's PropertyChanged set flags
 * that OnSaveChangesAsync reads before it submits through the update handler and reloads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
    /// <summary>
    /// Form model for the details form. Its fields are bound through property paths on this object,
    /// so the JtTask.*, PmAction.* and Filter.* fields show whatever rows are currently assigned.
    /// </summary>
    public class DetailFormData : EiFormData
    {
        /// <summary>
        /// Passed to CreateFormBuilder to name the form this object builds.
        /// </summary>
        public const string FormName = "EiDetails";
        /// <summary>
        /// Id given to the extra header field that opens the preventive maintenance section.
        /// </summary>
        private const string PmHeaderFieldId = "PmHeader";

        private JtTaskRow _jtTask;

        /// <summary>
        /// The task row behind every editable field. The setter compares references, so assigning
        /// the same row again raises no PropertyChanged and causes no rebinding.
        /// </summary>
        public JtTaskRow JtTask
        {
            get { return _jtTask; }
            set
            {
                if (!ReferenceEquals(_jtTask, value))
                {
                    _jtTask = value;
                    OnPropertyChanged(() => JtTask);
                }
            }
        }

        /// <summary>
        /// Error symptom as it was when the row was bound. OnSaveChangesAsync restores it when the
        /// user rejects a symptom that does not belong to the task's class.
        /// </summary>
        private string _orgErrorSymptom;
        /// <summary>
        /// Read-only execution instance row. Its AllocatedHours field is formatted in OnSetupForm,
        /// and its value is passed on when navigating to historical tasks.
        /// </summary>
        private JtExecutionInstanceRow _jtExecutionInstance;

        public JtExecutionInstanceRow JtExecutionInstance
        {
            get { return _jtExecutionInstance; }
            set
            {
                if (!ReferenceEquals(_jtExecutionInstance, value))
                {
                    _jtExecutionInstance = value;
                    OnPropertyChanged(() => JtExecutionInstance);
                }
            }
        }

        /// <summary>
        /// Optional preventive maintenance action. Whether it is null decides if the PM section is
        /// visible.
        /// </summary>
        private PmActionRow _pmAction;

        public PmActionRow PmAction
        {
            get { return _pmAction; }
            set
            {
                if (!ReferenceEquals(_pmAction, value))
                {
                    _pmAction = value;
                    OnPropertyChanged(() => PmAction);
                }
            }
        }

        /// <summary>
        /// Workflow configuration row that matched the task. Only LoadExecutionInstanceAsync sets
        /// it, so other loads and Clear leave the previous value.
        /// </summary>
        private MobileWorkflowCfgFilterRow _filter;

        public MobileWorkflowCfgFilterRow Filter
        {
            get { return _filter; }
            set
            {
                if (!ReferenceEquals(_filter, value))
                {
                    _filter = value;
                    OnPropertyChanged(() => Filter);
                }
            }
        }

        string _taskNo;
        /// <summary>
        /// Task number shown as a fixed label. InitializeData fills it either from TaskSeqDisplay
        /// or from a server key lookup.
        /// </summary>
        public string TaskNo
        {
            get { return _taskNo; }
            set
            {
                if (_taskNo != value)
                {
                    _taskNo = value;
                    OnPropertyChanged(() => TaskNo);
                }
            }
        }

        string _displayWoNo;
        /// <summary>
        /// Work order number shown as a fixed label, computed the same way as TaskNo.
        /// </summary>
        public string DisplayWoNo
        {
            get { return _displayWoNo; }
            set
            {
                if (_displayWoNo != value)
                {
                    _displayWoNo = value;
                    OnPropertyChanged(() => DisplayWoNo);
                }
            }
        }

        private readonly IDataHandler _dataHandler;

        private readonly IUpdateHandler _updateHandler;

        private readonly IUiController _uiController;

        private readonly IAppNavigationService _appNavigationService;

        private readonly IAppPermissions _permissions;

        private readonly IDialogService _dialogService;

        /// <summary>
        /// Field references below are captured in OnSetupForm. Later methods need them to change
        /// items, visibility and commands after the builder is gone.
        /// </summary>
        private Field _priorityField;

        private Field _workTypeField;

        private Field _errorDiscoveryField; 

        private Field _workflowConfiguration;

        private Field _pmHeader;

        private Field _pmNoField;

        private Field _pmRevisionField;

        private Field _pmContractField;

        private Field _pmStateField;

        private ComboField _workTypeComboField;

        private ComboField _priorityComboField;

        private ComboField _taskDiscoveryComboField;

        private ComboField _taskSymptonComboField;

        private CommandField _cmdNavigateToTaskConnectedExecutionInstances;

        private CommandField _cmdNavigateToWorkOrderExecutionInstances;

        private DoubleField _durationField;

        private DoubleField _allocatedHoursField;

        /// <summary>
        /// Label of the task-connected command. InitializeData sets it to the resource text
        /// followed by the count in parentheses.
        /// </summary>
        private string _viewTaskConnectedExecutionInstances;

        public string ViewTaskConnectedExecutionInstances
        {
            get { return _viewTaskConnectedExecutionInstances; }
            set
            {
                if (_viewTaskConnectedExecutionInstances != value)
                {
                    _viewTaskConnectedExecutionInstances = value;
                    OnPropertyChanged(() => ViewTaskConnectedExecutionInstances);
                }
            }
        }

        /// <summary>
        /// Starts with the plain resource text until InitializeData replaces it with the counted
        /// label.
        /// </summary>
        private string _viewWorkOrderConnectedExecutionInstances = Resources.ViewConnectedWorkAssignments;

        public string ViewWorkOrderConnectedExecutionInstances
        {
            get { return _viewWorkOrderConnectedExecutionInstances; }
            set
            {
                if (_viewWorkOrderConnectedExecutionInstances != value)
                {
                    _viewWorkOrderConnectedExecutionInstances = value;
                    OnPropertyChanged(() => ViewWorkOrderConnectedExecutionInstances);
                }
            }
        }

        /// <summary>
        /// The four flags below are set only by changes that arrive with source Observer.
        /// InitializeData resets them, and OnSaveChangesAsync reads them.
        /// </summary>
        private bool _workTypeIdChanged;

        private bool _priorityIdChanged;

        private bool _symptomIdChanged;

        private bool _errorDiscoverCodeChanged;

        /// <summary>
        /// Whether the form may enter update state. LoadTaskAsync sets it to false.
        /// LoadExecutionInstanceAsync takes it from the caller or from the workflow.
        /// </summary>
        private bool _editableForm;

        /// <summary>
        /// Exposes the command of the work order command field. This works right after
        /// construction, because the constructor has already run OnSetupForm.
        /// </summary>
        public ICommand NavigateToWorkOrderExecutionInstances
        {
            get { return _cmdNavigateToWorkOrderExecutionInstances.Command; }
            set { _cmdNavigateToWorkOrderExecutionInstances.Command = value; }
        }

        /// <summary>
        /// Last loaded detail. Save and cancel reload from its MobileWorkOrderSeq, so they expect a
        /// successful load to have happened first.
        /// </summary>
        private EiDetail _eid;

        private EquipmentObjectRow _actualObject;

        /// <summary>
        /// The services are stored before SetupForm is called, because OnSetupForm uses
        /// _uiController straight away.
        /// </summary>
        public DetailFormData(
            IDataHandler dataHandler,
            IUpdateHandler updateHandler,
            IUiController uiController, 
            IAppNavigationService appNavigationService,
            IAppPermissions permissions,
            IDialogService dialogService)
        {
            _dataHandler = dataHandler;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _appNavigationService = appNavigationService;
            _permissions = permissions;
            _dialogService = dialogService;
            Title = Resources.Details;
            SetupForm();
        }

        /// <summary>
        /// Builds the fields from the row types, adjusts their editability, labels and formats,
        /// wires listeners and commands, and sets the layout. The casts to ComboField and
        /// CommandField further down rely on the type overrides made first.
        /// </summary>
        protected override Form OnSetupForm()
        {
            var b = _uiController.CreateFormBuilder<DetailFormData>(this, FormName);
            
            //Selection fields
            b.OverrideFieldType(b.Path<string>(x => x.JtTask.WorkTypeId), typeof(ComboField));
            b.OverrideFieldType(b.Path<string>(x => x.JtTask.PriorityId), typeof(ComboField));
            b.OverrideFieldType(b.Path<string>(x => x.JtTask.ErrorDiscoverCode), typeof(ComboField));
            b.OverrideFieldType(b.Path<string>(x => x.JtTask.ErrorSymptom), typeof(ComboField));
            b.OverrideFieldType(b.Path<string>(x => x.ViewWorkOrderConnectedExecutionInstances), typeof(CommandField));
            b.OverrideFieldType(b.Path<string>(x => x.ViewTaskConnectedExecutionInstances), typeof(CommandField));

            // JtTask fields are added as editable row fields. The other three rows are added only
            // as read-only fields.
            b.AddRowFields<JtTaskRow>(x => x.JtTask, true);
            b.AddRowReadOnlyFields<JtExecutionInstanceRow>(x => x.JtExecutionInstance, false);
            b.AddRowReadOnlyFields<PmActionRow>(x => x.PmAction, false);
            b.AddRowReadOnlyFields<MobileWorkflowCfgFilterRow>(x=> x.Filter, false);

            b.AddField<string>(x => x.TaskNo);
            b.AddField<string>(x => x.DisplayWoNo);

            // TaskNo and DisplayWoNo can never be edited, so they act as labels.
            var labelTaskNo = b.GetField(b.Path<string>(x => x.TaskNo));
            labelTaskNo.Editability = FieldEditability.Never;
            labelTaskNo.Label = Resources.TaskNo;

            var labelDisplayWoNo = b.GetField(b.Path<string>(x => x.DisplayWoNo));
            labelDisplayWoNo.Editability = FieldEditability.Never;
            labelDisplayWoNo.Label = Resources.DisplayWoNo;

            _workflowConfiguration = b.GetField(b.Path<long>(x => x.Filter.ConfigurationSeq));
            _workflowConfiguration.Label = Resources.ConfigApplied;

            // InsertingOrUpdating fields can be edited only while the form is in an insert or
            // update state. UpdateFormEditState decides that state.
            _workTypeComboField = (ComboField)b.GetField(b.Path<string>(x => x.JtTask.WorkTypeId));
            _workTypeComboField.Editability = FieldEditability.InsertingOrUpdating;
            _workTypeField = b.GetField(b.Path<string>(x => x.JtTask.WorkTypeId));
            b.AddValueChangeListener(b.Path<string>(x => x.JtTask.WorkTypeId), WorkTypeId_ValueChanged);

            _priorityComboField = (ComboField)b.GetField(b.Path<string>(x => x.JtTask.PriorityId));
            _priorityComboField.Editability = FieldEditability.InsertingOrUpdating;
            _priorityField = b.GetField(b.Path<string>(x => x.JtTask.PriorityId));
            _priorityField.Name = Resources.Priority;
            b.AddValueChangeListener(b.Path<string>(x => x.JtTask.PriorityId), PriorityId_ValueChanged);

            _taskDiscoveryComboField = (ComboField)b.GetField(b.Path<string>(x => x.JtTask.ErrorDiscoverCode));
            _taskDiscoveryComboField.Editability = FieldEditability.InsertingOrUpdating;
            _errorDiscoveryField = b.GetField(b.Path<string>(x => x.JtTask.ErrorDiscoverCode));
            _errorDiscoveryField.Name = Resources.Discovery;
            b.AddValueChangeListener(b.Path<string>(x => x.JtTask.ErrorDiscoverCode), ErrorDiscoverCode_ValueChanged);

            _taskSymptonComboField = (ComboField)b.GetField(b.Path<string>(x => x.JtTask.ErrorSymptom));
            _taskSymptonComboField.Editability = FieldEditability.InsertingOrUpdating;
            // The listener is registered by field id rather than by path, but it watches the same
            // ErrorSymptom field.
            b.AddValueChangeListener(_taskSymptonComboField.Id, SymptomId_ValueChanged);
            _taskSymptonComboField.Name = Resources.Symptom;

            // Site and TaskSeq are never editable. Description and LongDescription follow the
            // form's edit state.
            b.GetField(b.Path<string>(x => x.JtTask.Site)).Editability = FieldEditability.Never;
            b.GetField(b.Path<long>(x => x.JtTask.TaskSeq)).Editability = FieldEditability.Never;
            b.GetField(b.Path<string>(x => x.JtTask.Description)).Editability = FieldEditability.InsertingOrUpdating;
            b.GetField(b.Path<string>(x => x.JtTask.LongDescription)).Editability = FieldEditability.InsertingOrUpdating;

            //Links/Navigation buttons
            _cmdNavigateToTaskConnectedExecutionInstances = (CommandField) b.AddField<string>(x => x.ViewTaskConnectedExecutionInstances);
            // The task-connected command gets a fixed name, while the work order command is named
            // from a resource.
            _cmdNavigateToTaskConnectedExecutionInstances.Name = "TaskConnectedExecutionInstances";
            _cmdNavigateToTaskConnectedExecutionInstances.SetCommandAction(OnViewTaskConnectedExecutionInstances, false);
            
            _cmdNavigateToWorkOrderExecutionInstances = (CommandField) b.AddField<string>(x => x.ViewWorkOrderConnectedExecutionInstances);
            _cmdNavigateToWorkOrderExecutionInstances.Name = Resources.ViewConnectedWorkAssignments;
            _cmdNavigateToWorkOrderExecutionInstances.SetCommandAction(OnViewWorkOrderConnectedExecutionInstances, false);  

            //PM-Action
            _pmHeader = b.AddHeaderField(PmHeaderFieldId, Resources.PreventiveMaintenance);
            _pmNoField = b.GetField(b.Path<long>(x => x.PmAction.PmNo));
            _pmRevisionField = b.GetField(b.Path<string>(x => x.PmAction.PmRevision));
            _pmContractField = b.GetField(b.Path<string>(x => x.PmAction.Contract));
            _pmStateField = b.GetField(b.Path<string>(x => x.PmAction.State));

            // Duration and allocated hours are shown with the currency number format and two
            // decimal places.
            _durationField = (DoubleField)b.GetField(b.Path<double?>(x => x.JtTask.Duration));
            _durationField.NumberFormat = NumberFormat.Currency;
            _durationField.DecimalPlaces = 2;

            //Allocated hours
            _allocatedHoursField = (DoubleField)b.GetField(b.Path<double?>(x => x.JtExecutionInstance.AllocatedHours));
            _allocatedHoursField.NumberFormat = NumberFormat.Currency;
            _allocatedHoursField.DecimalPlaces = 2;

            //Layouts
            b.SetLayout(new[] {
                //workflow rows
                    new[] { labelDisplayWoNo.Id },
                    new[] { _cmdNavigateToWorkOrderExecutionInstances.Id },

                //Job Card rows
                    new[] { labelTaskNo.Id },
                    new[] { _cmdNavigateToTaskConnectedExecutionInstances.Id },
                    new[] { b.Path<string>(x => x.JtTask.Site) },
                    new[] { b.Path<string>(x => x.JtTask.Description) },
                    new[] { b.Path<string>(x => x.JtTask.WorkTypeId) },
                    new[] { b.Path<string>(x => x.JtTask.PriorityId) },
                    new[] { b.Path<string>(x => x.JtTask.ErrorDiscoverCode) },
                    new[] { _taskSymptonComboField.Id },
                    new[] { b.Path<string>(x => x.JtTask.LongDescription) },

                    //Config
                    new[] { _workflowConfiguration.Id },

                    //Preventive Maintenance Action
                    new[] { _pmHeader.Id },
                    new[] { _pmNoField.Id, _pmRevisionField.Id },
                    new[] { _pmContractField.Id },
                    new[] { _pmStateField.Id }
            });

            return b.Form;
        }

        /// <summary>
        /// Navigates to historical tasks for the work order only when ActualObjConnLuName is set
        /// and the permission allows historical tasks. A null WoNo is passed as 0.
        /// </summary>
        private void OnViewWorkOrderConnectedExecutionInstances()
        {
            if (_jtTask.ActualObjConnLuName != null && _permissions.CanUseHistoricalTasks())
            {
                var navParam = HistoricalExecutionInstancesNavParam.Create(JtTask.WoNo.GetValueOrDefault(),
                    HistoricalExecutionInstancesNavParam.Intentions.ConnectedWorkAssignments,
                    _jtExecutionInstance);
                _appNavigationService.NavigateToHistoricalTasks(navParam);
            }
        }

        /// <summary>
        /// Does the same as the work order command, but keyed by the task sequence and marked with
        /// the task-connected intention.
        /// </summary>
        private void OnViewTaskConnectedExecutionInstances()
        {
            if (_jtTask.ActualObjConnLuName != null && _permissions.CanUseHistoricalTasks())
            {
                var navParam = HistoricalExecutionInstancesNavParam.Create(JtTask.TaskSeq,
                    HistoricalExecutionInstancesNavParam.Intentions.TaskConnectedWorkAssignments,
                    _jtExecutionInstance);
                _appNavigationService.NavigateToHistoricalTasks(navParam);
            }
        }

        /// <summary>
        /// A null selectableData sets all four item sources to null, which is what happens on the
        /// task-only and cleared paths.
        /// </summary>
        private void PopulateComboItems(EiSelectableData selectableData)
        {
            _workTypeComboField.ItemsSource = selectableData?.WorkTypes;
            _taskDiscoveryComboField.ItemsSource = selectableData?.Discoveries;
            _priorityComboField.ItemsSource = selectableData?.Priorities;
            _taskSymptonComboField.ItemsSource = selectableData?.Symptoms;
        }

        /// <summary>
        /// Starts from _editableForm and then forces read-only when there is no work task or it is
        /// on hold. It also forces read-only when the task is not to be planned and its state is
        /// completed, incompleted or cancelled. For example, a Cancelled instance with IsToPlan
        /// false becomes read-only, but with IsToPlan true it keeps its state.
        /// </summary>
        private void UpdateFormEditState()
        {
            Form.EditState =  _editableForm ? FieldEditState.Update : FieldEditState.ReadOnly;

            var workTask = _eid?.WorkTask;
            // && binds tighter than ||, so the status check applies only when IsToPlan is false.
            if (workTask == null || workTask.IsOnHold || !workTask.IsToPlan && workTask.JtExecutionInstance.Objstate.GetValueOrDefault().IsIn(
                    JtExecutionInstanceStates.Completed,
                    JtExecutionInstanceStates.Incompleted,
                    JtExecutionInstanceStates.Cancelled))
            {
                Form.EditState = FieldEditState.ReadOnly;
            }
        }

        /// <summary>
        /// The header's visibility is worked out once from PmAction and then copied to the four PM
        /// fields, so they always match.
        /// </summary>
        private void UpdateFieldStates()
        {
            _pmHeader.IsVisible = PmAction != null;
            _pmNoField.IsVisible = _pmHeader.IsVisible;
            _pmRevisionField.IsVisible = _pmHeader.IsVisible;
            _pmContractField.IsVisible = _pmHeader.IsVisible;
            _pmStateField.IsVisible = _pmHeader.IsVisible;
        }
        
        /// <summary>
        /// The four handlers below each raise their own flag only for changes whose source is
        /// Observer. Changes reported with any other source are ignored.
        /// </summary>
        private void SymptomId_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                _symptomIdChanged = true;
            }
        }

        private void WorkTypeId_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                _workTypeIdChanged = true;
            }
        }

        private void PriorityId_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                _priorityIdChanged = true;
            }
        }

        private void ErrorDiscoverCode_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                _errorDiscoverCodeChanged = true;
            }
        }

        /// <summary>
        /// Calls InitializeData without awaiting it. With a null task none of the number checks
        /// reach an awaited lookup, so the clearing finishes before Clear returns.
        /// </summary>
        public override void Clear()
        {
            InitializeData(null, null, null, null, null, 0, 0, false, null);
        }

        /// <summary>
        /// Loads a task without an execution instance, so the form is read-only. It gets zero
        /// connected counts, hidden connected commands and no combo items.
        /// </summary>
        public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            _eid = await _dataHandler.GetTaskDetailItemAsync(mobileWorkOrderSeq, taskSeq);

            if (_eid == null)
            {
                await InitializeData(null, null, null, null, null, 0, 0, false, null);
            }
            else
            {
                _editableForm = false;
                await InitializeData(_eid.TaskData?.ActiveWorkOrder, _eid.TaskData?.JtTask, null, _eid.PmAction, _eid.ActualObject, 0, 0, false, null);
            }
        }

        /// <summary>
        /// Loads an execution instance, its editability, the connected counts, the combo data and
        /// the matching workflow configuration, then binds them through InitializeData.
        /// </summary>
        public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
        {
            _eid = await _dataHandler.GetExecutionInstanceDetailAsync(mobileWorkOrderSeq);

            if (_eid == null)
            {
                await InitializeData(null, null, null, null, null, 0, 0, false, null);
            }
            else
            {
                var workTask = _eid.WorkTask;
                var jtTask = workTask?.JtTask;
                // A non-null isFormEditable skips the workflow query. OnSaveChangesAsync and
                // OnCancelChangesAsync pass nothing, so editability is checked again after each
                // save or cancel.
                _editableForm = isFormEditable ?? await _dataHandler.IsActionAllowedByWorkflow(workTask, "EDIT_WORK_ASSIGNMENT");
                // The permission is checked first. Because of && the workflow query for connected
                // assignments does not run without that permission.
                var showConnected = _permissions.CanUseHistoricalTasks() &&
                                await _dataHandler.IsActionAllowedByWorkflow(workTask, "CONNECTED_WORK_ASSIGNMENTS");
                var woConnectedWAs = 0;
                var taskConnectedWAs = 0;
                // Without a task row both counts stay 0, which later disables both connected
                // commands.
                if (jtTask != null)
                {
                    woConnectedWAs = await _dataHandler.GetWorkOrderConnectedMobileObjectEisCount(jtTask.WoNo.GetValueOrDefault(), jtTask.TaskSeq, workTask.ExecutionInstanceSeq);
                    taskConnectedWAs = await _dataHandler.GetTaskConnectedMobileObjectEisCount(jtTask.TaskSeq, workTask.ExecutionInstanceSeq);
                }
                var selectableData = await _dataHandler.GetWorkTypesPrioritiesDiscoveriesSymptomsDataAsync();

                // Filter is set before InitializeData, because InitializeData does not touch it.
                Filter = await _dataHandler.GetMatchingWorkflowConfiguration(jtTask);
                await InitializeData(workTask.ActiveWorkOrder, jtTask, workTask.JtExecutionInstance, _eid.PmAction, _eid.ActualObject, woConnectedWAs, taskConnectedWAs, showConnected, selectableData);
            }
        }

        /// <summary>
        /// Rebinds the form to a new set of rows and resets all change tracking. It ends after the
        /// server-key lookups below, so a caller that awaits it sees the bound values. Passing
        /// nulls and zeros empties the form.
        /// </summary>
        private async Task InitializeData(
            ActiveWorkOrderRow activeWorkOrder,
            JtTaskRow jtTask,
            JtExecutionInstanceRow executionInstance,            
            PmActionRow pmAction,
            EquipmentObjectRow actualObject,
            int workOrderConnectedEI,
            int taskConnectedEI,
            bool showConnected,
            EiSelectableData selectableData)
        {
            // Detaches the handler from the old row before JtTask is replaced. Otherwise edits on
            // a row that is no longer shown would still set HasChanges.
            if (JtTask != null)
            {
                JtTask.PropertyChanged -= Task_PropertyChanged;
            }

            _priorityIdChanged = false;
            _workTypeIdChanged = false;
            _symptomIdChanged = false;
            _errorDiscoverCodeChanged = false;

            // Validation messages from the previous row are cleared before the new data is bound.
            Form.ClearValidation();

            // Pending changes are forgotten before the new row is attached, so nothing from the
            // previous row can be submitted later.
            _updateHandler.ForgetChanges();
            HasChanges = false; //reseting changeTracking

            JtTask = jtTask;
            JtExecutionInstance = executionInstance;
            PmAction = pmAction;
            _actualObject = actualObject;
            // Saved per binding so that a rejected symptom change falls back to the value that was
            // loaded.
            _orgErrorSymptom = jtTask?.ErrorSymptom;

            // A positive task sequence and work order number are shown as they are. Negative
            // numbers are taken to be local keys and are shown through their server key when one
            // exists. Otherwise TaskNo and DisplayWoNo are cleared.
            if (JtTask?.TaskSeq > 0 && JtTask?.WoNo > 0)
            {
                // Example: TaskSeq 12 and WoNo 34 show TaskSeqDisplay and "34". TaskSeq −5 with
                // WoNo −3 shows both server keys if they exist. TaskSeq −5 with WoNo 34 shows a
                // server key and "34". TaskSeq 12 with WoNo −3, or a null WoNo, clears both.
                TaskNo = jtTask?.TaskSeqDisplay;
                DisplayWoNo = $"{jtTask?.WoNo}";
            }
            else if ((JtTask?.TaskSeq < 0 && JtTask?.WoNo < 0 || JtTask?.TaskSeq < 0 && JtTask?.WoNo > 0) && await _dataHandler.IsServerKeyPresent(JtTask.TaskSeq))
            {
                TaskNo = await _dataHandler.GetTaskSeqServerKey(JtTask.TaskSeq);
                DisplayWoNo = JtTask?.WoNo < 0 ? await _dataHandler.GetWoNoServerKey(Convert.ToInt64(JtTask?.WoNo)) : $"{jtTask?.WoNo}"; 
            }
            else
            {
                TaskNo = null;
                DisplayWoNo = null;
            }
  
            // For example, a count of 3 shows the label with "(3)" and enables the command. A
            // count of 0 still shows it when showConnected is true, but it cannot execute.
            ViewTaskConnectedExecutionInstances = $"{Resources.TaskConnectedWorkAssignments} ({taskConnectedEI})";
            _cmdNavigateToTaskConnectedExecutionInstances.CanExecute = taskConnectedEI > 0;
            _cmdNavigateToTaskConnectedExecutionInstances.IsVisible = showConnected;

            ViewWorkOrderConnectedExecutionInstances = $"{Resources.ConnectedWorkAssignments} ({workOrderConnectedEI})";
            _cmdNavigateToWorkOrderExecutionInstances.CanExecute = workOrderConnectedEI > 0;
            _cmdNavigateToWorkOrderExecutionInstances.IsVisible = showConnected;

            // Combo items, edit state and PM visibility are refreshed after the rows are assigned,
            // because they read the new values.
            PopulateComboItems(selectableData);
            UpdateFormEditState();
            UpdateFieldStates();

            // The subscription and attachment come last, so none of the assignments made while
            // rebinding reaches Task_PropertyChanged.
            if (JtTask != null)
            {
                JtTask.PropertyChanged += Task_PropertyChanged;
                _updateHandler.Attach(JtTask);
            }
        }

        /// <summary>
        /// Any property change on the bound row sets HasChanges. Only InitializeData clears it
        /// again.
        /// </summary>
        private void Task_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //Since we have already attached ROW to Updatehandler, we just needed to flag changes 
            HasChanges = true;
        }

        /// <summary>
        /// Does nothing without a task. With a contract, a work type or priority change needs
        /// confirmation, and declining returns before anything is submitted. A symptom change then
        /// adjusts class, error type and error cause. After that the update handler submits and the
        /// instance is reloaded.
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            //Rows
            if (JtTask == null) return;
            if (JtTask.ContractId != null)
            {
                // The message is formatted with the priority field name first and the work type
                // field name second.
                if ((_workTypeIdChanged || _priorityIdChanged) && !await (_dialogService.Confirm(
                    null,
                    string.Format(Resources.ChangingObject2, _priorityField.Name, _workTypeField.Name),
                    confirmButtonText: Resources.Yes)))
                {
                    return;
                }
            }

            // Only a symptom change flagged by its listener triggers the class lookup below. It
            // uses the class and symptom now on the row.
            if (_symptomIdChanged)
            {
                var symptom = await _dataHandler.GetClassErrorSymptom(JtTask?.ItemClassId, JtTask?.ErrorSymptom);
                if (symptom == null) //this symptom is not for this WAs class, should warn for changing the class
                {
                    if (!await _dialogService.Confirm(
                        null,
                        string.Format(Resources.SymtomWarningMsg, _taskSymptonComboField.Value),
                         confirmButtonText: Resources.Yes))
                    {
                        JtTask.ErrorSymptom = _orgErrorSymptom; //they dont choose symptom change of it then it is needed to be resetted.
                    }
                    else
                    {
                        // Accepting a symptom from outside the class clears the class together
                        // with the error type and cause that depend on it.
                        JtTask.ItemClassId = null;
                        JtTask.ErrorType = null;
                        JtTask.ErrorCause = null;
                    }
                }
                else
                {
                    // The first error type found for the symptom is used. A cause is filled in
                    // only when exactly one cause matches, so with two or more causes ErrorCause
                    // keeps its old value.
                    var types = await _dataHandler.GetErrorTypesFromSymptom(JtTask?.ItemClassId, JtTask?.ErrorSymptom, JtTask?.ItemClassFunction);
                    if ((types == null) || (!types.Any()))
                    {
                        JtTask.ErrorType = null;
                        JtTask.ErrorCause = null;
                    }
                    else
                    {
                        var type = types.FirstOrDefault();
                        JtTask.ErrorType = type?.ErrType;
                        var causes = await _dataHandler.GetErrorCausesFromType(JtTask?.ItemClassId, JtTask?.ErrorType, JtTask?.ItemClassFunction, JtTask?.FailingComponent);
                        if ((causes != null) && (causes.Count() == 1))
                        {
                            var cause = causes.FirstOrDefault();
                            JtTask.ErrorCause = cause?.ErrCause;
                        }
                    }
                }
            }
            //Commit atomically
            await _updateHandler.SubmitChangesAsync();
    
            //Update ui again
            await LoadExecutionInstanceAsync(_eid.MobileWorkOrderSeq);
        }

        /// <summary>
        /// Clears old messages and passes only if all required fields are filled. No other rule is
        /// checked here.
        /// </summary>
        protected override bool OnValidate()
        {
            Form.ClearValidation();

            var resultOk = true;
            if (!Form.ValidateRequiredFields())
            {
                resultOk = false;
            }
            return resultOk;
        }

        /// <summary>
        /// Cancelling reloads the execution instance, and InitializeData then forgets the pending
        /// changes and rebinds the rows as stored.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await LoadExecutionInstanceAsync(_eid.MobileWorkOrderSeq);
        }

        /// <summary>
        /// Delegates to the base class's asynchronous validation.
        /// </summary>
        public override async Task<bool> ValidateForm()
        {
            return await base.ValidateAsync();
        }
    }
}
