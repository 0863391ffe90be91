/*
 * Builds the data for one piece of new mobile work (a work order, a task, a work assignment or an
 * allocation from an execution instance) and saves it. LoadAsync picks the sub-forms for the
 * chosen NewWorkType, loads the parent work order, task and task step, and creates the new
 * ActiveWorkOrderRow and JtTaskRow. It links those rows into the sub-forms and attaches them to
 * the shared IUpdateHandler. Every attached row reports edits through Row_PropertyChanged, which
 * sets HasChanges. CreateNewWorkAsync then validates the forms, fills in the work order, uploads
 * pictures, submits the changes and creates an execution instance where needed. It then runs
 * surveys for some types, requests a sync and navigates back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Observables;
using WelriVio.Data;
using WelriVio.Framework.UI;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Framework.Profiles;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Core.Surveys;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.NewWork
{
    public class NewWorkForms : ObservableBase
    {
        /// <summary>
        /// Backing field for the allocation sub-form; it is replaced or cleared when the
        /// create-execution-instance option on the task details form is switched.
        /// </summary>
        private EiAllocationFormData _eiAllocationFormData;
        private bool _hasChanges;
        /// <summary>
        /// The work order created by SetupWorkOrderData; it stays null when the new task hangs
        /// under an existing work order.
        /// </summary>
        private ActiveWorkOrderRow _activeWorkOrder;
        /// <summary>
        /// Only built for the Task type, at the end of SetupTaskData.
        /// </summary>
        private MobileWorkOrderRow _mobileWorkOrder;
        private JtTaskRow _jtTask;
        private JtExecutionInstanceRow _jtExecutionInstance;

        private readonly IDataHandler _data;

        private readonly IUpdateHandler _updateHandler;
        private readonly IUser _userInfo;
        private readonly IAppNavigationService _navigationService;
        private readonly ISyncController _syncController;
        private readonly ILocalProfile _localProfile;
        private readonly IExecutionInstanceHandler _eiHandler;
        private readonly IDialogService _dialogService;
        private readonly IAppLookupService _lookupService;
        private readonly IRoamingProfile _roamingProfile;
        private readonly IUiController _uiController;
        private readonly ILogger _logger;
        private readonly IPictureHandler _pictureHandler;
        private readonly IDataHandler _dataHandler;

        private NewWorkNavParam.NewWorkType _newWorkType;
        private WorkTaskKey _wtKey;

        /// <summary>
        /// The work order that owns the new task; SetupWorkOrderData points it at the newly created
        /// work order, so SetupTaskData always reads its WoNo, Contract and Company from here.
        /// </summary>
        private ActiveWorkOrderRow _parentWorkOrder;
        private JtTaskRow _parentTask;
        private TaskTaskStep _parentTaskStep;
        /// <summary>
        /// Set in CreateNewWorkAsync when a kept task needs a plain execution instance; it then
        /// makes the instance branch run even without an allocation form.
        /// </summary>
        private bool _createTaskKeepAssignment;

        /// <summary>
        /// Written to WoState on each picture that UploadPicturesAsync prepares.
        /// </summary>
        protected const string Picture_InitialWoState = "TRANSFERRED";

        /// <summary>
        /// Subclasses that return true skip the copy-from-parent prompt for every type except
        /// WorkOrder.
        /// </summary>
        public virtual bool BypassCopy => false;

        public TaskDetailsFormData TaskDetailFormData { get; set; }
        public NewWoObjectFormData ObjectFormData { get; set; }
        public NewWoPlanningFormData PlanningFormData { get; set; }
        public NewWoContactFormData ContactFormData { get; set; }
        /// <summary>
        /// Raises a change notification only when a different form object is assigned, so
        /// reassigning the same instance stays silent.
        /// </summary>
        public EiAllocationFormData EiAllocationFormData
        {
            get
            {
                return _eiAllocationFormData;
            }
            set
            {
                if (_eiAllocationFormData != value)
                {
                    SetProperty(ref _eiAllocationFormData, value);
                }
            }
        }
        /// <summary>
        /// Set to true by any property change on an attached row and by the sub-form callbacks; it
        /// is only raised when the value actually flips.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return _hasChanges;
            }
            set
            {
                if (_hasChanges != value)
                {
                    SetProperty(ref _hasChanges, value);
                }
            }
        }
        public ActiveWorkOrderRow ActiveWorkOrder
        {
            get
            {
                return _activeWorkOrder;
            }
        }
        public MobileWorkOrderRow MobileWorkOrder
        {
            get
            {
                return _mobileWorkOrder;
            }
        }
        public JtTaskRow JtTask
        {
            get
            {
                return _jtTask;
            }
        }
        /// <summary>
        /// Stored on ContactFormData rather than here. The setter needs ContactFormData, which
        /// LoadAsync creates for every type except FromExecutionInstance.
        /// </summary>
        public JtTaskAddressRow JtTaskAddress
        {
            get
            {
                return ContactFormData?.Address;
            }
            set
            {
                ContactFormData.Address = value;
            }
        }
        public JtExecutionInstanceRow JtExecutionInstance
        {
            get
            {
                return _jtExecutionInstance;
            }
        }
        public NewWorkNavParam.NewWorkType NewWorkType
        {
            get
            {
                return _newWorkType;
            }
            private set
            {
                _newWorkType = value;
            }
        }

        /// <summary>
        /// Raised once per new work order, with an empty old value and the generated "N" id as the
        /// new one.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs> OriginatingSystemIdChanged;

        /// <summary>
        /// Rows added here are numbered and attached in UploadPicturesAsync when the work is
        /// created.
        /// </summary>
        public ObservableCollection<MobileWorkOrderPictureRow> Pictures { get; protected set; } = new ObservableCollection<MobileWorkOrderPictureRow>();

        public NewWorkForms(IDataHandler data,
                            IAppNavigationService navigationService,
                            IUpdateHandler updateHandler,
                            IUser userInfo,
                            ISyncController syncController,
                            IAppLookupService lookupService,
                            IUiController uiController,
                            IRoamingProfile roamingProfile,
                            ILocalProfile localProfile,
                            IExecutionInstanceHandler eiHandler,
                            IDialogService dialogService,
                            ILogger logger,
                            IPictureHandler pictureHandler,
                            IDataHandler dataHandler)
        {
            _data = data;
            _updateHandler = updateHandler;
            _userInfo = userInfo;
            _navigationService = navigationService;
            _syncController = syncController;
            _localProfile = localProfile;
            _eiHandler = eiHandler;
            _dialogService = dialogService;
            _lookupService = lookupService;
            _roamingProfile = roamingProfile;
            _uiController = uiController;
            _logger = logger;
            _pictureHandler = pictureHandler;
            _dataHandler = dataHandler;
        }

        /// <summary>
        /// Keeps the key so OpenSurvey can read its execution instance, task and mobile work order
        /// sequences later. Its work order and task become the parents, with no object code.
        /// </summary>
        public async Task LoadAsync(WorkTaskKey wtKey, long? parentTaskStepSeq, NewWorkNavParam.NewWorkType type)
        {
            this._wtKey = wtKey;
            await LoadAsync(wtKey.WoNo, wtKey.TaskSeq, parentTaskStepSeq, null, null, type);
        }

        /// <summary>
        /// Order matters. The sub-forms must exist before any setup runs, and _parentWorkOrder must
        /// be set before SetupTaskData, which reads its WoNo.
        /// </summary>
        public async Task LoadAsync(long? parentWoNo, long? parentTaskSeq, long? parentTaskStepSeq, string mchCode, string mchCodeContract, NewWorkNavParam.NewWorkType type)
        {
            this.NewWorkType = type;
            // WorkAssignment, WorkOrder and Task get the same four sub-forms.
            // FromExecutionInstance gets only the allocation form, so the other form properties
            // stay null for that type.
            switch (type)
            {
                case NewWorkNavParam.NewWorkType.WorkAssignment:
                    this.ContactFormData = new NewWoContactFormData(_roamingProfile, _uiController, _lookupService, _data, _updateHandler);
                    this.TaskDetailFormData = new TaskDetailsFormData(_roamingProfile, _uiController, _lookupService, _data, type);
                    this.ObjectFormData = new NewWoObjectFormData(this.ContactFormData, _roamingProfile, _uiController, _lookupService, _userInfo, _data);
                    this.PlanningFormData = new NewWoPlanningFormData(_roamingProfile, _uiController);
                    break;
                case NewWorkNavParam.NewWorkType.FromExecutionInstance:
                    this.EiAllocationFormData = new EiAllocationFormData(_roamingProfile, _uiController, _data, type);
                    break;
                case NewWorkNavParam.NewWorkType.WorkOrder:
                case NewWorkNavParam.NewWorkType.Task:
                    this.ContactFormData = new NewWoContactFormData(_roamingProfile, _uiController, _lookupService, _data, _updateHandler);
                    this.TaskDetailFormData = new TaskDetailsFormData(_roamingProfile, _uiController, _lookupService, _data, type);
                    this.ObjectFormData = new NewWoObjectFormData(this.ContactFormData, _roamingProfile, _uiController, _lookupService, _userInfo, _data);
                    this.PlanningFormData = new NewWoPlanningFormData(_roamingProfile, _uiController);
                    break;
            }
            // Drops anything still pending in the shared update handler before new rows are
            // attached.
            _updateHandler.ForgetChanges();

            if (parentWoNo != null)
            {
                ActiveWorkOrderRow parentWorkOrder = await _data.GetActiveWorkOrder(parentWoNo.Value);
                if (parentWorkOrder != null)
                {
                    _parentWorkOrder = parentWorkOrder;
                }
            }
            if (parentTaskSeq != null)
            {
                JtTaskRow parentTask = await _data.GetTaskAsync(parentTaskSeq.Value);
                if (parentTask != null)
                {
                    _parentTask = parentTask;
                }
                // A new task either gets a fresh work order when no linked work orders exist for
                // the parent task, or is placed under the linked work order found for it.
                if (this.NewWorkType == NewWorkNavParam.NewWorkType.Task)
                {
                    if (!await _data.DoLinkedTasksExistForThisSourceIdAsync(_parentTask.MobileTaskId, _parentTask.TaskSeq))
                    {
                        await SetupWorkOrderData();
                    }
                    else
                    {
                        // In this branch no new work order is created. _activeWorkOrder stays
                        // null, so CreateNewWorkAsync skips CreateWorkOrderAsync and the
                        // connection row.
                        this.TaskDetailFormData.LinkedWorkOrdersExist = true;
                        var parentWorkOrder = await _data.GetLinkedWorkOrder(_parentTask.MobileTaskId, _parentTask.TaskSeq);
                        if (parentWorkOrder != null)
                        {
                            this._parentWorkOrder = parentWorkOrder;
                            TaskDetailFormData.ParentWorkOrder = _parentWorkOrder;
                        }
                    }
                }
            }
            if (parentTaskSeq != null)
            {
                JtTaskRow parentTask = await _data.GetTaskAsync(parentTaskSeq.Value);
                if (parentTask != null)
                {
                    _parentTask = parentTask;
                }
            }
            // The step lookup needs both sequences; a step alone is ignored.
            if (parentTaskSeq != null && parentTaskStepSeq != null)
            {
                TaskTaskStep parentTaskStep = await _data.GetTaskStepAsync(parentTaskSeq.Value, parentTaskStepSeq.Value);
                if (parentTaskStep != null)
                {
                    _parentTaskStep = parentTaskStep;
                }
            }
            // A WorkOrder always gets a fresh work order, which replaces any parent work order
            // loaded above as the owner of the new task.
            if (this.NewWorkType == NewWorkNavParam.NewWorkType.WorkOrder)
            {
                await SetupWorkOrderData();
            }

            // Every type except FromExecutionInstance gets a new task row.
            if (this.NewWorkType != NewWorkNavParam.NewWorkType.FromExecutionInstance)
            {
                await SetupTaskData(mchCode, mchCodeContract);
            }

            if (this.NewWorkType == NewWorkNavParam.NewWorkType.FromExecutionInstance)
            {
                // FromExecutionInstance creates no task; it works on the execution instance held
                // by the allocation form.
                SetupWorkAssignmentData();
            }

        }

        /// <summary>
        /// Takes the execution instance row from the allocation form and tracks its edits through
        /// HasChanges.
        /// </summary>
        private void SetupWorkAssignmentData()
        {
            _jtExecutionInstance = EiAllocationFormData.JtExecutionInstance;
            JtExecutionInstance.PropertyChanged += Row_PropertyChanged;

            if (NewWorkType == NewWorkNavParam.NewWorkType.FromExecutionInstance)
            {
                JtExecutionInstance.WorkStart = null;  // Dates mustnt duplicate the alloc dates!
                // The parent task is assigned before UpdateSplitConfiguration is called on the
                // allocation form.
                EiAllocationFormData.JtTask = _parentTask;
                EiAllocationFormData.UpdateSplitConfiguration();
            }
        }

        /// <summary>
        /// Creates the new work order from the user's person id, contract and org code, using the
        /// next client work order number. It attaches the row to the update handler and makes it
        /// the parent for the task built next.
        /// </summary>
        private async Task SetupWorkOrderData()
        {
            // The "N" prefix tags work order ids; tasks get "T" in SetupTaskData.
            string nextOriginatingSystemId = CreateOriginatingSystemId("N");

            _activeWorkOrder = new ActiveWorkOrderRow
            {
                RegDate = DateTime.Now,
                WoNo = await _data.GetNextClientWorkOrderNo(),
                WorkMasterSign = _userInfo.PersonId,
                Contract = _userInfo.Contract,
                OrgCode = _userInfo.OrgCode,
                OriginatingSystemId = nextOriginatingSystemId
            };
            _activeWorkOrder.PropertyChanged += Row_PropertyChanged;
            _updateHandler.Attach(_activeWorkOrder);

            // For a Task the new work order is flagged InsertInStructure. That flag, together with
            // SourceId, makes CreateNewWorkAsync add a work order connection row.
            if (NewWorkType == NewWorkNavParam.NewWorkType.Task)
            {
                TaskDetailFormData.ParentWorkOrder = _parentWorkOrder;
                TaskDetailFormData.LinkedWorkOrdersExist = false;
                _activeWorkOrder.InsertInStructure = true;

                ObjectFormData.ActiveWorkOrder = _activeWorkOrder;
            }
            this._parentWorkOrder = _activeWorkOrder;
            OriginatingSystemIdChanged?.Invoke(this, new ValueChangedEventArgs(WelriVio.UI.Observables.ValueChangedSource.Source, string.Empty, nextOriginatingSystemId));
        }

        /// <summary>
        /// Builds the new JtTaskRow under _parentWorkOrder and copies defaults from the parent work
        /// order and parent task. It wires the row into every sub-form, fills the address and, for
        /// the Task type, builds the MobileWorkOrderRow.
        /// </summary>
        private async Task SetupTaskData(string mchCode, string mchCodeContract)
        {
            long nextTaskSeq = await _data.GetNextClientTaskSequence();
            long nextTaskOrder = await _data.GetNextTaskOrderNo(_parentWorkOrder.WoNo);
            DateTime now = DateTime.Now;
            _jtTask = new JtTaskRow();
            JtTask.WoNo = _parentWorkOrder.WoNo;
            JtTask.MobileTaskId = CreateOriginatingSystemId("T");
            JtTask.TaskSeq = nextTaskSeq;
            JtTask.Company = _userInfo.Company;
            // Site must be set before GetParentOganisationId runs, because that method looks up
            // organisations by JtTask.Site.
            JtTask.Site = _parentWorkOrder.Contract;
            JtTask.ReportedDate = now;
            JtTask.ExcludeFromScheduling = FndBoolean.False;
            JtTask.OrderNo = nextTaskOrder;
            JtTask.OrganizationId = await GetParentOganisationId();
            JtTask.PropertyChanged += Row_PropertyChanged;
            if (_parentTask != null)
            {
                JtTask.SourceJtTaskSeq = _parentTask.TaskSeqDisplay;
                if (_parentTaskStep != null)
                {
                    JtTask.ParentTaskStepSeq = _parentTaskStep.JtTaskStep.TaskStepSeq.ToString();
                }
                // Only a newly created work order gets a source. SourceId is the parent task's
                // work order number, and Source is set only when that work order is found locally.
                if (_activeWorkOrder != null)
                {
                    ActiveWorkOrderRow parentWorkOrder = await _data.GetActiveWorkOrder(_parentTask.WoNo.Value);

                    _activeWorkOrder.SourceId = _parentTask.WoNo;

                    if (parentWorkOrder != null)
                    {
                        // The text names the task step and the task when a step is known,
                        // otherwise only the task.
                        if (_parentTaskStep != null && _parentTaskStep.JtTaskStep != null)
                        {
                            _activeWorkOrder.Source = string.Format(Resources.NewWorkCreatedByTaskStep, _parentTaskStep.JtTaskStep.TaskStepSeq, _parentTask.TaskSeqDisplay);
                        }
                        else
                        {
                            _activeWorkOrder.Source = string.Format(Resources.NewWorkCreatedByTask, _parentTask.TaskSeqDisplay);
                        }
                    }
                }
            }

            // The task is attached only after its keys and defaults are set.
            _updateHandler.Attach(_jtTask);

            //set sub Properties
            TaskDetailFormData.JtTask = _jtTask;
            TaskDetailFormData.ActiveWorkOrder = _parentWorkOrder;
            // Changing keep/return on the task details form marks the whole set as changed.
            TaskDetailFormData.KeepReturnChanged += (sender, e) => this.HasChanges = true;
            TaskDetailFormData.OnCreateEiChanged = TaskDetailFormData_CreateEiValueChanged;
            ObjectFormData.JtTask = JtTask;
            PlanningFormData.JtTask = JtTask;

            //default from workorder
            if (_parentWorkOrder.WoNo > 0)
            {
                _jtTask.EarliestStart = _parentWorkOrder.EarliestStartDate;
                _jtTask.LatestFinish = _parentWorkOrder.LatestFinish;
                // The work type is copied only when it exists locally, so a task never carries a
                // work type id the lookup cannot resolve.
                if (await _data.GetWorkTypeAsync(_parentWorkOrder.WorkTypeId) != null)
                {
                    _jtTask.WorkTypeId = _parentWorkOrder.WorkTypeId;
                }

                _jtTask.PriorityId = _parentWorkOrder.PriorityId;
                _jtTask.ErrorDiscoverCode = _parentWorkOrder.ErrDiscoverCode;
                _jtTask.CustomerNo = _parentWorkOrder.CustomerNo;
                _jtTask.ItemClassId = _parentWorkOrder.ItemClassId;
                _jtTask.ErrorSymptom = _parentWorkOrder.ErrSymptom;
            }

            if (NewWorkType == NewWorkNavParam.NewWorkType.WorkOrder)
            {
                ObjectFormData.ActiveWorkOrder = this.ActiveWorkOrder;
                // For a WorkOrder, a parent task with a non-zero TaskSeq wins. Otherwise an object
                // given by both mchCode and mchCodeContract is loaded; if either is empty, no
                // object is set.
                if (this._parentTask != null && this._parentTask.TaskSeq != 0)
                {
                    await CopyParentObjectDetails(_parentTask, _parentTaskStep);
                }
                else if (!string.IsNullOrEmpty(mchCode) && !string.IsNullOrEmpty(mchCodeContract))
                {
                    EquipmentObjectRow equipmentObject = await _data.GetObjectAsync(mchCodeContract, mchCode);
                    if (equipmentObject != null)
                    {
                        await ObjectFormData.SetupObjectData(equipmentObject, null, NewWorkFrom.Object);
                    }
                }
            }

            // Task and WorkAssignment offer the parent copy here unless BypassCopy is true.
            // WorkOrder only offers it in the branch above.
            if (NewWorkType != NewWorkNavParam.NewWorkType.WorkOrder && !this.BypassCopy)
            {
                await CopyParentObjectDetails(_parentTask, _parentTaskStep);
            }

            // The address row is created when nothing was copied from the parent; either way it
            // gets the new TaskSeq, which links it to the task.
            if (this.JtTaskAddress == null)
            {
                this.JtTaskAddress = new JtTaskAddressRow();
            }
            this.JtTaskAddress.TaskSeq = this.JtTask.TaskSeq;

            ContactFormData.JtTask = this.JtTask;
            ContactFormData.WoCompany = _parentWorkOrder.Company;
            // The handler is hooked up before LoadAddressDataAsync runs, so values that call fills
            // in also set HasChanges.
            ContactFormData.Address.PropertyChanged += Row_PropertyChanged;
            await ContactFormData.LoadAddressDataAsync(_parentTask);
            _updateHandler.Attach(ContactFormData.Address);

            //update selectable items DONT DELETE THIS
            await TaskDetailFormData.UpdateSelectableItems();
            await ObjectFormData.UpdateSelectableItems();
            if (this.EiAllocationFormData != null)
            {
                await this.EiAllocationFormData.UpdateSelectableItems();
            }

            //Create mobileworkorder
            if (NewWorkType == NewWorkNavParam.NewWorkType.Task)
            {
                long mobileWorkOrderSeq = await _data.GetNextClientWorkOrderSequence();

                _mobileWorkOrder = new MobileWorkOrderRow
                {
                    AssignmentType = MobileAssignmentType.NewKeep,
                    UserId = _userInfo.UserId,
                    SourceTaskId = _parentTask.TaskSeqDisplay,
                    TaskSeq = JtTask.TaskSeq,
                    KeepReturn = MobileKeepReturn.Keep,
                    MobileWorkOrderSeq = mobileWorkOrderSeq,
                    Rejected = FndBoolean.False,
                    Revisit = FndBoolean.False,
                    Suspend = FndBoolean.False,
                    OnHold = FndBoolean.False,
                };
                _mobileWorkOrder.UserId = _userInfo.UserId;
                _mobileWorkOrder.WoNo = _parentWorkOrder.WoNo;
                _mobileWorkOrder.PlanningNeeded = FndBoolean.False;
                _updateHandler.Attach(_mobileWorkOrder);
            }
        }

        /// <summary>
        /// Copies only when the user picks the first button (Yes). Otherwise the new task keeps the
        /// defaults already set.
        /// </summary>
        private async Task CopyParentObjectDetails(JtTaskRow parentTask, TaskTaskStep parentTaskStep)
        {
            if (await ShowCopyDialogAsync(Resources.CopyTask))
            {
                // The object of the parent task step wins over the task's actual object; the
                // address is the first one whose LocationId matches the object.
                if (parentTaskStep != null && parentTaskStep.EquipmentObject != null)
                {
                    var locationPartyAddress = await _data.GetEquipmentObjectAddressesAsync(parentTaskStep.EquipmentObject.LocationId);
                    await ObjectFormData.SetupObjectData(parentTaskStep.EquipmentObject, null, NewWorkFrom.WorkTask);
                    ObjectFormData.SetupObjectAddress(locationPartyAddress.FirstOrDefault(x => x.LocationId == parentTaskStep.EquipmentObject.LocationId));
                }
                else
                {
                    var equipObject = await _data.GetEquipmentObjectFromRowKeyAsync(parentTask.ActualObjConnRowkey);
                    var locationPartyAddress = await _data.GetEquipmentObjectAddressesAsync(equipObject?.LocationId);
                    await ObjectFormData.SetupObjectData(equipObject, parentTask, NewWorkFrom.WorkTask);
                    if (locationPartyAddress != null)
                    {
                        ObjectFormData.SetupObjectAddress(locationPartyAddress.FirstOrDefault(x => x.LocationId == equipObject?.LocationId));
                    }

                }

                // The parent's task address is cloned, and the clone replaces the address row on
                // ContactFormData.
                var jtTaskAddress = await _data.GetJtTaskAddressAsync(parentTask.TaskSeq);
                if (jtTaskAddress != null)
                {
                    JtTaskAddress = _data.CloneRow(jtTaskAddress, true);
                }

                // copy details
                if (parentTask != null)
                {
                    JtTask.ContractId = parentTask.ContractId;
                    JtTask.LineNo = parentTask.LineNo;
                    // ReportedBy is the current user, not the parent task's reporter.
                    JtTask.ReportedBy = _userInfo.PersonId;
                    if (await _data.GetWorkTypeAsync(parentTask.WorkTypeId) != null)
                    {
                        JtTask.WorkTypeId = parentTask.WorkTypeId;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the organisation from the parent task, else from the parent work order, and falls
        /// back to the user's org code when that is empty. It also fills the organisation summary
        /// and OrganizationSite when that org exists for the task's site.
        /// </summary>
        private async Task<string> GetParentOganisationId()
        {
            string orgId = _parentTask != null ? _parentTask.OrganizationId : _parentWorkOrder.OrgCode;
            if (string.IsNullOrEmpty(orgId))
            {
                orgId = _userInfo.OrgCode;
            }

            // Example: parent task org "M1" on a site whose organisation list holds M1 gives an
            // OrganizationSite from M1's summary. If M1 is not in that list, only the id "M1" is
            // returned and the summary stays unset.
            MaintenanceOrganizationRow orgInfo = (await _data.GetMaintenanceOrganization(JtTask.Site)).FirstOrDefault(x => x.OrgCode == orgId);
            if (orgInfo != null)
            {
                var orgSummary = new MaintenanceSummary(orgInfo.OrgCode, orgInfo.Description, orgInfo.Contract);
                TaskDetailFormData.OrganisationSummary = orgSummary;
                JtTask.OrganizationSite = orgSummary.OrgSite;
            }
            return orgId;
        }

        /// <summary>
        /// Called by the task details form when its create-execution-instance option flips.
        /// Switching it on builds a fresh allocation form tied to the new task; switching it off
        /// unhooks and drops the instance and its form.
        /// </summary>
        private async Task TaskDetailFormData_CreateEiValueChanged()
        {
            if (TaskDetailFormData.CreateEi)
            {
                this.EiAllocationFormData = new EiAllocationFormData(_roamingProfile, _uiController, _data, this.NewWorkType);
                _jtExecutionInstance = this.EiAllocationFormData.JtExecutionInstance;
                JtExecutionInstance.PropertyChanged += Row_PropertyChanged;
                this.EiAllocationFormData.JtTask = JtTask;
                this.EiAllocationFormData.UpdateSplitConfiguration();
            }
            else
            {
                // Assumes an instance was created by an earlier switch-on, since
                // JtExecutionInstance is read without a null check.
                JtExecutionInstance.PropertyChanged -= Row_PropertyChanged;
                _jtExecutionInstance = null;
                this.EiAllocationFormData = null;
            }

            if (this.EiAllocationFormData != null)
            {
                await this.EiAllocationFormData.UpdateSelectableItems();
            }

            this.HasChanges = true;
        }

        /// <summary>
        /// Shared handler for every tracked row: the task, the new work order, the address and any
        /// execution instance.
        /// </summary>
        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.HasChanges = true;
        }

        /// <summary>
        /// Returns false when validation fails or a survey is cancelled; in both cases nothing is
        /// synced and the page stays open. Returns true after submitting, requesting a sync and
        /// navigating back.
        /// </summary>
        public async Task<bool> CreateNewWorkAsync()
        {
            bool validate = await this.ValidateAsync();
            if (validate)
            {
                // The work order takes its description, dates and codes from the task as edited on
                // the forms, so this runs after validation and before submitting.
                if (_activeWorkOrder != null)
                {
                    await CreateWorkOrderAsync();
                }

                // UploadPicturesAsync ends with its own SubmitChangesAsync call, so this submit
                // happens before the connection row below is attached.
                await this.UploadPicturesAsync(_updateHandler);

                if (NewWorkType == NewWorkNavParam.NewWorkType.WorkAssignment || NewWorkType == NewWorkNavParam.NewWorkType.Task || NewWorkType == NewWorkNavParam.NewWorkType.WorkOrder)
                {
                    // A task kept by the user with no allocation form gets a plain assigned
                    // execution instance.
                    if (TaskDetailFormData.KeepReturn == MobileKeepReturn.Keep && TaskDetailFormData.CreateEi == false)
                    {
                        _createTaskKeepAssignment = true;
                        CreateExecutionInstanceForTaskKeep();
                    }
                }

                //handles transferred work orders!   
                if (this._activeWorkOrder != null && this._activeWorkOrder.SourceId != null && (this._activeWorkOrder.InsertInStructure == true) && NewWorkType == NewWorkNavParam.NewWorkType.Task)
                {
                    WorkOrderConnectionRow connection = new WorkOrderConnectionRow();
                    connection.WoNo = this._activeWorkOrder.SourceId < 0 ? long.Parse(await _dataHandler.GetWoNoServerKey(this._activeWorkOrder.SourceId.Value)) : this._activeWorkOrder.SourceId.Value;
                    connection.ConnectedWoNo = this._activeWorkOrder.WoNo;
                    _updateHandler.Attach(connection);
                }

                await _updateHandler.SubmitChangesAsync();

                //Execution instance needs the TaskSeq from jtTask row whien attaching.
                if (EiAllocationFormData != null || _createTaskKeepAssignment)
                {
                    // Runs after the submit above. It needs an instance from either the allocation
                    // form or CreateExecutionInstanceForTaskKeep.
                    if (JtExecutionInstance.Objstate == JtExecutionInstanceStates.Workstarted)
                    {
                        // For Workstarted, the time to completion starts equal to the allocated hours.
                        JtExecutionInstance.TimeToCompletion = JtExecutionInstance.AllocatedHours;
                    }

                    if (JtExecutionInstance.Objstate == JtExecutionInstanceStates.Accepted)
                    {
                        // For Accepted, the assignment window copies the work window.
                        JtExecutionInstance.AssignmentStart = JtExecutionInstance.WorkStart;
                        JtExecutionInstance.AssignmentFinish = JtExecutionInstance.WorkFinish;
                    }

                    // KeepReturn and State are passed as null when no allocation form exists,
                    // which is the kept-task case.
                    if (await _eiHandler.CreateExecutionInstance(JtExecutionInstance, _createTaskKeepAssignment, _eiAllocationFormData?.KeepReturn, _eiAllocationFormData?.State))
                    {
                        if (this.NewWorkType.IsIn(NewWorkNavParam.NewWorkType.WorkAssignment, NewWorkNavParam.NewWorkType.WorkOrder))
                        {
                            var result = await OpenSurvey(this.NewWorkType);
                            if (result.Cancelled)
                            {
                                // Returning here skips Back, so ForgetChanges is not called.
                                return false; //dont reset the task state
                            }
                        }

                        await _updateHandler.SubmitChangesAsync();
                        await _dialogService.Alert(Resources.Info, string.Format(Resources.CreatedSuccessfully, Resources.NewWorkAssignment));
                    }
                    else
                    {
                        await _dialogService.Alert(Resources.Error, Resources.FailedToSaveChanges);
                    }
                }
                else
                {
                    // Without an execution instance, surveys still run for WorkAssignment and
                    // WorkOrder before the final submit.
                    if (this.NewWorkType.IsIn(NewWorkNavParam.NewWorkType.WorkAssignment, NewWorkNavParam.NewWorkType.WorkOrder))
                    {
                        var result = await OpenSurvey(this.NewWorkType);
                        if (result.Cancelled)
                        {
                            return false; //dont reset the task state
                        }
                    }

                    await _updateHandler.SubmitChangesAsync();
                }

                _syncController.RequestSync();

                // return to new work page
                Back();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds an instance for the new task in the Assigned state, starting now. It is not
        /// attached here; CreateNewWorkAsync hands it to the execution instance handler after the
        /// task is submitted.
        /// </summary>
        private void CreateExecutionInstanceForTaskKeep()
        {
            this._jtExecutionInstance = new JtExecutionInstanceRow
            {
                TaskSeq = this.JtTask.TaskSeq,
                Objstate = JtExecutionInstanceStates.Assigned, //needed so it will appear in the work list
                AllocatedStart = DateTime.Now
            };
            _jtExecutionInstance.AllocatedFinish = _jtExecutionInstance.AllocatedStart;  //the eimanager checks the all alloc fields as re result instance.objstate.  Planned has atleast 2 or more validation rules
        }

        /// <summary>
        /// Only fills in fields on the work order already attached in SetupWorkOrderData; it saves
        /// nothing itself.
        /// </summary>
        private async Task CreateWorkOrderAsync()
        {
            //create activeworkorder data
            _activeWorkOrder.Company = await _data.GetCompanyForContract(_activeWorkOrder.Contract);
            _activeWorkOrder.ErrDescr = JtTask.Description;
            _activeWorkOrder.EarliestStartDate = JtTask.EarliestStart;
            _activeWorkOrder.LatestFinish = JtTask.LatestFinish;
            _activeWorkOrder.WorkTypeId = JtTask.WorkTypeId;
            _activeWorkOrder.PriorityId = JtTask.PriorityId;
            _activeWorkOrder.ErrDiscoverCode = JtTask.ErrorDiscoverCode;
            _activeWorkOrder.CustomerNo = JtTask.CustomerNo;
            _activeWorkOrder.ItemClassId = JtTask.ItemClassId;
            _activeWorkOrder.ErrSymptom = JtTask.ErrorSymptom;
        }

        /// <summary>
        /// Clears pending changes before leaving. With no back stack it opens the work orders
        /// feature.
        /// </summary>
        protected void Back()
        {
            _updateHandler.ForgetChanges();
            if (_navigationService.CanGoBack())
            {
                _navigationService.GoBack();
            }
            else
            {
                _navigationService.NavigateToFeature(AppFeatureType.WorkOrders);
            }
        }

        /// <summary>
        /// All four sub-forms are checked with a non-short-circuit &amp;, so each one validates
        /// even after an earlier one fails.
        /// </summary>
        private async Task<bool> ValidateAsync()
        {
            bool validate = true;
            switch (NewWorkType)
            {

                case NewWorkNavParam.NewWorkType.WorkAssignment:
                    validate = await TaskDetailFormData.ValidateAsync();
                    validate = validate & await ContactFormData.ValidateAsync();
                    validate = validate & await ObjectFormData.ValidateAsync();
                    validate = validate & await PlanningFormData.ValidateAsync();
                    break;
                case NewWorkNavParam.NewWorkType.FromExecutionInstance:
                    validate = await EiAllocationFormData.ValidateAsync();
                    break;
                case NewWorkNavParam.NewWorkType.WorkOrder:
                case NewWorkNavParam.NewWorkType.Task:
                    validate = await TaskDetailFormData.ValidateAsync();
                    validate = validate & await ContactFormData.ValidateAsync();
                    validate = validate & await ObjectFormData.ValidateAsync();
                    validate = validate & await PlanningFormData.ValidateAsync();
                    break;
            }

            if (this.EiAllocationFormData != null)
            {
                // The allocation form uses &&, so it is only checked when everything before it
                // passed.
                validate = validate && await this.EiAllocationFormData.ValidateAsync();
            }

            return validate;
        }

        /// <summary>
        /// Takes the Unix time in milliseconds as text and keeps seven characters starting at index
        /// 6. For a 13-digit value such as 1234567890123 this gives "7890123", so prefix "N" yields
        /// "N7890123". Those digits repeat every 10,000,000 ms, and the text must have at least 13
        /// characters or Substring throws.
        /// </summary>
        private static string CreateOriginatingSystemId(string prefix = "N")
        {
            var timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString();
            return prefix + timestamp.ToString().Substring(6, 7);
        }

        private async Task<bool> ShowCopyDialogAsync(string message)
        {
            // True only when the first button, Yes, is chosen.
            return (await _dialogService.ShowAsync(Resources.Copy, message, new string[] { Resources.Yes, Resources.No }) == 0);
        }

        /// <summary>
        /// WorkAssignment builds its entry point from the key stored by the first LoadAsync
        /// overload; WorkOrder uses the new work order. It is called only for these two types.
        /// </summary>
        private async Task<SurveyResult> OpenSurvey(NewWorkNavParam.NewWorkType type)
        {
            SurveyEntryPoint surveyEntryPoint = null;
            switch (type)
            {
                case NewWorkNavParam.NewWorkType.WorkAssignment:
                    surveyEntryPoint = SurveyEntryPoint.ForExecutionInstance(this._wtKey.ExecutionInstanceSeq, this._wtKey.TaskSeq, this._wtKey.MobileWorkOrderSeq, workType: MobileWorkflowType.NewTask);
                    break;
                case NewWorkNavParam.NewWorkType.WorkOrder:
                    surveyEntryPoint = SurveyEntryPoint.ForNewWorkOrder(this._activeWorkOrder);
                    break;
            }

            return await _navigationService.RunSurveysAsync(SurveyNavParam.ForSurveyEntryPoint(surveyEntryPoint));
        }

        /// <summary>
        /// Numbers the pictures downward from the next picture sequence number. If that number is
        /// 10, three pictures get 10, 9 and 8. A picture that fails to prepare is logged, not
        /// attached, and still uses up its number.
        /// </summary>
        protected virtual async Task UploadPicturesAsync(IUpdateHandler updateHandler)
        {
            var picture = Pictures.ToArray();
            var seqNo = await _dataHandler.GetNextPictureSeqNo();
            foreach (var pictureRow in picture)
            {
                try
                {
                    // Pictures are tied to the new task when one exists; for FromExecutionInstance
                    // JtTask is null, so TaskSeq is null.
                    pictureRow.TaskSeq = this.JtTask?.TaskSeq;
                    pictureRow.SeqNo = seqNo;
                    pictureRow.CreatedDate = DateTime.Now;
                    pictureRow.WoState = Picture_InitialWoState;
                    await _pictureHandler.PrepareForUploadAsync(pictureRow, PictureFileType.Original);
                    updateHandler.Attach(pictureRow);
                }
                catch (Exception ex)
                {
                    _logger.HandleException(ExceptionType.Fatal, ex);
                }
                seqNo--;
            }

            await updateHandler.SubmitChangesAsync();
        }
    }
}
