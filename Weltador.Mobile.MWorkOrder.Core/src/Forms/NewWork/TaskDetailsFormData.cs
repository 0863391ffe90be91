/*
 * Edits the details of new work for a task, a work order or a linked work order, chosen once by
 * NewWorkType. Fields are bound to the JtTask, ActiveWorkOrder and ParentWorkOrder rows, plus a
 * create-EI flag and a keep-on-device flag. The constructor builds the fields once.
 * UpdateFieldStates then recomputes visibility, requirement and editability from the work type,
 * CreateEi and LinkedWorkOrdersExist; it runs at setup, when ActiveWorkOrder changes and after
 * each create-EI change, which first awaits the OnCreateEiChanged callback. Custom site and
 * organisation lookups write the chosen values back into the rows. Validation adds a description
 * length rule for new linked work orders.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.NewWork
{
    public class TaskDetailsFormData : NewWoFormData
    {
        private const string TaskDetailsFormDataFormName = "NewTaskDetails";
        private IDataHandler _dataHandler;
        private IUiController _uiController;
        private IAppLookupService _lookupController;
        private JtTaskRow _jtTask;
        private MaintenanceSummary _organisationSummary;
        private MobileUserAllowedSiteSummary _mobileUserAllowedSiteSummary;
        private ActiveWorkOrderRow _parentWorkOrder;
        private ActiveWorkOrderRow _activeWorkOrder;
        /// <summary>
        /// Null means neither keep nor return; UpdateFieldStates sets it to null while CreateEi is
        /// on.
        /// </summary>
        private MobileKeepReturn? _keepReturn;
        private bool _keepTask;
        private bool _createEi;

        /// <summary>
        /// Invoked without a null check, so it must be assigned before the create-EI checkbox
        /// changes or SetCreateEi is called.
        /// </summary>
        public Func<Task> OnCreateEiChanged;

        public JtTaskRow JtTask
        {
            get => _jtTask;

            set
            {
                if (_jtTask != value)
                    SetProperty(ref _jtTask, value);
            }
        }

        public MaintenanceSummary OrganisationSummary
        {
            get => _organisationSummary;

            set
            {
                if (_organisationSummary != value)
                    SetProperty(ref _organisationSummary, value);
            }
        }

        public MobileUserAllowedSiteSummary MobileUserAllowedSiteSummary
        {
            get => _mobileUserAllowedSiteSummary;

            set
            {
                if (_mobileUserAllowedSiteSummary != value)
                    SetProperty(ref _mobileUserAllowedSiteSummary, value);
            }
        }

        public ActiveWorkOrderRow ParentWorkOrder
        {
            get => _parentWorkOrder;
            set
            {
                if (_parentWorkOrder != value)
                {
                    _parentWorkOrder = value;

                    OnPropertyChanged(() => ParentWorkOrder);
                }
            }
        }

        public ActiveWorkOrderRow ActiveWorkOrder
        {
            get => _activeWorkOrder;
            set
            {
                // Besides notifying, a new work order reruns UpdateFieldStates, which relies on
                // the field members created during setup.
                if (_activeWorkOrder != value)
                {
                    _activeWorkOrder = value;

                    OnPropertyChanged(() => ActiveWorkOrder);

                    UpdateFieldStates();
                }
            }
        }

        public MobileKeepReturn? KeepReturn
        {
            get => _keepReturn;
            // Only the KeepTask setter and UpdateFieldStates change this value.
            private set
            {
                if (_keepReturn != value)
                    SetProperty(ref _keepReturn, value);
            }
        }

        /// <summary>
        /// Only this flag is bound to the visible checkbox; its setter keeps KeepReturn in step
        /// with it. The first change from false to true gives Keep, and the change back to false
        /// gives Return.
        /// </summary>
        public bool KeepTask
        {
            get => _keepTask;

            set
            {
                if (_keepTask != value)
                {
                    SetProperty(ref _keepTask, value);

                    KeepReturn = value
                        ? MobileKeepReturn.Keep
                        : MobileKeepReturn.Return;
                }
            }
        }

        public bool CreateEi
        {
            get => _createEi;

            set
            {
                if (_createEi != value)
                {
                    _createEi = value;
                    OnPropertyChanged(() => CreateEi);
                }
            }
        }

        public event EventHandler KeepReturnChanged;

        /// <summary>
        /// Fixed for the life of the form; it drives field visibility, site editability and the
        /// description length limits.
        /// </summary>
        private readonly NewWorkNavParam.NewWorkType _newWorkType;

        private ComboField _workType;
        private ComboField _priority;
        private ComboField _discovery;
        private LookupField _organisationLookup;
        private LookupField _siteLookup;
        private BoolField _createEiField;
        private BoolField _keepReturnField;
        private Field _parentWoNoField;
        private BoolField _structureField;
        private TextField _description;

        /// <summary>
        /// Setting this does not refresh field states; it takes effect at the next
        /// UpdateFieldStates or OnValidate.
        /// </summary>
        public bool LinkedWorkOrdersExist { get; set; }

        public TaskDetailsFormData(IRoamingProfile roamingProfile, IUiController uiController, IAppLookupService lookupController,
            IDataHandler dataHandler, NewWorkNavParam.NewWorkType newWorkType)
            : base(TaskDetailsFormDataFormName, roamingProfile, Resources.Details)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            _lookupController = lookupController;
            _newWorkType = newWorkType;

            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder<TaskDetailsFormData>(this, TaskDetailsFormDataFormName);

            builder.OverrideFieldType(builder.Path<string>(x => x.JtTask.WorkTypeId), typeof(ComboField));
            builder.OverrideFieldType(builder.Path<string>(x => x.JtTask.PriorityId), typeof(ComboField));
            builder.OverrideFieldType(builder.Path<string>(x => x.JtTask.ErrorDiscoverCode), typeof(ComboField));
            // Makes InsertInStructure a BoolField so the cast when _structureField is fetched
            // holds.
            builder.OverrideFieldType(builder.Path<bool?>(x => x.ActiveWorkOrder.InsertInStructure), typeof(BoolField));

            //Add rows
            builder.AddRowReadOnlyFields(x => x.ParentWorkOrder, false);
            builder.AddRowFields(x => x.ActiveWorkOrder);
            builder.AddRowFields(x => x.JtTask, true);

            //Other fields
            builder.AddField(x => x.KeepReturn);

            // The create-EI checkbox is shown only for Task or WorkOrder types, never for
            // LinkedWorkOrder.
            _createEiField = (BoolField)builder.AddField<bool>(x => x.CreateEi);
            _createEiField.Name = Resources.AssignNewWorkToMe;
            _createEiField.IsVisible = _newWorkType == NewWorkNavParam.NewWorkType.Task || _newWorkType == NewWorkNavParam.NewWorkType.WorkOrder;

            _keepReturnField = (BoolField)builder.AddField<bool>(x => x.KeepTask);
            _keepReturnField.Name = Resources.KeepWorkOnDevice;

            // Any value change of the keep checkbox is forwarded to KeepReturnChanged subscribers
            // with empty arguments.
            builder.AddValueChangeListener(_keepReturnField.Id, (sender, e) =>
            {
                KeepReturnChanged?.Invoke(this, EventArgs.Empty);
            });

            //Organisation lookup field
            _organisationLookup = builder.AddLookupField(Resources.Organization,
                x => x.OrganisationSummary, _uiController);
            // Replaces the lookup's command with the organisation search filtered by the task's
            // site.
            _organisationLookup.Command = Command.FromAsyncMethod(ShowOrganisationNoLookupAsync);
            _organisationLookup.IsRequired = true;

            //Site lookup field
            _siteLookup = builder.AddLookupField(Resources.Site,
                x => x.MobileUserAllowedSiteSummary, _uiController);
            _siteLookup.Command = Command.FromAsyncMethod(ShowSiteNoLookupAsync); //Replace the default command

            //Comboboxes
            _workType = (ComboField)builder.GetField(builder.Path<string>(x => x.JtTask.WorkTypeId));
            _priority = (ComboField)builder.GetField(builder.Path<string>(x => x.JtTask.PriorityId));
            _discovery = (ComboField)builder.GetField(builder.Path<string>(x => x.JtTask.ErrorDiscoverCode));

            //Parent work order field
            _parentWoNoField = builder.AddField(x => x.ParentWorkOrder.WoNoDisplay);
            _structureField = (BoolField)builder.GetField(builder.Path<bool?>(x => x.ActiveWorkOrder.InsertInStructure));

            _parentWoNoField.Name = Resources.ParentWo;
            
            _description = (TextField)builder.GetField(builder.Path<string>(x => x.JtTask.Description));
            _description.IsRequired = true;

            // The limit depends on the work type, e.g. WorkOrder 60 and Task 200. LinkedWorkOrder
            // gets no field limit here; its 60-character rule is checked in OnValidate.
            if (_newWorkType == NewWorkNavParam.NewWorkType.WorkOrder)
                _description.MaxLength = 60;
            else if (_newWorkType == NewWorkNavParam.NewWorkType.Task)
                _description.MaxLength = 200;

            var orgField = builder.GetField(builder.Path<string>(x => x.JtTask.OrganizationId));
            orgField.IsRequired = true;

            builder.AddValueChangeListener(_createEiField.Id, CreateEi_ValueChanged);

            // The structure flag is editable while inserting or updating, while the parent work
            // order number is display-only.
            builder.SetFieldEditability(_structureField.Id, FieldEditability.InsertingOrUpdating);
            builder.SetFieldEditability(_parentWoNoField.Id, FieldEditability.Never);

            builder.SetLayout(new[] {
                new [] {builder.Path<string>(x => x.ParentWorkOrder.WoNoDisplay)},
                new [] {_structureField.Id},
                new [] {_siteLookup.Id},
                new [] {_createEiField.Id},
                new [] {_keepReturnField.Id},
                new [] {builder.Path<string>(x => x.JtTask.Description)},
                new [] {_organisationLookup.Id},
                new [] {builder.Path<string>(x => x.JtTask.WorkTypeId)},
                new [] {builder.Path<string>(x => x.JtTask.PriorityId)},
                new [] {builder.Path<string>(x => x.JtTask.ErrorDiscoverCode)},
                new [] {builder.Path<string>(x => x.JtTask.LongDescription)},
            });

            // Computes the initial states once every field member above is assigned.
            UpdateFieldStates();

            return builder.Form;
        }

        private void UpdateFieldStates()
        {
            // Parent number and structure fields appear only when creating a linked work order
            // while LinkedWorkOrdersExist is false; the structure flag is required exactly when
            // shown.
            _parentWoNoField.IsVisible = _newWorkType == NewWorkNavParam.NewWorkType.LinkedWorkOrder && !LinkedWorkOrdersExist;
            _structureField.IsVisible = _parentWoNoField.IsVisible;
            _structureField.IsRequired = _structureField.IsVisible;

            // Only a new work order lets the user pick a site; otherwise the site lookup is never
            // editable.
            _siteLookup.Editability = _newWorkType == NewWorkNavParam.NewWorkType.WorkOrder
                ? FieldEditability.InsertingOrUpdating : FieldEditability.Never;

            // Example: CreateEi on hides the keep checkbox and drops its requirement; for
            // LinkedWorkOrder it stays hidden either way.
            _keepReturnField.IsVisible = !CreateEi && !(_newWorkType == NewWorkNavParam.NewWorkType.LinkedWorkOrder);
            _keepReturnField.IsRequired = _keepReturnField.IsVisible;

            // With KeepTask true, turning CreateEi on sets KeepReturn to null and turning it off
            // restores Keep; with KeepTask false, KeepReturn is left as it was.
            if (CreateEi)
                KeepReturn = null;
            else if (KeepTask)
                KeepReturn = MobileKeepReturn.Keep;
        }

        /// <summary>
        /// Awaits the callback before recomputing, so field states reflect whatever the callback
        /// changed.
        /// </summary>
        private async void CreateEi_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            await OnCreateEiChanged();
            UpdateFieldStates();
        }

        public async Task SetCreateEi(bool value)
        {
            // Writes the backing field directly, so no CreateEi change notification is raised,
            // then follows the same steps as the checkbox handler.
            _createEi = value;
            await OnCreateEiChanged();
            UpdateFieldStates();
        }

        protected override bool OnValidate()
        {
            // Clears earlier marks so fields fixed since the last validation no longer show as
            // invalid.
            Form.ClearValidation();

            var isValid = Form.ValidateRequiredFields();

            if (_newWorkType == NewWorkNavParam.NewWorkType.LinkedWorkOrder && !LinkedWorkOrdersExist)
            {
                // Example: a 61-character description fails, is marked and focused; a null JtTask
                // or description makes the lifted comparison false, so the check is skipped.
                if (JtTask?.Description?.Length > 60)
                {
                    Form.SetFieldInvalid(ObservableBase.Path(() => JtTask.Description), Resources.MaxNewWorkOrderDescriptionLength);
                    Form.FocusOnField(Form.FindField(ObservableBase.Path(() => JtTask.Description)));
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Must run after setup, as it fills the three combo fields from a single data call.
        /// </summary>
        public async Task UpdateSelectableItems()
        {
            var eiSelectableData = await _dataHandler.GetWorkTypesPrioritiesDiscoveriesDataAsync();

            _workType.ItemsSource = eiSelectableData.WorkTypes;
            _priority.ItemsSource = eiSelectableData.Priorities;
            _discovery.ItemsSource = eiSelectableData.Discoveries;
        }

        private async Task ShowSiteNoLookupAsync()
        {
            // Does nothing until a work order row is set, since the lookup starts from its current
            // contract.
            if (ActiveWorkOrder != null)
            {
                var lookupResult = await _lookupController.LookupContract(null, ActiveWorkOrder.Contract, false, false);

                if (!lookupResult.Canceled)
                {
                    // On confirmation, the chosen item is wrapped for display and its contract
                    // becomes both the work order's contract and the task's site.
                    MobileUserAllowedSiteSummary = new MobileUserAllowedSiteSummary(lookupResult.Item);

                    var selectedSite = lookupResult.Item?.Contract;
                    ActiveWorkOrder.Contract = selectedSite;
                    JtTask.Site = selectedSite;

                    // The organisation lookup is filtered by the task site, so the displayed
                    // organisation is cleared once the site changes; JtTask's organisation ids are
                    // left as they are.
                    OrganisationSummary = null;
                }
            }
        }

        private async Task ShowOrganisationNoLookupAsync()
        {
            if (JtTask != null)
            {
                // Searches organisations for the task's current site, starting from its current
                // organisation id.
                var lookupResult = await _lookupController.LookupOrganization(JtTask.Site, JtTask.OrganizationId, true);

                if (!lookupResult.Canceled)
                {
                    // A confirmed choice updates the displayed summary plus the task's
                    // organisation number and organisation site.
                    OrganisationSummary = lookupResult.Item;
                    JtTask.OrganizationId = lookupResult.Item.OrgNo;
                    JtTask.OrganizationSite = lookupResult.Item.OrgSite;
                }
            }
        }
    }
}
