/*
 * Backs the screen for creating, viewing and editing a part return line on a work task. Both load
 * paths, new and existing, end in InitializeReturn, which resets tracked changes, sets the
 * ConditionCode, Part and Return rows, recomputes form and field states, then attaches the row to
 * the update handler and listens to its property changes. OnSetupForm binds fields to Return's
 * properties and pairs several of them with lookup fields. Listeners on PartNo and ConditionCode
 * reload the related rows, and a part reload decides which of the condition code, serial and
 * lot/batch fields show. Lookups write into the backing fields and can fill identity values
 * through SelectPartIdentity, and OnValidateAsync runs before OnSaveChangesAsync submits and
 * reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.UI;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Services;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
    /// <summary>
    /// Overrides the FormData hooks for setup, save, validation and cancel. The constructor calls
    /// SetupForm, so the Form and all field references exist before any load method uses them.
    /// </summary>
    public class TaskReturnFormData : FormData
    {
        /// <summary>
        /// Form name passed to CreateFormBuilder.
        /// </summary>
        private const string ReturnsFormName = "TaskReturns";

        private string _formTitleText;
        /// <summary>
        /// Changing this through the State setter also refreshes the title.
        /// </summary>
        private EditingControlState _state;

        private MobileWorkOrderReturnsRow _return;
        private InventoryPartRow _part;
        private Summaries.InventoryPartSummary _partSummary;
        private Summaries.MobileUserAllowedSiteSummary _mobileUserAllowedSiteSummary;
        private ConditionCodeRow _conditionCode;
        private Summaries.ConditionCodeSummary _conditionCodeSummary;

        private readonly IDataHandler _data;
        private readonly IUpdateHandler _updateHandler;
        private readonly IUiController _uiController;
        private readonly IAppLookupService _lookupService;
        private readonly IAppPermissions _permissions;
        private readonly IToastService _toastService;
        private readonly IAppNavigationService _navigation;
        private readonly IDialogService _dialogService;

        private Field _contractField;
        private LookupField _contractLookupField;

        private Field _partNoField;
        private LookupField _partLookupField;

        private Field _conditionCodeField;
        private LookupField _conditionCodeLookupField;

        private Field _qtyToReturnField;

        private Field _serialNoField;
        /// <summary>
        /// Field bound to Return.QtyReturned; set to never be editable in OnSetupForm.
        /// </summary>
        private Field _qtyToRetured;
        private LookupField _serialNoLookupField;

        private Field _lbNoField;
        private LookupField _lbNoLookupField;

        /// <summary>
        /// Task the current return belongs to, set by both load paths and reused by save, cancel,
        /// the site lookup and UpdateFormState. It stays null when a load was given no task.
        /// </summary>
        private WorkTask _wt;
        /// <summary>
        /// Part number as loaded. On save, an existing row whose PartNo differs from this is
        /// deleted and attached again.
        /// </summary>
        private string _loadedPartNo;
        /// <summary>
        /// Reset to true at the start of each load, then set from the workflow check for "RETURNS"
        /// when a task is present. It gates editing in UpdateFormState.
        /// </summary>
        private bool _returnsAllowedByWorkflow = true;
        /// <summary>
        /// True when a part number is set but no inventory part row was found. It forces the
        /// condition code, serial and lot/batch fields to show.
        /// </summary>
        private bool _unknownPart = false;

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

        public EditingControlState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(() => State);
                    // The title depends on State, so it is recomputed on every real change; for
                    // example Adding gives CreateReturn.
                    UpdateFormTitleText();
                }
            }
        }

        public MobileWorkOrderReturnsRow Return
        {
            get { return _return; }
            set
            {
                if (!ReferenceEquals(_return, value))
                {
                    _return = value;
                    OnPropertyChanged(() => Return);
                }
            }
        }

        public InventoryPartRow Part
        {
            get { return _part; }
            set
            {
                if (!ReferenceEquals(_part, value))
                {
                    _part = value;
                    // The summary is rebuilt with the row and is null when the row is null. Both
                    // notifications are raised so the part lookup field, which is bound to
                    // PartSummary, refreshes too.
                    _partSummary = value == null ? null : new Summaries.InventoryPartSummary(_part);
                    OnPropertyChanged(() => Part);
                    OnPropertyChanged(() => PartSummary);
                }
            }
        }

        public Summaries.InventoryPartSummary PartSummary
        {
            get { return _partSummary; }
        }

        public Summaries.MobileUserAllowedSiteSummary MobileUserAllowedSiteSummary
        {
            get { return _mobileUserAllowedSiteSummary; }
            set
            {
                if (!ReferenceEquals(_mobileUserAllowedSiteSummary, value))
                {
                    // SetProperty is only reached when a different instance is assigned.
                    SetProperty(ref _mobileUserAllowedSiteSummary, value);
                }
            }
        }

        public ConditionCodeRow ConditionCode
        {
            get { return _conditionCode; }
            set
            {
                if (!ReferenceEquals(_conditionCode, value))
                {
                    _conditionCode = value;
                    // Same pattern as Part: the summary shown by the condition code lookup follows
                    // the row.
                    _conditionCodeSummary = value == null ? null : new Summaries.ConditionCodeSummary(_conditionCode);
                    OnPropertyChanged(() => ConditionCode);
                    OnPropertyChanged(() => ConditionCodeSummary);
                }
            }
        }

        public Summaries.ConditionCodeSummary ConditionCodeSummary
        {
            get { return _conditionCodeSummary; }
        }

        public TaskReturnFormData(IDataHandler data, IUpdateHandler updateHandler,
            IUiController uiController, IAppLookupService lookupService, IAppPermissions permissions, IToastService toast, IAppNavigationService navigation, IDialogService dialogService)
        {
            _data = data;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _lookupService = lookupService;
            _permissions = permissions;
            _toastService = toast;
            _navigation = navigation;
            _dialogService = dialogService;

            // The State setter refreshes the title only on a change, so the title is set here once
            // for the initial State.
            UpdateFormTitleText();

            // Must run before any load method, because InitializeReturn and UpdateFormState read
            // and write Form.
            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder(this, ReturnsFormName);

            // Adds a field for each property of Return. The specific fields are then fetched by
            // path and adjusted below.
            builder.AddRowFields(
                x => x.Return);

            builder.AddRowReadOnlyFields(x => x.Part);

            _contractField = builder.GetField(builder.Path((TaskReturnFormData x) => x.Return.Contract));
            // The site lookup shows MobileUserAllowedSiteSummary with no backing field at
            // creation. The contract field is set as BackingField afterwards, and its required
            // flag is copied over.
            _contractLookupField = builder.AddLookupField(Resources.Site, x => x.MobileUserAllowedSiteSummary, _uiController, null);
            _contractLookupField.IsRequired = _contractField.IsRequired;
            _contractLookupField.Command = Command.FromAsyncMethod(ShowSiteLookupAsync);
            _contractLookupField.BackingField = _contractField;

            _partNoField = builder.GetField(builder.Path((TaskReturnFormData x) => x.Return.PartNo));
            // The part lookup displays PartSummary and is backed by the PartNo field, which
            // ShowPartLookup writes to.
            _partLookupField = builder.AddLookupField(Resources.Part, x => x.PartSummary, _uiController, _partNoField);
            _partLookupField.Command = Command.FromAsyncMethod(ShowPartLookup);

            _conditionCodeField = builder.GetField(builder.Path((TaskReturnFormData x) => x.Return.ConditionCode));
            // Condition code, serial and lot/batch fields are editable only while inserting or
            // updating.
            _conditionCodeField.Editability = FieldEditability.InsertingOrUpdating;
            _conditionCodeLookupField = builder.AddLookupField(Resources.ConditionCode, x => x.ConditionCodeSummary, _uiController, _conditionCodeField);
            _conditionCodeLookupField.Command = Command.FromAsyncMethod(ShowConditionCodeLookup);

            _qtyToReturnField = builder.GetField(builder.Path((TaskReturnFormData x) => x.Return.QtyToReturn));
            _qtyToReturnField.IsRequired = true;

            _serialNoField = builder.GetField(builder.Path((TaskReturnFormData x) => x.Return.SerialNo));
            _serialNoField.Editability = FieldEditability.InsertingOrUpdating;
            // Unlike the part and condition code lookups, serial and lot/batch lookups bind
            // straight to Return's string properties rather than a summary.
            _serialNoLookupField = builder.AddLookupField(Resources.SerialNo, x => x.Return.SerialNo);
            _serialNoLookupField.Command = Command.FromAsyncMethod(ShowSerialNoLookup);

            _lbNoField = builder.GetField(builder.Path((TaskReturnFormData x) => x.Return.LotBatchNo));
            _lbNoField.Editability = FieldEditability.InsertingOrUpdating;
            _lbNoLookupField = builder.AddLookupField(Resources.LotBatchNo, x => x.Return.LotBatchNo);
            _lbNoLookupField.Command = Command.FromAsyncMethod(ShowLbNoLookup);

            // Reloads Part when PartNo changes; the handler only acts on Observer-sourced changes.
            builder.AddValueChangeListener(
                builder.Path((TaskReturnFormData x) => x.Return.PartNo),
                PartNo_ValueChanged);

            builder.AddValueChangeListener(
                builder.Path((TaskReturnFormData x) => x.Return.ConditionCode),
                ConditionCode_ValueChanged);

            // Hidden until UpdateFieldStates decides, from the loaded part's tracking flags, which
            // of these apply.
            _conditionCodeLookupField.IsVisible = false;
            _serialNoLookupField.IsVisible = false;
            _lbNoLookupField.IsVisible = false;

            _qtyToRetured = builder.GetField(builder.Path((TaskReturnFormData x) => x.Return.QtyReturned));
            // QtyReturned is shown but never editable. UpdateFieldStates treats a value above zero
            // as a completed return and locks the related fields.
            _qtyToRetured.Editability = FieldEditability.Never;

            // One row per lookup field, with the quantity to return and the quantity returned
            // sharing the last row.
            builder.SetLayout(new[] {
                new[] { _partLookupField.Id },
                new[] { _conditionCodeLookupField.Id },
                new[] { _serialNoLookupField.Id },
                new[] { _lbNoLookupField.Id },
                new[] { _qtyToReturnField.Id, _qtyToRetured.Id }});

            return builder.Form;
        }

        /// <summary>
        /// Derives State and Form.EditState from the row and the task. For a Working (or IsToPlan)
        /// task allowed by the workflow, a new row gives Adding/Insert and an existing row gives
        /// Viewing/Update. With no row, or no task, the form is ReadOnly.
        /// </summary>
        private void UpdateFormState()
        {
            bool isNew = Return == null || Return.IsNew();
            State = isNew ? EditingControlState.Adding : EditingControlState.Viewing;

            bool canEdit = false;
            if (_wt != null)
            {
                // Example: task Working but the workflow check returned false gives canEdit false,
                // so the form is ReadOnly even for a new row.
                canEdit = (_wt.WorkState == ExecutionInstanceWorkState.Working || _wt.IsToPlan) && _returnsAllowedByWorkflow;
            }

            if (canEdit)
            {
                Form.EditState = isNew ? FieldEditState.Insert : FieldEditState.Update;
            }
            else
            {
                Form.EditState = FieldEditState.ReadOnly;
            }

            // Adding another return is offered whenever the form is not inserting, except when the
            // task's execution instance is Cancelled or Completed. With _wt null both comparisons
            // are false and nothing is forced.
            bool canAddNew = Form.EditState == FieldEditState.ReadOnly || Form.EditState == FieldEditState.Update;
            if (_wt?.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Cancelled || _wt?.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Completed)
            {
                canAddNew = false;
            }

            CanAddNew = canAddNew;
        }

        /// <summary>
        /// Static gate for creating a return. It gives false for a null task or an on-hold work
        /// order, and true only when the task is Working or IsToPlan and the workflow allows
        /// "RETURNS". The workflow call is skipped when the state check already fails.
        /// </summary>
        public static async Task<bool> CanShowNew(WorkTask wt, IDataHandler dataHandler)
        {
            if (wt == null || wt.MobileWorkOrder?.OnHold == FndBoolean.True)
            {
                return false;
            }

            if ((wt.WorkState == ExecutionInstanceWorkState.Working || wt.IsToPlan) && await dataHandler.IsActionAllowedByWorkflow(wt, "RETURNS"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The tracking flags are floats; a flag counts as on when it is within float.Epsilon of 1.
        /// For example SerialTracking 1.0 gives true, and 0 or null on both flags gives false.
        /// </summary>
        private bool PartUsesSerialTracking()
        {
            if (Part == null) return false;

            if ((Part.SerialTracking.HasValue && Math.Abs(Part.SerialTracking.Value - 1) < float.Epsilon) ||
                (Part.EngSerialTracking.HasValue && Math.Abs(Part.EngSerialTracking.Value - 1) < float.Epsilon))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Recomputes visibility, read-only and required flags for each field and its lookup. Each
        /// lookup copies its backing field's flags so the pair always agrees. Does nothing without
        /// a row.
        /// </summary>
        private void UpdateFieldStates()
        {
            if (Return == null)
            {
                return;
            }

            _unknownPart = Part == null && !string.IsNullOrEmpty(Return.PartNo);

            // Condition code shows when the part's ConditionCodeUsage is 1 or the part is unknown.
            // Serial and lot/batch follow their own tracking flags the same way.
            bool conditionCodeVisible = _unknownPart || (Part != null && Part.ConditionCodeUsage.HasValue && Math.Abs(Part.ConditionCodeUsage.Value - 1) < float.Epsilon);
            bool serialVisible = PartUsesSerialTracking() || _unknownPart;
            bool lbNoVisible = (Part != null && Part.LotBatchTracking.HasValue && Math.Abs(Part.LotBatchTracking.Value - 1) < float.Epsilon) || _unknownPart;

            // A null QtyReturned compares as false, so only a positive returned quantity locks the
            // fields below.
            bool isCompleted = Return.QtyReturned > 0;

            // The site can only be chosen on a row that has not been saved yet.
            _contractField.IsReadOnly = !Return.IsNew();
            _contractLookupField.IsReadOnly = _contractField.IsReadOnly;

            // The part number locks once any quantity has been returned.
            _partNoField.IsReadOnly = Return.QtyReturned.HasValue && Return.QtyReturned.Value > 0;

            _conditionCodeField.IsVisible = conditionCodeVisible;
            _conditionCodeField.IsReadOnly = isCompleted;
            // These required flags are cleared on every pass, so ValidateRequiredFields never
            // demands condition code, serial or lot/batch.
            _conditionCodeField.IsRequired = false;
            _conditionCodeLookupField.IsVisible = _conditionCodeField.IsVisible;
            _conditionCodeLookupField.IsReadOnly = _conditionCodeField.IsReadOnly;
            _conditionCodeLookupField.IsRequired = _conditionCodeField.IsRequired;

            _qtyToReturnField.IsReadOnly = isCompleted;

            _serialNoField.IsVisible = serialVisible;
            _serialNoField.IsReadOnly = isCompleted;
            _serialNoField.IsRequired = false;
            _serialNoLookupField.IsVisible = _serialNoField.IsVisible;
            _serialNoLookupField.IsReadOnly = _serialNoField.IsReadOnly;
            _serialNoLookupField.IsRequired = _serialNoField.IsRequired;

            _lbNoField.IsVisible = lbNoVisible;
            _lbNoField.IsReadOnly = isCompleted;
            _lbNoField.IsRequired = false;
            _lbNoLookupField.IsVisible = _lbNoField.IsVisible;
            _lbNoLookupField.IsReadOnly = _lbNoField.IsReadOnly;
            _lbNoLookupField.IsRequired = _lbNoField.IsRequired;
        }

        /// <summary>
        /// While Editing, a row that is still new keeps the create title. Other State values leave
        /// the title as it is.
        /// </summary>
        private void UpdateFormTitleText()
        {
            switch (State)
            {
                case EditingControlState.Adding:
                    FormTitleText = Resources.CreateReturn;
                    break;
                case EditingControlState.Viewing:
                    FormTitleText = Resources.ViewExistingReturn;
                    break;
                case EditingControlState.Editing:
                    FormTitleText = (Return == null || Return.IsNew()) ? Resources.CreateReturn : Resources.EditExistingReturn;
                    break;
            }
        }

        private async void PartNo_ValueChanged(object sender, WelriVio.UI.Observables.ValueChangedEventArgs e)
        {
            // Only changes with the Observer source reload the part.
            if (e.Source == WelriVio.UI.Observables.ValueChangedSource.Observer)
            {
                await LoadPartAsync();
            }
        }

        /// <summary>
        /// Keeps Part in step with Return.PartNo and fetches only when the number differs from the
        /// loaded part, then recomputes field states in every case.
        /// </summary>
        private async Task LoadPartAsync()
        {
            if (Return == null)
            {
                Part = null;
            }
            else if (Part == null || Part.PartNo != Return.PartNo)
            {
                // Clearing first means PartSummary is null while the fetch for the row's site and
                // part number runs.
                Part = null;
                Part = await _data.GetMobileSyncPartAsync(Return.Contract, Return.PartNo);

                // Identity values belonged to the previous part, so they are cleared before the
                // new part's flags apply.
                Return.LotBatchNo = null;
                Return.SerialNo = null;
                Return.ConfigurationId = null;
                Return.ConditionCode = null;

                // The field is cleared when no part was found or when the part's
                // ConditionCodeUsage is set to something other than 1, for example 0. It is left
                // alone when the usage is null.
                if (Part == null || (Part != null && Part.ConditionCodeUsage.HasValue && Math.Abs(Part.ConditionCodeUsage.Value - 1) > float.Epsilon))
                {
                    _conditionCodeField.Value = null;
                }

                // A serial-tracked part can only be returned one at a time, matching the rule in
                // OnValidateAsync.
                if (PartUsesSerialTracking())
                {
                    Return.QtyToReturn = 1;
                }
            }

            // Runs in both branches, so visibility reflects the current part even when no fetch
            // was needed.
            UpdateFieldStates();
        }

        private async void ConditionCode_ValueChanged(object sender, WelriVio.UI.Observables.ValueChangedEventArgs e)
        {
            if (e.Source == WelriVio.UI.Observables.ValueChangedSource.Observer)
            {
                // Same Observer-only pattern as the part number listener.
                await LoadConditionCodeAsync();
            }
        }

        /// <summary>
        /// Refetches the condition code row only when Return.ConditionCode differs from the loaded
        /// one. It does not touch field states.
        /// </summary>
        private async Task LoadConditionCodeAsync()
        {
            if (Return == null)
            {
                ConditionCode = null;
            }
            else if (ConditionCode == null || ConditionCode.ConditionCode != Return.ConditionCode)
            {
                ConditionCode = null;
                ConditionCode = await _data.GetConditionCodeAsync(Return.ConditionCode);
            }
        }

        private async Task ShowPartLookup()
        {
            var returnrow = Return;
            if (returnrow == null) return;

            // Searches parts for the row's site, starting from the current part number.
            var result = await _lookupService.LookupReturnsInventoryPart(returnrow.Contract, returnrow.PartNo, false);
            if (!result.Canceled)
            {
                // An unknown result stores what was typed as the part number. Part itself is
                // loaded separately by LoadPartAsync.
                _partNoField.Value = result.IsUnknown ? result.UnknownItem : result.Item;
            }
        }

        /// <summary>
        /// Needs both a row and a task, because the site search is limited to the work order's
        /// company.
        /// </summary>
        private async Task ShowSiteLookupAsync()
        {
            var returnrow = Return;
            var wt = _wt;
            if (returnrow != null && wt != null)
            {
                string company = wt.ActiveWorkOrder.Company;

                var result = await _lookupService.LookupContract(company, returnrow.Contract, false, false);
                if (!result.Canceled)
                {
                    // The summary is set from the chosen item for display, and the contract field
                    // gets that item's Contract.
                    MobileUserAllowedSiteSummary = new Summaries.MobileUserAllowedSiteSummary(result.Item);
                    string selectedSite = result.Item?.Contract;
                    _contractField.Value = selectedSite;
                    // Example: moving to a site where the current part is not stocked clears the
                    // part number, so a part from the old site cannot stay on the row.
                    if (_partNoField.Value != null && !await _data.DoesInventoryPartExistInContract(selectedSite, _partNoField.Value.ToString()))
                    {
                        _partNoField.Value = null;
                    }
                }
            }
        }

        private async Task ShowConditionCodeLookup()
        {
            if (Return != null)
            {
                // Lookup starts from the current code; the chosen value goes into the condition
                // code field.
                var result = await _lookupService.LookupConditionCode(Return.ConditionCode, true);
                if (!result.Canceled)
                {
                    _conditionCodeField.Value = result.Item;
                }
            }
        }

        /// <summary>
        /// Lists lot/batch numbers from material locations for the row's site, part and serial.
        /// </summary>
        private async Task ShowLbNoLookup()
        {
            if (Return != null)
            {
                var filter = new MaterialLocationFilter();
                filter.Contract = Return.Contract;
                filter.PartNo = Return.PartNo;
                filter.SerialNo = Return.SerialNo;

                // Condition code narrows the search only when its lookup is visible and editable,
                // a value is set, and the part is not serial-tracked.
                if (_conditionCodeLookupField.IsVisible && !_conditionCodeLookupField.IsReadOnly && _conditionCodeField.HasValue && !PartUsesSerialTracking())
                {
                    filter.ConditionCode = (string)_conditionCodeField.Value;
                }

                var result = await _lookupService.LookupMaterialLocationLbNo(filter, Return.LotBatchNo, true);
                if (!result.Canceled)
                {
                    // Three outcomes: a typed unknown value, a cleared selection, or a picked item
                    // whose locations can fill other identity values.
                    if (result.IsUnknown)
                    {
                        _lbNoField.Value = result.UnknownItem;
                        SelectPartIdentity(null);
                    }
                    else if (result.Item == null)
                    {
                        _lbNoField.Value = null;
                        SelectPartIdentity(null);
                    }
                    else
                    {
                        _lbNoField.Value = result.Item.Value;
                        SelectPartIdentity(result.Item.Locations);
                        // SelectPartIdentity has already recomputed field states, so this lock on
                        // the condition code lookup lasts until the next UpdateFieldStates.
                        if (!PartUsesSerialTracking())
                        {
                            _conditionCodeLookupField.IsReadOnly = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists returnable serials for the row's site, part and lot/batch, starting from the
        /// current serial.
        /// </summary>
        private async Task ShowSerialNoLookup()
        {
            if (Return != null)
            {
                var result = await _lookupService.LookupReturnsSerialNo(Return.Contract, Return.PartNo, Return.LotBatchNo, Return.SerialNo);
                if (!result.Canceled)
                {
                    if (result.IsUnknown)
                    {
                        // Serial numbers are stored upper-cased.
                        _serialNoField.Value = Convert.ToString(result.UnknownItem).ToUpper();
                        var serialPartIdentities = await _data.GetReturnableSerialTrackedPartIdentities(Return.Contract, Return.PartNo, Return.LotBatchNo);
                        // If any returnable identity has the typed serial, the whole list is
                        // passed on, so values common to all of them can still be filled.
                        if (serialPartIdentities.Where(x => x.SerialNo == result.UnknownItem).FirstOrDefault() != null)
                            SelectPartIdentity(serialPartIdentities);
                        else
                            SelectPartIdentity(null);
                    }
                    else if (result.Item == null)
                    {
                        _serialNoField.Value = null;
                        SelectPartIdentity(null);
                    }
                    else
                    {
                        _serialNoField.Value = Convert.ToString(result.Item.Value).ToUpper();
                        SelectPartIdentity(result.Item.PartIdentities);
                    }
                }
            }
        }

        /// <summary>
        /// With exactly one identity, copies its lot/batch, serial, configuration and condition
        /// code. Otherwise it clears ConfigurationId and fills lot/batch or serial only where all
        /// identities agree. Example: two identities with LbNo "A" and serials "1" and "2" set
        /// LotBatchNo to "A" and leave SerialNo alone. A null or empty list only clears
        /// ConfigurationId. Field states are recomputed in every case.
        /// </summary>
        private void SelectPartIdentity(IEnumerable<IPartIdentity> possibleIdentities)
        {
            if (Return != null)
            {
                if (possibleIdentities != null && possibleIdentities.Count() == 1)
                {
                    var explodedPartIdentities = possibleIdentities.First();
                    Return.LotBatchNo = explodedPartIdentities.LbNo.TrimStar();
                    Return.SerialNo = explodedPartIdentities.SerialNo.TrimStar();
                    Return.ConfigurationId = explodedPartIdentities.ConfigurationId;
                    Return.ConditionCode = explodedPartIdentities.ConditionCode;
                }
                else
                {
                    Return.ConfigurationId = null;

                    if (possibleIdentities != null && possibleIdentities.Any())
                    {
                        var lbNos = possibleIdentities.Select(x => x.LbNo).Distinct().ToArray();
                        if (lbNos.Length == 1)
                        {
                            Return.LotBatchNo = lbNos[0].TrimStar();
                        }

                        var serialNos = possibleIdentities.Select(x => x.SerialNo).Distinct().ToArray();
                        if (serialNos.Length == 1)
                        {
                            Return.SerialNo = serialNos[0].TrimStar();
                        }
                    }
                }
            }

            UpdateFieldStates();
        }

        /// <summary>
        /// Reloads the same line by its LineNo when a row exists, otherwise starts a new return.
        /// </summary>
        public async Task ReloadAsync(WorkTask wt)
        {
            if (Return == null)
            {
                await LoadNewReturn(wt);
            }
            else
            {
                await LoadExistingReturnAsync(wt, Return.LineNo);
            }
        }

        public async Task LoadNewReturn(long mobileWorkOrderSeq)
        {
            // Resolves the task from its sequence first; the WorkTask overload does the rest.
            var wt = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
            await LoadNewReturn(wt);
        }

        public async Task LoadNewReturn(WorkTask wt)
        {
            _wt = wt;
            // Reset before the gate so a previous task's result cannot carry over.
            _returnsAllowedByWorkflow = true;
            if (!await CanShowNew(wt, _data))
            {
                // Without permission to create, the form is initialised with no row, which
                // UpdateFormState shows as ReadOnly.
                InitializeReturn(null, null, null);
            }
            else
            {
                // Stored for UpdateFormState; with CanShowNew having passed, this gives true
                // unless the workflow answer has changed.
                _returnsAllowedByWorkflow = await _data.IsActionAllowedByWorkflow(wt, "RETURNS");
                // Defaults for a new line: one unit to return, none returned, company-owned, on
                // the active work order's site.
                var returnRow = new MobileWorkOrderReturnsRow();
                returnRow.TaskSeq = _wt.TaskSeq;
                returnRow.Contract = _wt.ActiveWorkOrder.Contract;
                returnRow.QtyToReturn = 1;
                returnRow.QtyReturned = 0;
                returnRow.WoNo = _wt.WoNo;
                returnRow.PartOwnership = PartOwnership.CompanyOwned;

                InitializeReturn(returnRow, null, null);
            }
        }

        public async Task LoadExistingReturnAsync(long mobileWorkOrderSeq, long lineNo)
        {
            var wt = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
            await LoadExistingReturnAsync(wt, lineNo);
        }

        /// <summary>
        /// Loads the given line of the task. When the task is null or the line is not found, it
        /// falls back to LoadNewReturn, which with a null task leaves the form without a row.
        /// </summary>
        public async Task LoadExistingReturnAsync(WorkTask wt, long lineNo)
        {
            _wt = wt;
            _returnsAllowedByWorkflow = true;
            WoReturn returnRow = null;

            if (wt != null)
            {
                returnRow = await _data.GetTaskReturnAsync(_wt.TaskSeq, lineNo);
            }

            if (wt != null)
            {
                _returnsAllowedByWorkflow = await _data.IsActionAllowedByWorkflow(wt, "RETURNS");
            }

            if (returnRow == null)
            {
                await LoadNewReturn(wt);
            }
            else
            {
                InitializeReturn(returnRow.Return, returnRow.Part, returnRow.ConditionCode);
            }
        }

        /// <summary>
        /// The order matters. The old row is unsubscribed first, pending changes and validation are
        /// reset, and the rows are set. The new row is only subscribed after its TrimStar values
        /// are written, so loading never flips State to Editing or sets HasChanges.
        /// </summary>
        private void InitializeReturn(MobileWorkOrderReturnsRow returnRow, InventoryPartRow part, ConditionCodeRow conditionCode)
        {
            if (Return != null)
            {
                Return.PropertyChanged -= Return_PropertyChanged;
            }

            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            HasChanges = false;

            // ConditionCode and Part are set before Return, so when Return changes the summaries
            // already match the new row.
            ConditionCode = conditionCode;
            Part = part;
            Return = returnRow;
            // Remembered for the part-change check in OnSaveChangesAsync.
            _loadedPartNo = returnRow == null ? null : returnRow.PartNo;

            if (returnRow != null)
            {
                Return.SerialNo = returnRow.SerialNo.TrimStar();
                Return.LotBatchNo = returnRow.LotBatchNo.TrimStar();
            }

            // UpdateFormState runs before UpdateFieldStates; the field flags then override
            // per-field read-only on top of the form's edit state.
            UpdateFormState();
            UpdateFieldStates();

            if (Return != null)
            {
                _updateHandler.Attach(Return);
                Return.PropertyChanged += Return_PropertyChanged;
            }
        }

        /// <summary>
        /// Any edit to the row switches to Editing, marks unsaved changes and disables adding
        /// another return until the next load.
        /// </summary>
        private void Return_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            State = EditingControlState.Editing;
            HasChanges = true;
            CanAddNew = false;
        }

        protected override async Task OnSaveChangesAsync()
        {
            // Newness is read before submitting, so the post-save toast only appears for created
            // lines.
            bool isNew = Return.IsNew();
            if (isNew)
            {
                // A new line gets the next line number for its task before it is submitted.
                Return.LineNo = await _data.GetNextTaskReturnLineItemNoAsync(_wt.TaskSeq);
            }

            if (Return.ConfigurationId == null)
            {
                // A missing configuration is saved as "*".
                Return.ConfigurationId = "*";
            }

            Return.OriginatingSystemId = _wt.JtTask.MobileTaskId;

            {
                // A line with a serial is always one unit, and a "*" lot/batch is cleared for it.
                if (Return.SerialNo != null)
                {
                    Return.QtyToReturn = 1;
                    if (Return.LotBatchNo == "*")
                    {
                        Return.LotBatchNo = null;
                    }
                }
            }

            {
                // Changing the part on a saved line deletes the stored row in its own submit. Its
                // RowId is then set to 0 through reflection on RowBase, and it is attached again
                // before the main submit.
                if (!Return.IsNew() && !string.Equals(_loadedPartNo, Return.PartNo))
                {
                    _updateHandler.Detach(Return);
                    _updateHandler.DeleteOnSubmit(Return);
                    await _updateHandler.SubmitChangesAsync();
                    typeof(RowBase).GetRuntimeProperty("RowId").SetValue(Return, 0);
                    _updateHandler.Attach(Return);
                }
            }

            await _updateHandler.SubmitChangesAsync();

            // After saving, the form either starts a fresh return or reloads the saved one,
            // depending on the StartFormAsNewOnSave behaviour.
            if (ReloadOnSave)
            {
                if (Behaviours.StartFormAsNewOnSave)
                {
                    if (isNew)
                    {
                        // The line number is captured before LoadNewReturn replaces Return, so the
                        // toast action opens the line that was just saved.
                        long returnLineNo = Return.LineNo;
                        _toastService.Show(string.Format(Resources.CreatedSuccessfully, Resources.Return), () =>
                        {
                            _navigation.NavigateToReturn(ReturnsNavParam.FromObject(_wt.WoNo, returnLineNo));
                        });
                    }

                    await LoadNewReturn(_wt);
                }
                else
                {
                    await ReloadAsync(_wt);
                }
            }
        }

        /// <summary>
        /// Collects all errors rather than stopping at the first one; valid turns false on any
        /// failure, and each failing field gets focus.
        /// </summary>
        protected override async Task<bool> OnValidateAsync()
        {
            Form.ClearValidation();

            bool valid = true;

            if (!Form.ValidateRequiredFields())
            {
                valid = false;
            }

            if (Return.PartNo != null)
            {
                // Only a set quantity is checked; a null one is left to the required-field check.
                if (Return.QtyToReturn.HasValue && Return.QtyToReturn.Value <= 0)
                {
                    string errorString = string.Format(Resources.GreaterThan, _qtyToReturnField.Name, 0);
                    Form.SetFieldInvalid(_qtyToReturnField, errorString);
                    Form.FocusOnField(_qtyToReturnField);
                    valid = false;
                }

                if (Part != null)
                {
                    // Configurable parts must be returned one at a time; for example a quantity of
                    // 2 is rejected.
                    if (Part.ConfigurableUsage.HasValue && Math.Abs(Part.ConfigurableUsage.Value - 1) < float.Epsilon)
                    {
                        if (Return.QtyToReturn.HasValue && Math.Abs(Return.QtyToReturn.Value - 1) > float.Epsilon)
                        {
                            string qtyError = Resources.QtyRetOneIfPartIsConfigured;
                            Form.SetFieldInvalid(_qtyToReturnField, qtyError);
                            Form.FocusOnField(_qtyToReturnField);
                            valid = false;
                        }
                    }
                }

                // Applies when the part is serial-tracked or a serial was entered even for an
                // unknown part. Quantity must be 1, and a serial already returned on some work
                // order is rejected with that work order number.
                if (PartUsesSerialTracking() || Return.SerialNo != null)
                {
                    if (Return.QtyToReturn.HasValue && Math.Abs(Return.QtyToReturn.Value - 1) > float.Epsilon)
                    {
                        string qtyError = Resources.QtyRetOneForSerialTrackedParts;
                        Form.SetFieldInvalid(_qtyToReturnField, qtyError);
                        Form.FocusOnField(_qtyToReturnField);
                        valid = false;
                    }

                    if (Return.SerialNo != null)
                    {
                        var existingWoNoForSerial = await _data.GetReturnedSerialPartWoNoAsync(Return.PartNo, Return.SerialNo, Return.LotBatchNo);
                        if (existingWoNoForSerial.HasValue)
                        {
                            string error = string.Format(Resources.SerialAlreadyPlanned, existingWoNoForSerial);
                            Form.SetFieldInvalid(_serialNoField, error);
                            Form.SetFieldInvalid(_serialNoLookupField, error);
                            Form.FocusOnField(_serialNoField);
                            valid = false;
                        }
                    }
                }
                else
                {
                    // For a known part, the tracking flags decide whether lot/batch and condition
                    // code take part in the issued check. For an unknown part they take part when
                    // a value was entered.
                    bool trackLbNoOnPart = (Part != null && Part.LotBatchTracking.HasValue && Math.Abs(Part.LotBatchTracking.Value - 1) < float.Epsilon) ||
                                                    (Part == null && Return.LotBatchNo != null);
                    bool trackCondCodeOnPart = (Part != null && Part.ConditionCodeUsage.HasValue && Math.Abs(Part.ConditionCodeUsage.Value - 1) < float.Epsilon) ||
                                                     (Part == null && Return.ConditionCode != null);

                    // A part already issued on this task only needs the user's confirmation;
                    // declining makes the form invalid.
                    if (await _data.IsPartIssuedAsync(Return.TaskSeq, Return.PartNo, trackLbNoOnPart, trackCondCodeOnPart, Return.LotBatchNo, Return.ConditionCode))
                    {
                        if (!await _dialogService.Confirm(title: null, message: Resources.ThisNonSerialPartAlreadyIssuedFromTask, confirmButtonText: Resources.Return))
                        {
                            valid = false;
                        }
                    }

                    // Only one return line per part is allowed on a work order for non-serial
                    // parts.
                    if (await _data.IsPartReturnedAsync(Return.WoNo, Return.PartNo))
                    {
                        string error = Resources.PartReturnLineAlreadyExists;
                        Form.SetFieldInvalid(_partNoField, error);
                        Form.SetFieldInvalid(_partLookupField, error);
                        Form.FocusOnField(_partNoField);
                        valid = false;
                    }
                }

            }
            else
            {
                // A return without a part number is always invalid.
                var error = Resources.YouMustSetReturnPartLine;
                Form.SetFieldInvalid(_partNoField, error);
                Form.SetFieldInvalid(_partLookupField, error);
                Form.FocusOnField(_partNoField);

                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Discards edits by reloading the row or a fresh return; InitializeReturn forgets the
        /// pending changes.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await ReloadAsync(_wt);
        }
    }
}
