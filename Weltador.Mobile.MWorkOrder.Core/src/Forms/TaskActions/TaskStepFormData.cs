/*
 * Backs a task step detail form. It builds the field layout once, then loads a task step, its
 * equipment object and its work task through the data handler. From these it decides which
 * commands are offered and whether the form can be edited. Every load goes through the private
 * LoadTaskStepAsync, which computes the command flags with a TaskStepHandler and then calls
 * InitializeTaskStep; that method swaps the row, resets change tracking and runs UpdateFormState
 * and then UpdateFieldStates. Status toggles, cancellation and saves are submitted through an
 * update handler and followed by a reload. Next and previous walk the sequence list kept from the
 * last load, except on Windows, where NextTaskStep is raised for the host to handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Events.Events;
using ComboField = WelriVio.UI.Fields.ComboField;
using HyperlinkField = WelriVio.UI.Fields.HyperlinkField;
using NumberExtensions = Weltador.Mobile.MWorkOrder.Data.Utility.NumberExtensions;
using OperatingSystem = WelriVio.Utility.OperatingSystem;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
    /// <summary>
    /// Form data for viewing (and editing) a task step.
    /// </summary>
    public class TaskStepFormData : FormData
    {
        /// <summary>
        /// Name handed to CreateFormBuilder in OnSetupForm to pick the form definition the builder
        /// starts from.
        /// </summary>
        private const String TaskStepDetailFormName = "TaskSteps";

        /// <summary>
        /// Set when the form is saved on Windows.
        /// </summary>
        public bool IsFormUpdatedByUser { get; set; }

        // Data
        private JtTaskStepRow _taskStep;
        private EquipmentObjectRow _equipmentObject;
        /// <summary>
        /// Formatted coordinate text for the hyperlink field; InitializeTaskStep sets it to null
        /// when either coordinate is missing, and UpdateFieldStates then hides that field.
        /// </summary>
        private String _latitudeLongitude;
        private String _measurementsLink;
        private String _picturesLink;
        private String _newWorkOrderLink;
        private String _objectId;
        /// <summary>
        /// Backing flag for DisplayDocumentDetails; the property getter also requires a document
        /// permission, so the property can read false while this flag is true.
        /// </summary>
        private Boolean _displayDocumentDetails;
        private Boolean _hasPictures;
        private Boolean _displayPictureDetails;
        private Boolean _hasMeasurements;
        private Boolean _displayMeasurementDetails;
        private String _docLabel;
        /// <summary>
        /// Built fresh on each load in LoadTaskStepAsync for the current WorkTask, and used there
        /// to decide which commands are offered.
        /// </summary>
        private TaskStepHandler _handler;
        /// <summary>
        /// Map coordinates chosen in InitializeTaskStep, taking the step's own values first and the
        /// equipment object's as fallback; OnLatLngClicked passes them on unrounded.
        /// </summary>
        private Double? _mapLatitude;
        private Double? _mapLongitude;

        private readonly IUser _userInfo;
        // Constant injection
        private readonly IDataHandler _data;
        private readonly IUiController _uiController;
        private readonly IUpdateHandler _updateHandler;
        private readonly IAppPermissions _permissions;
        private readonly IAppNavigationService _appNavigationService;
        private readonly IWizardDialogService _wizardDialogService;
        private readonly ITaskStepsHandler _taskStepsHandler;

        // For the layout

        private TextField _remarkField;
        private Field _objStateField;
        private CommandField _viewAttachedDocumentField;
        private CommandField _viewDocumentSectionField;
        private CommandField _viewAddNewTaskField;
        private CommandField _viewAddNewWorkField;
        private CommandField _viewPictureSectionField;
        private CommandField _cancelTaskStepField;
        private CommandField _viewAddMeasurementsField;
        private CommandField _cmdLatLongField;
        private CommandField _loadNextTaskStepField;
        private CommandField _loadPreviousTaskStepField;
        private CommandField _changeStatusTaskStepField;

        // For approve function 
        private Boolean _showAddTask = false;
        /// <summary>
        /// Command flags written by LoadTaskStepAsync (the navigation pair also by
        /// GetAdjecentTaskStepListDataImpl); they reach the commands and fields only when
        /// UpdateFieldStates runs.
        /// </summary>
        private Boolean _showAddWO = false;
        private Boolean _showPictures = false;
        private Boolean _showDocuments = false;
        private Boolean _showMeasurements = false;
        private Boolean _showLoadingNext = true;
        private Boolean _showLoadingPrevious = false;
        /// <summary>
        /// Re-entry guard for GetAdjecentTaskStepListDataImpl: while one navigation is still
        /// awaiting its load, further next or previous requests are ignored.
        /// </summary>
        private bool _isLoadingNext;

        /// <summary>
        /// Task row of the step currently shown, kept so in-place navigation can load a sibling
        /// step without fetching the work task again.
        /// </summary>
        private JtTaskRow _jtTask;
        /// <summary>
        /// Ordered task step sequences that next and previous step through; replaced with a copy on
        /// every load.
        /// </summary>
        private List<long> _filteredTaskStepSeqIds;

        public TaskStepFormData(
            IDataHandler data,
            IUiController uiController,
            IUpdateHandler updateHandler,
            IAppPermissions permissions,
            IAppNavigationService appNavigationService,
            IWizardDialogService wizardDialogService,
            IUser userInfo,
            ITaskStepsHandler taskStepsHandler)
        {
            _data = data;
            _uiController = uiController;
            _updateHandler = updateHandler;
            _permissions = permissions;
            _appNavigationService = appNavigationService;
            _wizardDialogService = wizardDialogService;
            _userInfo = userInfo;
            _taskStepsHandler = taskStepsHandler;

            // Starts empty, so a navigation request before any load finds no index and does
            // nothing.
            _filteredTaskStepSeqIds = new List<long>();

            // The commands are created before SetupForm because OnSetupForm passes these instances
            // to AddCommandField; created later, the fields would be bound to null.
            ViewAttachedDocumentCommand = Command.FromMethod(this.OnViewAttachedDocumentCommand);
            ViewDocumentSectionCommand = Command.FromMethod(this.OnViewDocumentSectionCommand);
            ViewPictureSectionCommand = Command.FromMethod(this.OnViewPictureSectionCommand);
            AddNewMeasurementCommand = Command.FromMethod(this.OnViewMeasurementSectionCommand);
            LoadNextTaskStepCommand = Command.FromAsyncMethod(this.OnLoadNextTaskStepCommand);
            LoadPreviousTaskStepCommand = Command.FromAsyncMethod(this.OnLoadPreviousTaskStepCommand);
            CancelTaskStepCommand = Command.FromAsyncMethod(this.OnCancelTaskStepCommand);
            AddNewTaskCommand = Command.FromMethod(OpenAddTask);
            AddNewWorkCommand = Command.FromMethod(OpenNewWork);
            ChangeTaskStepStatusCommand = Command.FromAsyncMethod(this.OnChangeTaskStepStateCommand);

            // Setup the UI form
            SetupForm();

            // TaskStep is still null here, so UpdateFormState makes the form read-only.
            // UpdateFieldStates dereferences the command fields assigned in OnSetupForm, so both
            // calls have to stay after SetupForm.
            UpdateFormState();
            UpdateFieldStates();
        }


        public JtTaskStepRow TaskStep
        {
            get { return _taskStep; }
            set
            {
                if (_taskStep == value) return;
                _taskStep = value;
                OnPropertyChanged(() => TaskStep);
            }
        }

        public EquipmentObjectRow EquipmentObject
        {
            get { return _equipmentObject; }
            set
            {
                if (_equipmentObject == value) return;
                _equipmentObject = value;
                OnPropertyChanged(() => EquipmentObject);
            }
        }

        public String LatitudeLongitude
        {
            get { return _latitudeLongitude; }
            set
            {
                if (_latitudeLongitude == value) return;
                _latitudeLongitude = value;
                OnPropertyChanged(() => LatitudeLongitude);
            }
        }

        public String MeasurementsLink
        {
            get { return _measurementsLink; }
            set
            {
                if (_measurementsLink == value) return;
                _measurementsLink = value;
                OnPropertyChanged(() => MeasurementsLink);
            }
        }

        public String PicturesLink
        {
            get { return _picturesLink; }
            set
            {
                if (_picturesLink == value) return;
                _picturesLink = value;
                OnPropertyChanged(() => PicturesLink);
            }
        }

        public String NewWorkOrderLink
        {
            get { return _newWorkOrderLink; }
            set
            {
                if (_newWorkOrderLink == value) return;
                _newWorkOrderLink = value;
                OnPropertyChanged(() => NewWorkOrderLink);
            }
        }

        public String ObjectId
        {
            get { return _objectId; }
            set
            {
                if (_objectId == value) return;
                _objectId = value;
                OnPropertyChanged(() => ObjectId);
            }
        }

        public Boolean DisplayDocumentDetails
        {
            // Shown only when the section was requested and the user may either add a new document
            // or add a document revision.
            get { return _displayDocumentDetails && (_permissions.CanAddNewDocument() || _permissions.CanAddDocumentRevision()); }
            set
            {
                if (_displayDocumentDetails != value)
                {
                    _displayDocumentDetails = value;
                    OnPropertyChanged(() => DisplayDocumentDetails);
                }

                // This check runs on every set, even when the value does not change, and on
                // Windows it locks the whole form read-only while the document section is open.
                // Setting the flag to false does not restore editing; the next UpdateFormState
                // call decides that.
                if (_displayDocumentDetails && Behaviours.ForWindowsOSSpecific)
                {
                    Form.EditState = FieldEditState.ReadOnly;
                }
            }
        }

        public Boolean HasPictures
        {
            get { return _hasPictures; }
            set
            {
                if (_hasPictures != value)
                {
                    _hasPictures = value;
                    OnPropertyChanged(() => HasPictures);
                }
            }
        }

        public Boolean DisplayPictureDetails
        {
            get { return _displayPictureDetails; }
            set
            {
                if (_displayPictureDetails != value)
                {
                    _displayPictureDetails = value;
                    OnPropertyChanged(() => DisplayPictureDetails);
                }

                // Same Windows rule as the document section: while the picture section is open,
                // the form is read-only.
                if (_displayPictureDetails && Behaviours.ForWindowsOSSpecific)
                {
                    Form.EditState = FieldEditState.ReadOnly;
                }
            }
        }

        public Boolean HasMeasurements
        {
            get { return _hasMeasurements; }
            set
            {
                if (_hasMeasurements != value)
                {
                    _hasMeasurements = value;
                    OnPropertyChanged(() => HasMeasurements);
                }
            }
        }

        public Boolean DisplayMeasurementDetails
        {
            get { return _displayMeasurementDetails; }
            set
            {
                if (_displayMeasurementDetails != value)
                {
                    _displayMeasurementDetails = value;
                    OnPropertyChanged(() => DisplayMeasurementDetails);
                }

                // Same Windows rule for the measurement section.
                if (_displayMeasurementDetails && Behaviours.ForWindowsOSSpecific)
                {
                    Form.EditState = FieldEditState.ReadOnly;
                }
            }
        }

        public String DocLabel
        {
            get { return _docLabel; }
            set
            {
                if (_docLabel == value) return;
                _docLabel = value;
                OnPropertyChanged(() => DocLabel);
            }
        }

        public Command ViewAttachedDocumentCommand { get; private set; }

        public Command ViewDocumentSectionCommand { get; private set; }

        public Command CancelTaskStepCommand { get; private set; }

        public Command AddNewTaskCommand { get; private set; }

        public Command AddNewWorkCommand { get; private set; }

        public Command ViewPictureSectionCommand { get; private set; }

        public Command AddNewMeasurementCommand { get; private set; }

        public Command LatLngCommand { get; private set; }

        public Command LoadNextTaskStepCommand { get; private set; }

        public Command LoadPreviousTaskStepCommand { get; private set; }

        public Command ChangeTaskStepStatusCommand { get; private set; }

        /// <summary>
        /// Set by the public LoadTaskStepAsync and cleared by LoadEmpty. Next and previous, change
        /// status, add task and new work all do nothing while it is null.
        /// </summary>
        public WorkTask WorkTask { get; private set; }

        /// <summary>
        /// Raised from the lat-long field with the name of the source row type and the unrounded
        /// coordinates.
        /// </summary>
        public event EventHandler<LocationEventArgs> LatLngActivated;

        /// <summary>
        /// Raised on Windows in place of an in-place load. It carries the current step and the
        /// direction, and the subscriber carries out the navigation.
        /// </summary>
        public event EventHandler<TaskStepChangedEventArgs> NextTaskStep;

        #region Private methods - Form Setup


        /// <summary>
        /// Setup the form layout for this form. This is only done once for this form.
        /// </summary>
        protected override Form OnSetupForm()
        {
            // Create a new form builder from the database table
            FormBuilder<TaskStepFormData> formBuilder = _uiController.CreateFormBuilder(this, TaskStepDetailFormName);

            // Add the fields for the rows to the form
            formBuilder.AddRowFields(x => x.TaskStep, true);
            formBuilder.AddRowFields(x => x.EquipmentObject);

            // Overrides for edit field types
            formBuilder.OverrideFieldType(formBuilder.Path(x => x.TaskStep.Objstate), typeof(ComboField));
            // The combined coordinate text is shown as a hyperlink, and its command is set to
            // OnLatLngClicked below.
            formBuilder.OverrideFieldType(formBuilder.Path(x => x.LatitudeLongitude), typeof(HyperlinkField));

            // Store local references to some fields so we can update changes
            _remarkField = (TextField)formBuilder.GetField(formBuilder.Path(x => x.TaskStep.Remark));
            // The state field is renamed and marked required, so the required-field check in
            // OnValidate fails when it is empty.
            _objStateField = formBuilder.GetField(formBuilder.Path(x => x.TaskStep.Objstate));
            _objStateField.Name = Resources.State;
            _objStateField.IsRequired = true;

            // Remark can be edited only while updating. State is never edited directly and changes
            // only through the change-status and cancel commands.
            formBuilder.SetFieldEditability(formBuilder.Path(x => x.TaskStep.Remark), FieldEditability.Updating);
            formBuilder.SetFieldEditability(formBuilder.Path(x => x.TaskStep.Objstate), FieldEditability.Never);
            // Add the command fields to the form
            _cmdLatLongField = (HyperlinkField)formBuilder.AddField(x => x.LatitudeLongitude);
            _cmdLatLongField.Name = Resources.ShortLatitudeLongitude;
            _cmdLatLongField.Command = Command.FromMethod(OnLatLngClicked);
            _cmdLatLongField.Symbol = CommandSymbol.Map;
            _cancelTaskStepField = formBuilder.AddCommandField(nameof(this.CancelTaskStepCommand), Resources.CancelStep, this.CancelTaskStepCommand);
            _viewAttachedDocumentField = formBuilder.AddCommandField(nameof(this.ViewAttachedDocumentCommand), Resources.ViewDocuments, this.ViewAttachedDocumentCommand);
            _viewDocumentSectionField = formBuilder.AddCommandField(nameof(this.ViewDocumentSectionCommand), Resources.AddDocuments, this.ViewDocumentSectionCommand);
            _viewPictureSectionField = formBuilder.AddCommandField(nameof(this.ViewPictureSectionCommand), Resources.AddPictures, this.ViewPictureSectionCommand);
            _loadNextTaskStepField = formBuilder.AddCommandField(nameof(this.LoadNextTaskStepCommand), Resources.Next + " >>", this.LoadNextTaskStepCommand);
            // Both navigation fields stay visible; whether they can be used comes from their
            // commands' IsEnabled, set in UpdateFieldStates.
            _loadNextTaskStepField.IsReadOnly = true;
            _loadNextTaskStepField.IsVisible = true;
            _loadPreviousTaskStepField = formBuilder.AddCommandField(nameof(this.LoadPreviousTaskStepCommand), "<< " + Resources.Previous, this.LoadPreviousTaskStepCommand);
            _loadPreviousTaskStepField.IsReadOnly = true;
            _loadPreviousTaskStepField.IsVisible = true;
            // The change-status field exists only when this behaviour is on; the layout and
            // UpdateFieldStates check the same flag before touching the field, so it is never read
            // while null.
            if (Behaviours.ShowTaskStepChangeStatus)
            {
                _changeStatusTaskStepField = formBuilder.AddCommandField(nameof(this.ChangeTaskStepStatusCommand), Resources.ChangeStatus, this.ChangeTaskStepStatusCommand);
                _changeStatusTaskStepField.IsVisible = true;
            }
            _viewAddNewTaskField = formBuilder.AddCommandField(nameof(this.AddNewTaskCommand), Resources.AddTask, this.AddNewTaskCommand);
            _viewAddNewWorkField = formBuilder.AddCommandField(nameof(this.AddNewWorkCommand), Resources.AddNewWork, this.AddNewWorkCommand);
            _viewAddMeasurementsField = formBuilder.AddCommandField(nameof(this.AddNewMeasurementCommand), Resources.AddMeasurements, this.AddNewMeasurementCommand);

            // Now tell the FormBuilder the layout of the form.

            List<String[]> layout = new List<String[]>();
            // Each array is one layout row, in display order; the previous and next fields share a
            // single row further down.
            layout.Add(new string[] { formBuilder.Path(x => x.TaskStep.OrderNo) });
            layout.Add(new string[] { formBuilder.Path(x => x.TaskStep.Description) });
            layout.Add(new string[] { _objStateField.Id });
            layout.Add(new string[] { formBuilder.Path(x => x.EquipmentObject.MchTypeDesc) });
            layout.Add(new string[] { _cmdLatLongField.Id });
            layout.Add(new string[] { _remarkField.Id });
            layout.Add(new string[] { _viewAttachedDocumentField.Id });
            layout.Add(new string[] { _viewDocumentSectionField.Id });
            layout.Add(new string[] { _viewPictureSectionField.Id });
            layout.Add(new string[] { _viewAddNewTaskField.Id });
            layout.Add(new string[] { _viewAddNewWorkField.Id });
            layout.Add(new string[] { _viewAddMeasurementsField.Id });

            if (Behaviours.ShowTaskStepChangeStatus)
            {
                layout.Add(new string[] { _changeStatusTaskStepField.Id });
            }

            layout.Add(new string[] { _loadPreviousTaskStepField.Id, _loadNextTaskStepField.Id });

            // The cancel field is placed in the layout only when this behaviour is enabled.
            if (Behaviours.ShowCancelTaskStep)
            {
                layout.Add(new string[] { _cancelTaskStepField.Id });
            }

            formBuilder.SetLayout(layout.ToArray());

            // Update isVisible for command fields
            UpdateFieldStates();

            // Return the form
            return formBuilder.Form;
        }

        /// <summary>
        /// Determine whether the task step is editable based on the work task state or the task
        /// step state.
        /// </summary>
        private void UpdateFormState()
        {
            // With no step loaded, nothing on the form can be edited.
            if (TaskStep == null)
            {
                Form.EditState = FieldEditState.ReadOnly;
                return;
            }

            // Read-only when there is no work task, or when its execution instance is Completed,
            // Incompleted or Cancelled. If the instance is in any other state, the step is still
            // read-only when it is itself Cancelled. A null JtExecutionInstance compares unequal to
            // every state, so an instance-less work task counts as open.
            Boolean success = WorkTask == null ||
                    (WorkTask.JtExecutionInstance?.Objstate == JtExecutionInstanceStates.Completed ||
                        WorkTask.JtExecutionInstance?.Objstate == JtExecutionInstanceStates.Incompleted ||
                        WorkTask.JtExecutionInstance?.Objstate == JtExecutionInstanceStates.Cancelled ||
                        WorkTask.JtExecutionInstance?.Objstate == JtExecutionInstanceStates.Cancelled);

            // Even when the work task is open, a cancelled step stays read-only.
            if (!success && TaskStep != null)
            {
                success = TaskStep.Objstate == JtTaskStepStates.Cancelled;
            }

            // This is only the base state. UpdateFieldStates runs afterwards and can still force
            // read-only: an in-progress instance with a Done step gives Update here, then ReadOnly
            // there.
            Form.EditState = success ? FieldEditState.ReadOnly : FieldEditState.Update;
        }

        /// <summary>
        /// Updates the isVisible for field.
        /// </summary>
        private void UpdateFieldStates()
        {
            // Copies the command flags computed at load time onto the commands. Call it again
            // after any change to those flags or to TaskStep.Objstate.
            ViewAttachedDocumentCommand.IsEnabled = _showDocuments;
            ViewDocumentSectionCommand.IsEnabled = _showDocuments;
            ViewPictureSectionCommand.IsEnabled = _showPictures;
            AddNewMeasurementCommand.IsEnabled = _showPictures;
            LoadNextTaskStepCommand.IsEnabled = _showLoadingNext;
            LoadPreviousTaskStepCommand.IsEnabled = _showLoadingPrevious;

            // Cancelling is offered only for a loaded step that is still Notdone.
            CancelTaskStepCommand.IsEnabled = TaskStep != null && TaskStep.Objstate == JtTaskStepStates.Notdone;
            _cancelTaskStepField.IsVisible = true;

            AddNewTaskCommand.IsEnabled = _showAddTask;
            _viewAddNewTaskField.IsVisible = _showAddTask;

            AddNewWorkCommand.IsEnabled = _showAddWO;
            _viewAddNewWorkField.IsVisible = _showAddWO;

            _viewAddMeasurementsField.IsVisible = _showMeasurements;
            // On Windows the add-documents entry is hidden, while view-documents stays visible.
            _viewDocumentSectionField.IsVisible = _showDocuments && !Behaviours.ForWindowsOSSpecific;
            _viewAttachedDocumentField.IsVisible = _showDocuments;
            _viewPictureSectionField.IsVisible = _showPictures;

            _loadNextTaskStepField.IsVisible = true;
            _loadPreviousTaskStepField.IsVisible = true;
            // Only ever tightens the edit state: any step whose state is not Notdone is read-only,
            // even when its work task is still open.
            if (TaskStep != null && TaskStep.Objstate != JtTaskStepStates.Notdone)
            {
                // to make sure that the fields are readonly. If not by previous steps, by this. 
                Form.EditState = FieldEditState.ReadOnly;
            }

            if(Behaviours.ShowTaskStepChangeStatus)
            {
                // The toggle is offered for any loaded step that is not Cancelled, and its field
                // is hidden whenever the command is disabled.
                ChangeTaskStepStatusCommand.IsEnabled = TaskStep != null && TaskStep.Objstate != JtTaskStepStates.Cancelled;
                _changeStatusTaskStepField.IsVisible = ChangeTaskStepStatusCommand.IsEnabled;
            }

            // Hidden when no coordinates could be formatted, for example when both the step and
            // the equipment object lack a longitude.
            _cmdLatLongField.IsVisible = !String.IsNullOrEmpty(LatitudeLongitude);
        }

        /// <summary>
        /// Each section command turns on its own details flag and clears the other two, so at most
        /// one section is open afterwards.
        /// </summary>
        private void OnViewAttachedDocumentCommand()
        {
            OpenDocuments();
            DisplayDocumentDetails = true;
            DisplayPictureDetails = false;
            DisplayMeasurementDetails = false;
        }

        private void OnViewDocumentSectionCommand()
        {
            DisplayDocumentDetails = true;
            AddDocument();
            DisplayPictureDetails = false;
            DisplayMeasurementDetails = false;

        }

        private void OnViewPictureSectionCommand()
        {
            DisplayPictureDetails = true;
            OpenPictures();
            DisplayDocumentDetails = false;
            DisplayMeasurementDetails = false;
        }

        private void OnViewMeasurementSectionCommand()
        {
            DisplayMeasurementDetails = true;
            OpenMeasurements();
            DisplayDocumentDetails = false;
            DisplayPictureDetails = false;
        }

        private async Task OnLoadNextTaskStepCommand()
        {
            await LoadAdjecentTaskStep(Load.Next);
        }

        private async Task OnLoadPreviousTaskStepCommand()
        {
            await LoadAdjecentTaskStep(Load.Previous);
        }

        /// <summary>
        /// Opens the measurement list keyed by the equipment object's contract and code; off
        /// Windows only, and nothing happens without an equipment object.
        /// </summary>
        private void OpenMeasurements()
        {
            if(TaskStep != null && DeviceInfo.OperatingSystem != OperatingSystem.Windows && EquipmentObject != null && _appNavigationService != null)
            {
                _appNavigationService.NavigateToObjectMeasurementList(ObjectNavParam.FromObject(EquipmentObject.Contract, EquipmentObject.MchCode));
            }            
        }

        /// <summary>
        /// Pictures are keyed by the work task, its task sequence and this step's sequence; off
        /// Windows only.
        /// </summary>
        private void OpenPictures()
        {
            if (TaskStep != null && DeviceInfo.OperatingSystem != OperatingSystem.Windows && _appNavigationService != null)
            {
                _appNavigationService.NavigateToPicture(PictureNavParam.FromWorkTask(WorkTask, WorkTask.JtTask.TaskSeq, TaskStep.TaskStepSeq));
            }            
        }

        /// <summary>
        /// Add task and new work both open the new-work screen for this step; only the NewWorkType
        /// passed differs.
        /// </summary>
        private void OpenNewWork()
        {
            if (WorkTask != null && TaskStep != null)
            {
                _appNavigationService.NavigateToNewWork(NewWorkNavParam.FromTaskStep(WorkTask.JtTask, TaskStep, NewWorkNavParam.NewWorkType.StepLogJournal));
            }
        }

        private void OpenAddTask()
        {
            if (WorkTask != null && TaskStep != null)
            {
                _appNavigationService.NavigateToNewWork(NewWorkNavParam.FromTaskStep(WorkTask.JtTask, TaskStep, NewWorkNavParam.NewWorkType.TaskStepAdded));
            }
        }

        /// <summary>
        /// Toggles the state: a Done step becomes Notdone, and a step in any other state becomes
        /// Done.
        /// </summary>
        private async Task OnChangeTaskStepStateCommand()
        {
            if (WorkTask != null && TaskStep != null)
            {
                var taskStep = TaskStep;
                var state = taskStep.Objstate == JtTaskStepStates.Done ? JtTaskStepStates.Notdone : JtTaskStepStates.Done;

                // Setup the _updateHandler to capture any process deviation in the next change
                this._updateHandler.Attach(taskStep);

                taskStep.Objstate = state;
                // The handler method sent with the row is chosen from the new state, so it always
                // matches the direction of the toggle.
                taskStep.HandlerMethod = taskStep.Objstate == JtTaskStepStates.Done ? "Complete__" : "In_Complete__";

                // Send the data to the server
                if (HasChanges)
                {
                    // The edit is submitted straight away, so the flag that
                    // TaskStep_PropertyChanged may have set is cleared and the form does not
                    // report unsaved changes.
                    HasChanges = false;
                }

                await _updateHandler.SubmitChangesAsync();
                // Re-evaluates commands and edit state for the new state; moving to Done, for
                // example, disables cancel and makes the form read-only.
                UpdateFieldStates();
            }
        }

        #endregion

        /// <summary>
        /// Opens the step's document list with its add screen hidden; off Windows only.
        /// </summary>
        private void OpenDocuments()
        {
            if (TaskStep != null && DeviceInfo.OperatingSystem != OperatingSystem.Windows)
            {
                _appNavigationService.NavigateToDocumentList(DocumentNavParam.FromTaskStep(WorkTask.ToKey(), _taskStep.TaskStepSeq, hideAddScreen: true));
            }
        }

        private void AddDocument()
        {
            if (TaskStep != null && DeviceInfo.OperatingSystem != OperatingSystem.Windows)
            {
                _appNavigationService.NavigateToAddDocument(DocumentNavParam.FromTaskStep(WorkTask.ToKey(), _taskStep.TaskStepSeq, false, true));
            }
        }

        private void OnLatLngClicked()
        {
            string tableName = string.Empty;
            // Tells the listener which row the coordinates came from, checking only the latitude.
            // If the step has its own Latitude, the source is JtTaskStepRow. If the step Latitude
            // is null but the equipment has 55.1, _mapLatitude is 55.1 and the source is
            // EquipmentObjectRow. With no latitude at all, the source is also EquipmentObjectRow.
            if (_mapLatitude != null && TaskStep != null)
            {
                tableName = TaskStep.Latitude.HasValue ? nameof(JtTaskStepRow) : nameof(EquipmentObjectRow);
            }
            else
            {
                tableName = nameof(EquipmentObjectRow);
            }
            LatLngActivated?.Invoke(this, new LocationEventArgs(tableName, _mapLatitude, _mapLongitude));
        }

        private async Task LoadAdjecentTaskStep(Events.EventArguments.Load loadDirection)
        {
            if (WorkTask != null && TaskStep != null)
            {
                // On Windows the host handles navigation through NextTaskStep; elsewhere the form
                // reloads in place from the stored sequence list.
                if (DeviceInfo.OperatingSystem == OperatingSystem.Windows)
                {
                    NextTaskStep?.Invoke(this, new TaskStepChangedEventArgs(TaskStep, loadDirection));
                }
                else
                {
                    await this.GetAdjecentTaskStepListDataImpl(TaskStep, loadDirection, _filteredTaskStepSeqIds);
                }
            }
        }

        private async Task GetAdjecentTaskStepListDataImpl(JtTaskStepRow taskStep, Events.EventArguments.Load loadDirection, List<long> filteredTaskStepSeqIds)
        {
            // A request that arrives while an earlier one is still loading is dropped; the flag is
            // cleared only after the awaited load has finished.
            if (taskStep != null && !_isLoadingNext)
            {
                this._isLoadingNext = true;

                if (filteredTaskStepSeqIds != null)
                {
                    // maxCount is the last valid index, and -1 for an empty list, in which case
                    // neither direction finds a target.
                    long maxCount = filteredTaskStepSeqIds.Count() - 1;
                    // IndexOf returns -1 when the current step is not in the list; Next then moves
                    // to index 0 of a non-empty list, and Previous does nothing.
                    int currentTaskStepIndex = filteredTaskStepSeqIds.IndexOf(taskStep.TaskStepSeq);
                    int navIndex = -1;
                    if (loadDirection == Events.EventArguments.Load.Next)
                    {
                        if (currentTaskStepIndex < maxCount)
                        {
                            navIndex = currentTaskStepIndex + 1;
                        }
                    }
                    else if (loadDirection == Events.EventArguments.Load.Previous)
                    {
                        if (currentTaskStepIndex > 0)
                        {
                            navIndex = currentTaskStepIndex - 1;
                        }
                    }

                    // Worked example: with sequences [10, 20, 30] and current step 20, the index
                    // is 1 and maxCount is 2. Next picks index 2 (step 30), disables next and
                    // enables previous; Previous picks index 0 (step 10), which does the reverse.
                    if (navIndex >= 0 && navIndex <= maxCount)
                    {
                        long taskStepSeqId = filteredTaskStepSeqIds[navIndex];
                        // These flags are provisional: LoadTaskStepAsync overwrites both whenever
                        // the task row is not null, either from the handler's status or by
                        // clearing them.
                        _showLoadingNext = navIndex == maxCount ? false : true;
                        _showLoadingPrevious = navIndex == 0 ? false : true;
                        // The same list is passed on, so LoadTaskStepAsync replaces
                        // _filteredTaskStepSeqIds with an equal copy.
                        await this.LoadTaskStepAsync(_jtTask, taskStepSeqId, filteredTaskStepSeqIds);
                    }
                }

                this._isLoadingNext = false;

            }
        }

        private async Task OnCancelTaskStepCommand()
        {
            var cancelTaskOptions = new CancelTaskStepOptions();
            // The dialog receives cancelTaskOptions as its parameter, and the same instance later
            // goes to AddJournalCancelReason, so whatever the dialog stores in it reaches the
            // journal.
            var dialogs = new List<DialogParam>
            {
                new DialogParam{StepType = WizardStepType.CancelTaskStep, WorkTask = null,Parameter = cancelTaskOptions},
            };
            // Nothing changes when OpenDialog returns false.
            if (await this._wizardDialogService.OpenDialog(dialogs))
            {
                // The cancel is submitted through a handler obtained from CreateUpdateHandler, not
                // through _updateHandler directly.
                var updateHandler = this._updateHandler.CreateUpdateHandler();
                updateHandler.Attach(TaskStep);
                TaskStep.Objstate = JtTaskStepStates.Cancelled;
                TaskStep.HandlerMethod = "Cancel__";

                // Update jt_task_step_journal
                await this._taskStepsHandler.AddJournalCancelReason(WorkTask, cancelTaskOptions);

                // Submitted only after the journal entry has been added.
                await updateHandler.SubmitChangesAsync();

                if (TaskStep != null)
                {
                    // Reloads through the mobile work order sequence, which fetches WorkTask again
                    // along with the step and keeps the current navigation list.
                    await LoadTaskStepAsync(TaskStep.TaskStepSeq, WorkTask.MobileWorkOrder.MobileWorkOrderSeq, _filteredTaskStepSeqIds);
                }
            }
        }

        /// <summary>
        /// Reload the object information - call when initially setting up or if we think the information
        /// has been changed.
        /// </summary>
        public async Task ReloadAsync(WorkTask wt)
        {
            // With nothing loaded there is no step to reload, so the form is reset to empty.
            if (TaskStep == null)
            {
                this.InitializeTaskStep(taskStepRow: null, equipmentObjectRow: null, isMeasurementsDefined: false);
            }
            else
            {
                // Reuses the given task and the current sequence list; unlike the public
                // LoadTaskStepAsync, this does not fetch WorkTask again.
                await LoadTaskStepAsync(wt?.JtTask, TaskStep.TaskStepSeq, this._filteredTaskStepSeqIds);
            }
        }

        /// <summary>
        /// Load an empty form
        /// </summary>
        public void LoadEmpty()
        {
            // Clearing WorkTask disables the commands that check it until the next public
            // LoadTaskStepAsync.
            this.WorkTask = null;
            this.InitializeTaskStep(taskStepRow: null, equipmentObjectRow: null, isMeasurementsDefined: false);
        }

        /// <summary>
        /// Load a form with the provided task step and work task
        /// </summary>
        public async Task LoadTaskStepAsync(long taskStepSeq, long mobileWorkOrderSeq, IEnumerable<long> taskStepSequences)
        {
            // A null work task gives a null task row below, which loads an empty form.
            this.WorkTask = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
            await LoadTaskStepAsync(this.WorkTask?.JtTask, taskStepSeq, taskStepSequences);
        }

        /// <summary>
        /// Called to load a Task step from the task and task step seq
        /// </summary>
        /// <param name="taskRow">The task the step belongs to.</param>
        /// <param name="taskStepSeq">Sequence of the task step to load.</param>
        /// <param name="filteredTaskStepSeqIds">Task step sequences used for next/previous navigation.</param>
        private async Task LoadTaskStepAsync(JtTaskRow taskRow, long taskStepSeq, IEnumerable<long> filteredTaskStepSeqIds)
        {
            TaskTaskStep taskStep = null;
            HasMeasurements = false;
            _jtTask = taskRow;
            // ToList makes a copy, so later changes to the caller's sequence are not seen. A null
            // argument leaves the field null, and navigation then does nothing.
            _filteredTaskStepSeqIds = filteredTaskStepSeqIds?.ToList();

            if (taskRow != null)
            {
                taskStep = await _data.GetTaskStepAsync(taskRow.TaskSeq, taskStepSeq);

                if (WorkTask != null && taskStep != null)
                {
                    // A new TaskStepHandler is built for every load, and each of its checks is
                    // awaited in turn against the loaded step.
                    this._handler = new TaskStepHandler(WorkTask, _data, _permissions);
                    this._showAddTask = await this._handler.CanShowAddTask(taskStep.JtTaskStep);
                    this._showAddWO = await this._handler.CanShowNewWork(taskStep.JtTaskStep); 
                    this._showDocuments = await this._handler.CanShowAddDocument(taskStep.JtTaskStep);
                    this._showPictures = await this._handler.CanShowAddPicture(taskStep.JtTaskStep);
                    this._showMeasurements = await this._handler.CanShowMeasurements(taskStep.JtTaskStep);
                    // Next and previous availability comes from the handler's view of the sequence
                    // list, not from the index arithmetic in GetAdjecentTaskStepListDataImpl.
                    var status = this._handler.CanMoveToNextTaskStep(taskStep.JtTaskStep, _filteredTaskStepSeqIds);
                    this._showLoadingNext = status.IsNextEnable;
                    this._showLoadingPrevious = status.IsPreviousEnable;
                }
                else
                {
                    // Without a work task or a found step, every command flag is cleared.
                    this._showAddTask = false;
                    this._showAddWO = false;
                    this._showDocuments = false;
                    this._showPictures = false;
                    this._showMeasurements = false;
                    this._showLoadingNext = false;
                    this._showLoadingPrevious = false;
                }
            }

            if (taskStep != null)
            {
                // The link captions are set only for a found step and keep their last values when
                // an empty form is loaded.
                MeasurementsLink = Resources.Measurements;
                PicturesLink = Resources.Pictures;
                NewWorkOrderLink = Resources.NewWorkOrder;

                this.InitializeTaskStep(taskStep.JtTaskStep, taskStep.EquipmentObject,
                    isMeasurementsDefined: taskStep.HasTestPoint);
            }
            else
            {
                this.InitializeTaskStep(taskStepRow: null, equipmentObjectRow: null,
                    isMeasurementsDefined: false);
            }
        }

        /// <summary>
        /// Initializes the fields from the provided row.
        /// </summary>
        /// <param name="taskStepRow">Task step row.</param>
        /// <param name="equipmentObjectRow">Equipment object row.</param>
        /// <param name="isMeasurementsDefined">Whether measurements are defined for the step.</param>
        private void InitializeTaskStep(JtTaskStepRow taskStepRow, EquipmentObjectRow equipmentObjectRow, bool isMeasurementsDefined)
        {
            // Unsubscribe from change notify of the previous document
            if (TaskStep != null)
            {
                // Detached first, so the outgoing row can no longer mark this form as changed.
                TaskStep.PropertyChanged -= TaskStep_PropertyChanged;
            }

            // Clear the history for the new work order
            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            // Reset before the new row is set, and the row's handler is subscribed only at the
            // end, so loading itself never leaves HasChanges set.
            this.HasChanges = false;

            // Set the local rows
            this.EquipmentObject = equipmentObjectRow;
            this.TaskStep = taskStepRow;
            // Clearing the section flags closes any open section. Set to false, these setters
            // leave the edit state alone, so UpdateFormState below decides it.
            DisplayDocumentDetails = false;
            DisplayPictureDetails = false;
            DisplayMeasurementDetails = false;

            // Update the field with the Latitude and Longitude values
            if (taskStepRow != null)
            {
                // Each coordinate falls back on its own: a step with (1.5, null) and equipment
                // with (2, 3) gives (1.5, 3).
                _mapLatitude = taskStepRow.Latitude ?? equipmentObjectRow?.Latitude;
                _mapLongitude = taskStepRow.Longitude ?? equipmentObjectRow?.Longitude;
            }
            else
            {
                _mapLatitude = equipmentObjectRow?.Latitude;
                _mapLongitude = equipmentObjectRow?.Longitude;
            }

            // The text needs both values. They are rounded to 8 decimals for display, while
            // _mapLatitude and _mapLongitude keep full precision for OnLatLngClicked.
            if (_mapLatitude.HasValue && _mapLongitude.HasValue)
            {
                LatitudeLongitude = string.Format(Resources.LatitudeLongitudeFormat, NumberExtensions.RoundTo(_mapLatitude.Value, 8), NumberExtensions.RoundTo(_mapLongitude.Value, 8));
            }
            else
            {
                LatitudeLongitude = null;
            }

            // Update the visibility fields
            HasPictures = true;
            HasMeasurements = isMeasurementsDefined;
            // Order matters: UpdateFormState sets the base edit state, and UpdateFieldStates may
            // then force it to read-only.
            UpdateFormState();
            UpdateFieldStates();

            // Start monitoring for changes
            if (TaskStep != null)
            {
                // Attaching after the reset lets the update handler track only edits made from
                // here on.
                _updateHandler.Attach(TaskStep);
                TaskStep.PropertyChanged += TaskStep_PropertyChanged;
            }
        }

        #region Property Changed and Child property changed

        private void TaskStep_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change raised by the attached row marks the form as having unsaved
            // changes.
            this.HasChanges = true;
        }

        #endregion

        #region Validation and Save Changes

        /// <summary>
        /// Save any updates to the database
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            // On Windows this records that a save happened; nothing in this form resets it.
            if(Behaviours.ForWindowsOSSpecific)
            {
                IsFormUpdatedByUser = true;
            }                
            // The reload after submitting reads the step again and clears HasChanges through
            // InitializeTaskStep.
            await this._updateHandler.SubmitChangesAsync();
            await this.ReloadAsync(WorkTask);
        }

        /// <summary>
        /// Validate this form
        /// </summary>
        protected override Boolean OnValidate()
        {
            this.Form.ClearValidation();

            Boolean success = true;
            // Only required fields are checked, which includes the state field marked required in
            // OnSetupForm.
            if (!Form.ValidateRequiredFields(false))
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Cancel any updates made in this form
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            // Discards edits by reloading the current step, which also makes the update handler
            // forget its tracked changes.
            await this.ReloadAsync(WorkTask);
        }



        #endregion
    }
}
