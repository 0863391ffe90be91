/*
 * Drives a material requisition form for a work task. It builds the field layout, loads a new or
 * existing requisition line together with its inventory part, condition code and stock location,
 * and turns fields on or off from the part's tracking flags and the issued and reserved
 * quantities. LoadNewMaterialAsync and LoadExistingMaterialAsync set the shared _wt and
 * _materialData and both end in InitializeMaterial. After that, lookup commands and value-change
 * listeners rewrite the line and call SelectMaterialLocation and UpdateFieldStates to work out
 * every field's state again. Validation checks plan and issue quantities against issued, assigned,
 * pegged and on-hand amounts. Saving numbers new lines, fills placeholders, splits serial-tracked
 * plans and can submit twice. QuickIssueAsync and UnissueAsync chain lookups and popups into one
 * save and set flags that stop the post-save toast.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Properties = Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Events.Events;
using WelriVio.Framework.Data;
using WelriVio.Framework.Parameters;
using WelriVio.Framework.UI;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.Data;
using WelriVio.UI.Services;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections;
using Weltador.Mobile.MWorkOrder.Core.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
    /// <summary>
    /// Form data for one MobileMaterialReqLineRow at a time. The editable line is swapped only
    /// through InitializeMaterial or ShowInventoryPartLookup, and most handlers do nothing while it
    /// is null.
    /// </summary>
    public class MaterialsFormData : FormData
    {
        /// <summary>
        /// Form name handed to CreateFormBuilder when the field set is built.
        /// </summary>
        private const string MaterialFormName = "TaskMaterials";
        /// <summary>
        /// Marker written into IssueDone when a save issues stock. UpdateFieldStates compares
        /// IssueDone against it to lock the condition code.
        /// </summary>
        public const string TRUE = "TRUE";

        #region Observable properties

        /// <summary>
        /// Title shown above the form. UpdateFormTitleText recomputes it whenever State changes.
        /// </summary>
        private string _formTitleText;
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

        private MaterialControlState _state;
        /// <summary>
        /// Setting a different state also refreshes the title. Material_PropertyChanged moves it to
        /// Editing on any edit of the line, and UpdateFormState picks New or Viewing on load.
        /// </summary>
        public MaterialControlState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(() => State);
                    UpdateFormTitleText();
                }
            }
        }

        private MobileMaterialReqLineRow _mobileMaterialReqLine;
        /// <summary>
        /// The row the form edits and the update handler tracks. The setter is private, so callers
        /// replace it only through the load methods, which also move the PropertyChanged
        /// subscription.
        /// </summary>
        public MobileMaterialReqLineRow MobileMaterialReqLine
        {
            get { return _mobileMaterialReqLine; }
            private set
            {
                if (_mobileMaterialReqLine != value)
                {
                    _mobileMaterialReqLine = value;
                    OnPropertyChanged(() => MobileMaterialReqLine);
                }
            }
        }

        private MaintMaterialReqLineRow _maintMaterialReqLine;
        /// <summary>
        /// Read-only maintenance requisition that comes with an existing TaskMaterial. A nonzero
        /// assigned or returned quantity locks the condition code, and ShowLocationLookup reads its
        /// supply code.
        /// </summary>
        public MaintMaterialReqLineRow MaintMaterialReqLine
        {
            get { return _maintMaterialReqLine; }
            private set
            {
                if (_maintMaterialReqLine != value)
                {
                    _maintMaterialReqLine = value;
                    OnPropertyChanged(() => MaintMaterialReqLine);
                }
            }
        }

        private EquipmentObjectSpareRow _equipmentObjectSpare;
        public EquipmentObjectSpareRow EquipmentObjectSpare
        {
            get { return _equipmentObjectSpare; }
            private set
            {
                if (_equipmentObjectSpare != value)
                {
                    _equipmentObjectSpare = value;
                    OnPropertyChanged(() => EquipmentObjectSpare);
                }
            }
        }

        private InventoryPartRow _mobileSyncPart;
        /// <summary>
        /// The summary is rebuilt together with the part so the part lookup field, which is bound
        /// to the summary, shows the same row. Both notifications are raised even though only one
        /// property was set.
        /// </summary>
        public InventoryPartRow MobileSyncPart
        {
            get { return _mobileSyncPart; }
            set
            {
                if (_mobileSyncPart != value)
                {
                    _mobileSyncPart = value;
                    _mobileSyncPartSummary = value == null ? null : new InventoryPartSummary(_mobileSyncPart);
                    OnPropertyChanged(() => MobileSyncPart);
                    OnPropertyChanged(() => MobileSyncPartSummary);
                }
            }
        }

        private InventoryPartSummary _mobileSyncPartSummary;
        /// <summary>
        /// Read-only view of the summary built in MobileSyncPart's setter. It is null whenever the
        /// part is null.
        /// </summary>
        public InventoryPartSummary MobileSyncPartSummary { get { return _mobileSyncPartSummary; } }

        private MobileMaterialLocationRow _materialLocation;
        /// <summary>
        /// The stock row chosen for issuing. QtyOnHand, the reserved check in UpdateFieldStates and
        /// the EC level visibility all read it, and it is cleared before every new selection.
        /// </summary>
        public MobileMaterialLocationRow MaterialLocation
        {
            get { return _materialLocation; }
            set
            {
                if (_materialLocation != value)
                {
                    _materialLocation = value;
                    OnPropertyChanged(() => MaterialLocation);
                }
            }
        }

        private ConditionCodeRow _conditionCode;
        /// <summary>
        /// Same pattern as MobileSyncPart: the condition code summary used by the lookup field is
        /// rebuilt, or nulled, with the row.
        /// </summary>
        public ConditionCodeRow ConditionCode
        {
            get { return _conditionCode; }
            set
            {
                if (_conditionCode != value)
                {
                    _conditionCode = value;
                    _conditionCodeSummary = value == null ? null : new ConditionCodeSummary(_conditionCode);
                    OnPropertyChanged(() => ConditionCode);
                    OnPropertyChanged(() => ConditionCodeSummary);
                }
            }
        }

        private ConditionCodeSummary _conditionCodeSummary;
        public ConditionCodeSummary ConditionCodeSummary { get { return _conditionCodeSummary; } }

        private MobileUserAllowedSiteSummary _mobileUserAllowedSiteSummary;
        /// <summary>
        /// The equality check skips SetProperty when the site summary has not changed.
        /// ShowSiteNoLookupAsync builds a new summary object on each confirmed lookup.
        /// </summary>
        public MobileUserAllowedSiteSummary MobileUserAllowedSiteSummary
        {
            get { return _mobileUserAllowedSiteSummary; }
            set
            {
                if (_mobileUserAllowedSiteSummary != value)
                {
                    SetProperty(ref _mobileUserAllowedSiteSummary, value, nameof(MobileUserAllowedSiteSummary));
                }
            }
        }

        private bool _showNew;
        /// <summary>
        /// Set only by UpdateVisibilities from CanShowNew. Bound views use it to offer creating
        /// another material.
        /// </summary>
        public bool ShowNew
        {
            get { return _showNew; }
            set
            {
                if (_showNew != value)
                {
                    _showNew = value;
                    OnPropertyChanged(() => ShowNew);
                }
            }
        }

        private bool _showQuickIssue;
        /// <summary>
        /// Set by UpdateVisibilities from CanShowQuickIssue, and forced true in InitializeMaterial
        /// when no line was loaded before.
        /// </summary>
        public bool ShowQuickIssue
        {
            get { return _showQuickIssue; }
            set
            {
                if (_showQuickIssue != value)
                {
                    _showQuickIssue = value;
                    OnPropertyChanged(() => ShowQuickIssue);
                }
            }
        }

        private bool _showUnissued;
        /// <summary>
        /// True only when the line already has issued stock and the task is neither planning nor
        /// reporting.
        /// </summary>
        public bool ShowUnissued
        {
            get { return _showUnissued; }
            set
            {
                if (_showUnissued != value)
                {
                    _showUnissued = value;
                    OnPropertyChanged(() => ShowUnissued);
                }
            }
        }

        #endregion Observable properties

        //Observable property field access shortcuts
        public string Wdr { get { return (string)_wdrField.Value; } set { if ((string)_wdrField.Value != value) { _wdrField.Value = value; } } }

        /// <summary>
        /// Services injected through the constructor. They are used for data reads, change tracking
        /// and submission, lookups, popups, dialogs, toasts and navigation.
        /// </summary>
        private readonly IDataHandler _dataHandler;
        private readonly IUpdateHandler _updateHandler;
        private readonly IAppLookupService _lookupService;
        private readonly IAppPermissions _permissions;
        private readonly IUser _userInfo;
        private readonly IUiController _uiController;
        private readonly IEventAggregator _eventAggregator;
        private readonly IMaterialPopup _materialPopup;
        private readonly IDialogService _dialogService;
        private readonly IToastService _toastService;
        private readonly IAppNavigationService _navigation;
        private readonly IAppParameters _appParams;
        private readonly ILogger _logger;

        #region Fields

        /// <summary>
        /// Field handles cached from the builder in OnSetupForm. They stay null until the form has
        /// been set up, and UpdateFieldStates and the validators write their visibility, read-only
        /// and required flags.
        /// </summary>
        private Field _partNoField;
        private Field _conditionCodeField;

        /// <summary>
        /// Lookup fields that replace plain text entry. The part, site and condition code lookups
        /// show a summary object and keep their required and read-only state on a BackingField
        /// bound to the underlying column.
        /// </summary>
        private LookupField _partLookupField;
        private LookupField _conditionCodeLookupField;
        private LookupField _locationLookupField;
        private LookupField _serialNoLookupField;
        private LookupField _siteLookupField;
        private LookupField _lbNoLookupField;
        private LookupField _configIdLookupField;
        private LookupField _wdrLookupField;
        private Field _quantityToIssueField;
        private Field _quantityIssuedField;
        private Field _quantityRequiredField;
        private Field _serialNoField;
        private Field _locationNoField;
        private Field _wdrField;
        private Field _lbNoField;
        private Field _operationNoField;
        private Field _ecLevelField;
        private Field _configIdField;
        /// <summary>
        /// Resolves the same PlanQty path as _quantityRequiredField. The layouts and
        /// CheckPlanQtyLargeValue use this handle; visibility and most validation messages use the
        /// other.
        /// </summary>
        private Field _planQty;

        /// <summary>
        /// Bound to UnissueAsync. UpdateFieldStates enables it only while the line has issued
        /// quantity.
        /// </summary>
        public Command UnissueCommand { get; private set; }

        //field spanning
        public string ViewPurchaseOrder { get; } = Properties.Resources.ViewPurchaseOrder;
        /// <summary>
        /// Button that opens the related purchase order receipt. It is hidden while there are
        /// unsaved edits.
        /// </summary>
        private CommandField _cmdPurchaseOrder;
        #endregion Fields

        //form control
        private bool _unissuing;
        /// <summary>
        /// Both flags are set only around base.SaveChangesAsync. OnSaveChangesAsync reads them to
        /// skip the success toast and its navigation, and _unissuing also skips the
        /// positive-quantity checks in OnValidateAsync.
        /// </summary>
        private bool _quickIssuing;
        /// <summary>
        /// Default warehouse location of the work order's site. SetMaterialLocation uses it to
        /// choose between several candidate locations, and it is null when there is no task.
        /// </summary>
        private string _defaultLocationNo;
        private bool _eiHasOperations;
        /// <summary>
        /// Current work task. A null task makes the form read-only and stops the quick issue path.
        /// </summary>
        private WorkTask _wt;
        /// <summary>
        /// TaskMaterial of the loaded existing line, or null for a new line. It supplies the
        /// maintenance line, the related PO receipt and the reserved flag.
        /// </summary>
        private TaskMaterial _materialData;
        /// <summary>
        /// True when the workflow does not allow MATERIAL_OVER_ISSUE. Over-issue then becomes a
        /// validation error instead of a confirmation or a silent pass.
        /// </summary>
        private bool _blockMaterialOverIssue;
        private bool _isMaterialOverIssued;
        /// <summary>
        /// True when the task is Working or Planning and the workflow allows ISSUE_MATERIALS.
        /// Without it the quantity-to-issue field stays hidden.
        /// </summary>
        private bool _allowMaterialsIssue;
        /// <summary>
        /// Candidate stock rows from the last location query or lookup. SetMaterialLocation picks
        /// from them, and more than one candidate makes the WDR fields visible and required once a
        /// lot batch is set.
        /// </summary>
        private IEnumerable<MobileMaterialLocationRow> _locations;
        /// <summary>
        /// True when the last part lookup returned a typed part unknown to the lookup.
        /// SetMaterialLocation then copies only the condition code, WdrChanged is ignored, and
        /// UpdateFieldStates forces the tracking fields visible.
        /// </summary>
        private bool _isNewMaterial;
        /// <summary>
        /// Set by GetExtraWoData when this task holds allocations at a location that is no longer
        /// among the available ones. It locks the quantity to issue and marks it invalid.
        /// </summary>
        private bool _hasUnavailableAllocation;
        /// <summary>
        /// Inventory filter carried from the part lookup into later location and serial lookups.
        /// The part lookup or quick issue part selection sets it.
        /// </summary>
        private SelectedFilterInQuickIssue _selectedFilterForResult;
        /// <summary>
        /// Dependencies are stored before the title is set and the form is built, because building
        /// the form needs _uiController.
        /// </summary>
        public MaterialsFormData(IDataHandler data, IUpdateHandler updateHandler, IEventAggregator eventAggregator, IUiController uiController,
            IAppLookupService lookupService, IAppPermissions permissions, IUser userInfo,
            IMaterialPopup materialPopup, IDialogService dialogService, IToastService toast, IAppNavigationService navigation, IAppParameters appParams, ILogger logger)
        {
            _dataHandler = data;
            _updateHandler = updateHandler;
            _lookupService = lookupService;
            _uiController = uiController;
            _permissions = permissions;
            _userInfo = userInfo;
            _eventAggregator = eventAggregator;
            _materialPopup = materialPopup;
            _dialogService = dialogService;
            _toastService = toast;
            _navigation = navigation;
            _appParams = appParams;
            _logger = logger;
            // Unissue runs as an async command so a view can bind to it directly.
            UnissueCommand = Command.FromAsyncMethod(UnissueAsync);

            // With no task loaded yet, the title comes from the default State value.
            UpdateFormTitleText();

            SetupForm();
        }

        /// <summary>
        /// Builds the field set. The editable requisition line gets normal row fields and the
        /// related rows get read-only ones, several columns are replaced by lookup fields with
        /// async commands, value listeners are added, and every field whose visibility depends on
        /// the part starts hidden so UpdateFieldStates can reveal it.
        /// </summary>
        protected override Form OnSetupForm()
        {
            var fb = _uiController.CreateFormBuilder<MaterialsFormData>(this, MaterialFormName);

            // Only the requisition line is editable. The maintenance line, part, condition code
            // and location rows are shown read-only beside it.
            fb.AddRowFields<MobileMaterialReqLineRow>(x => x.MobileMaterialReqLine);
            fb.AddRowReadOnlyFields<MaintMaterialReqLineRow>(x => x.MaintMaterialReqLine);
            fb.AddRowReadOnlyFields<InventoryPartRow>(x => x.MobileSyncPart);
            fb.AddRowReadOnlyFields<ConditionCodeRow>(x => x.ConditionCode);
            fb.AddRowReadOnlyFields<MobileMaterialLocationRow>(x => x.MaterialLocation);


            // The type override turns the resource string property into a command button. It must
            // come before AddField so the field is created as a CommandField and the cast below
            // holds.
            fb.OverrideFieldType(fb.Path(x => x.ViewPurchaseOrder), typeof(CommandField));
            _cmdPurchaseOrder = (CommandField)fb.AddField(x => x.ViewPurchaseOrder);
            _cmdPurchaseOrder.Name = ViewPurchaseOrder;
            _cmdPurchaseOrder.SetCommandAction(OnViewPurchaseOrderCommand);


            // The part lookup displays the part summary. Its required flag and editability follow
            // the PartNo column through BackingField, which UpdateFieldStates also locks once the
            // line is saved.
            _partLookupField = fb.AddLookupField(Properties.Resources.MobileSyncPart, x => x.MobileSyncPartSummary, _uiController as ISummaryDefController);
            _partLookupField.Command = Command.FromAsyncMethod(ShowInventoryPartLookup);
            _partLookupField.IsRequired = true;
            _partLookupField.BackingField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.PartNo));

            _locationLookupField = fb.AddLookupField(Properties.Resources.Location, x => x.MobileMaterialReqLine.LocationNo);
            _locationLookupField.Command = Command.FromAsyncMethod(ShowLocationLookup);

            _serialNoLookupField = fb.AddLookupField(Properties.Resources.SerialNo, x => x.MobileMaterialReqLine.SerialNo);
            _serialNoLookupField.Command = Command.FromAsyncMethod(ShowSerialNoLookup);

            // The site lookup works the same way: it displays MobileUserAllowedSiteSummary while
            // SpareContract is the real column.
            _siteLookupField = fb.AddLookupField(Properties.Resources.Site, x => x.MobileUserAllowedSiteSummary, _uiController as ISummaryDefController);
            _siteLookupField.Command = Command.FromAsyncMethod(ShowSiteNoLookupAsync);
            _siteLookupField.BackingField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.SpareContract));

            _lbNoLookupField = fb.AddLookupField(Properties.Resources.LotBatchNo, x => x.MobileMaterialReqLine.LotBatchNo);
            _lbNoLookupField.Command = Command.FromAsyncMethod(ShowLbNoLookup);

            _configIdLookupField = fb.AddLookupField(Properties.Resources.ConfigurationId, x => x.MobileMaterialReqLine.ConfigurationId);
            _configIdLookupField.Command = Command.FromAsyncMethod(ShowConfigurationIdLookup);

            _wdrLookupField = fb.AddLookupField(Properties.Resources.WDR, x => x.MobileMaterialReqLine.WaivDevRejNo);
            _wdrLookupField.Command = Command.FromAsyncMethod(ShowWdrLookup);

            _conditionCodeLookupField = fb.AddLookupField(Properties.Resources.ConditionCode, x => x.ConditionCodeSummary, _uiController as ISummaryDefController);
            _conditionCodeLookupField.Command = Command.FromAsyncMethod(ShowConditionCodeLookup);
            _conditionCodeLookupField.BackingField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.ConditionCode));

            // PartNo and ConditionCode listeners reload the related rows. The quantity, location
            // and WDR listeners only work out field states again, and most of them react only to
            // Observer-sourced changes.
            fb.AddValueChangeListener(fb.Path(x => x.MobileMaterialReqLine.PartNo), PartNo_ValueChanged);
            fb.AddValueChangeListener(fb.Path(x => x.MobileMaterialReqLine.ConditionCode), ConditionCode_ValueChanged);

            fb.AddValueChangeListener(fb.Path(x => x.MobileMaterialReqLine.QtyToIssue), QtyToIssueChanged);
            fb.AddValueChangeListener(fb.Path(x => x.MobileMaterialReqLine.LocationNo), LocaNoChanged);
            fb.AddValueChangeListener(fb.Path(x => x.MobileMaterialReqLine.WaivDevRejNo), WdrChanged);

            //Locate and cache specific fields that we need
            _partNoField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.PartNo));
            _conditionCodeField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.ConditionCode));
            _quantityToIssueField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.QtyToIssue));
            // InsertingOrUpdating keeps these fields editable in both insert and update states.
            // UpdateFieldStates can still set them read-only.
            _quantityToIssueField.Editability = FieldEditability.InsertingOrUpdating;
            _serialNoField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.SerialNo));
            _serialNoField.Editability = FieldEditability.InsertingOrUpdating;
            _operationNoField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.CraftLineNo));
            _locationNoField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.LocationNo));
            _wdrField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.WaivDevRejNo));

            _lbNoField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.LotBatchNo));
            _lbNoField.Editability = FieldEditability.InsertingOrUpdating;
            _quantityIssuedField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.QtyIssued));
            // QtyIssued is never typed in. Only OnSaveChangesAsync adds the quantity to issue to
            // it.
            _quantityIssuedField.Editability = FieldEditability.Never;
            _quantityRequiredField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.PlanQty));
            _ecLevelField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.EngChgLevel));
            _configIdField = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.ConfigurationId));
            _configIdField.Editability = FieldEditability.InsertingOrUpdating;
            _planQty = fb.GetField(fb.Path(x => x.MobileMaterialReqLine.PlanQty));

            // Everything tied to quantities or tracking starts hidden, so an empty or read-only
            // form shows only the always-present fields until UpdateFieldStates runs.
            _quantityRequiredField.IsVisible = false;
            _quantityToIssueField.IsVisible = false;
            _quantityIssuedField.IsVisible = false;

            _conditionCodeLookupField.IsVisible = false;
            _locationLookupField.IsVisible = false;
            _lbNoLookupField.IsVisible = false;
            _serialNoLookupField.IsVisible = false;
            _serialNoField.IsVisible = false;
            _ecLevelField.IsVisible = false;
            _wdrLookupField.IsVisible = false;
            _configIdLookupField.IsVisible = false;

            //quantity to issue before Qty issued
            fb.SetRegularLayout(new[] {
                    new[] { _partLookupField.Id },
                    new[] { _planQty.Id },
                    new[] { _quantityToIssueField.Id, fb.Path(x => x.MobileMaterialReqLine.QtyIssued) },
                    new[] { _conditionCodeLookupField.Id },
                    new[] { _locationLookupField.Id },
                    new[] { _lbNoLookupField.Id },
                    new[] { _serialNoLookupField.Id, fb.Path(x => x.MobileMaterialReqLine.SerialNo) },
                    new[] { fb.Path(x => x.MobileMaterialReqLine.EngChgLevel) },
                    new[] { _lbNoField.Id },
                    new[] { _wdrField.Id },
                    new[] { _wdrLookupField.Id },
                    new[] { _configIdLookupField.Id },
                    new[] { _cmdPurchaseOrder.Id }
                    });

            // The compact layout repeats the regular one row for row.
            fb.SetCompactLayout(new[] {
                    new[] { _partLookupField.Id },
                    new[] { _planQty.Id },
                    new[] { _quantityToIssueField.Id, fb.Path(x => x.MobileMaterialReqLine.QtyIssued) },
                    new[] { _conditionCodeLookupField.Id },
                    new[] { _locationLookupField.Id },
                    new[] { _lbNoLookupField.Id },
                    new[] { _serialNoLookupField.Id, fb.Path(x => x.MobileMaterialReqLine.SerialNo) },
                    new[] { fb.Path(x => x.MobileMaterialReqLine.EngChgLevel) },
                    new[] { _lbNoField.Id },
                    new[] { _wdrField.Id },
                    new[] { _wdrLookupField.Id },
                    new[] { _configIdLookupField.Id },
                    new[] { _cmdPurchaseOrder.Id }});

            return fb.Form;
        }

        /// <summary>
        /// Chooses insert, update or read-only. Without a task the form is read-only. Otherwise
        /// editing needs canShowNew, no pick list, and either no load-list state or both store
        /// receipts and an assigned quantity. For example, with RequisitionNo set and QtyAssigned
        /// 0, haveLoadListItems is true and haveQtyAssigned false, so the form is read-only.
        /// </summary>
        private void UpdateFormState(bool canShowNew)
        {
            if (_wt == null)
            {
                Form.EditState = FieldEditState.ReadOnly;
            }
            else
            {
                bool isNewMaterial = MobileMaterialReqLine == null || MobileMaterialReqLine.IsNew();

                State = isNewMaterial ? MaterialControlState.New : MaterialControlState.Viewing;

                bool disableEdit = !canShowNew;

                // Each null-propagating comparison is false when any link in the chain is null, so
                // a new line with no TaskMaterial counts as having no assignment, load list, pick
                // list or receipts.
                bool haveQtyAssigned = _materialData?.MaintMaterialReqLine?.QtyAssigned > 0;
                bool haveLoadListItems = _materialData?.MaintMaterialReqLine?.RequisitionNo != null && _materialData?.MaintMaterialReqLine?.QtyAssigned == 0;
                bool hasPickListMaterialLines = (_materialData?.MaintMaterialReqLine?.PickList ?? 0) != 0;
                bool haveStoreInputs = _materialData?.RelatedPoReceipt?.QtyReceived > 0;

                if (!disableEdit && (!haveLoadListItems || (haveStoreInputs && haveQtyAssigned)) && !hasPickListMaterialLines)
                {
                    Form.EditState = isNewMaterial ? FieldEditState.Insert : FieldEditState.Update;
                }
                else
                {
                    Form.EditState = FieldEditState.ReadOnly;
                }
            }

            // Adding another material is offered only while an existing line is in Update state,
            // not while a new one is being inserted.
            CanAddNew = Form.EditState == FieldEditState.Update;
        }

        /// <summary>
        /// Does nothing when no task is loaded, so the Show flags keep their previous values.
        /// </summary>
        private void UpdateVisibilities(bool showNew, bool showQuickIssue)
        {
            if (_wt is WorkTask wt)
            {
                ShowUnissued = MobileMaterialReqLine?.QtyIssued != null && MobileMaterialReqLine?.QtyIssued > 0;

                ShowNew = showNew;
                ShowQuickIssue = showQuickIssue;

                // Unissuing is not offered during planning or reporting, even with issued stock.
                if (wt.WorkState == ExecutionInstanceWorkState.Planning || wt.WorkState == ExecutionInstanceWorkState.Reporting)
                {
                    ShowUnissued = false;
                }
            }
        }

        /// <summary>
        /// True only for a non-null task that is Working or to be planned, not on hold, and allowed
        /// PLAN_MATERIALS by the workflow. The workflow query runs last and only when the cheaper
        /// checks pass.
        /// </summary>
        public static async Task<bool> CanShowNew(WorkTask wt, IDataHandler dataHandler)
        {
            return wt != null &&
                (wt.WorkState == ExecutionInstanceWorkState.Working || wt.IsToPlan) &&
                wt.MobileWorkOrder?.OnHold != FndBoolean.True &&
                await dataHandler.IsActionAllowedByWorkflow(wt, "PLAN_MATERIALS");
        }

        /// <summary>
        /// Stricter than CanShowNew: the task must actually be Working, and the workflow action
        /// checked is PARTS_MY_STOCK.
        /// </summary>
        public static async Task<bool> CanShowQuickIssue(WorkTask wt, IDataHandler dataHandler)
        {
            return wt != null &&
                wt.WorkState == ExecutionInstanceWorkState.Working &&
                wt.MobileWorkOrder?.OnHold != FndBoolean.True &&
                await dataHandler.IsActionAllowedByWorkflow(wt, "PARTS_MY_STOCK");
        }

        /// <summary>
        /// Planned materials are hidden once the execution instance is Completed or Incompleted. An
        /// unknown state shows them.
        /// </summary>
        public static bool CanShowPlanned(WorkTask workTask)
        {
            // The pattern also fails for a null task, execution instance or state, so those cases
            // reach the final return true.
            if (workTask?.JtExecutionInstance?.Objstate is JtExecutionInstanceStates objState)
            {
                switch (objState)
                {
                    case JtExecutionInstanceStates.Completed:
                    case JtExecutionInstanceStates.Incompleted:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reported materials are hidden only while the execution instance is Assigned.
        /// </summary>
        public static bool CanShowReported(WorkTask workTask)
        {
            // As in CanShowPlanned, a null chain falls through to true, and every state other than
            // Assigned shows reported materials.
            if (workTask?.JtExecutionInstance?.Objstate is JtExecutionInstanceStates objState)
            {
                switch (objState)
                {
                    case JtExecutionInstanceStates.Assigned:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same conditions as CanShowNew except that the workflow action checked is
        /// ISSUE_MATERIALS.
        /// </summary>
        public static async Task<bool> CanShowUnIssue(WorkTask wt, IDataHandler dataHandler)
        {
            return wt != null &&
                (wt.WorkState == ExecutionInstanceWorkState.Working || wt.IsToPlan) &&
                wt.MobileWorkOrder?.OnHold != FndBoolean.True &&
                await dataHandler.IsActionAllowedByWorkflow(wt, "ISSUE_MATERIALS");
        }

        /// <summary>
        /// Works out visibility, required and read-only flags for every tracked field from the
        /// part's tracking flags, issued and pending quantities, reservations and the selected
        /// location. It is called after each load, part or location change and quantity edit, and
        /// does nothing without a line.
        /// </summary>
        private void UpdateFieldStates()
        {
            if (MobileMaterialReqLine == null)
            {
                return;
            }

            _conditionCodeField.IsVisible = false;

            // Differences below float.Epsilon count as zero, so a QtyToIssue of null or 0 leaves
            // issueValueExists false. The single & gives the same result as && for these two
            // bools.
            bool hasIssuedQty = MobileMaterialReqLine.QtyIssued > 0;
            bool issueValueExists = Math.Abs(MobileMaterialReqLine.QtyToIssue ?? 0) > float.Epsilon;
            bool isSerialTracked = MobileSyncPart?.SerialTracking == 1 || MobileSyncPart?.RecIssSerialTracking == 1;
            bool issueOrUnIssue = hasIssuedQty & isSerialTracked;
            bool isLotTracked = MobileSyncPart?.LotBatchTracking == 1;
            bool isConditionCodeEnabled = MobileSyncPart?.ConditionCodeUsage == 1;
            bool confIdEnabled = MobileSyncPart?.ConfigurableUsage == 1;
            bool isClosedLine = MobileMaterialReqLine.IsClosed == 1 || _materialData?.MaintMaterialReqLine?.IsClosed == 1;
            // A reservation matters only for serial-tracked parts. A lot-tracked part with
            // reserved stock at the location is not treated as reserved here.
            bool isReserved = isSerialTracked && MaterialLocation?.QtyReserved > 0;

            // Once the line is no longer new, its part and site are fixed. The site's backing
            // column is locked too, so the SpareContract column cannot be edited around the
            // lookup.
            _partNoField.IsReadOnly = !MobileMaterialReqLine.IsNew();
            _partLookupField.IsReadOnly = _partNoField.IsReadOnly;
            _siteLookupField.IsReadOnly = !MobileMaterialReqLine.IsNew();
            _siteLookupField.BackingField.IsReadOnly = _siteLookupField.IsReadOnly;

            _quantityIssuedField.IsVisible = hasIssuedQty;

            // For a serial-tracked part with issued stock, the plan and issue quantities are
            // hidden, because such lines are issued and unissued one unit at a time.
            _quantityRequiredField.IsVisible = !issueOrUnIssue;
            _quantityRequiredField.IsReadOnly = isClosedLine || (isSerialTracked && !MobileMaterialReqLine.IsNew());
            // The issue quantity appears only on an editable form whose workflow allows issuing.
            _quantityToIssueField.IsVisible = !issueOrUnIssue && Form.EditState != FieldEditState.ReadOnly && _allowMaterialsIssue;

            _quantityToIssueField.IsReadOnly = _hasUnavailableAllocation;

            // A missing allocation location makes the quantity read-only and also shows the
            // reservation error on it.
            if (_hasUnavailableAllocation)
            {
                Form.SetFieldInvalid(_quantityToIssueField, Properties.Resources.ReservationExistsError);
            }

            // The later checks only ever lock the condition code, never unlock it. A non-serial
            // part with 2 issued is locked by the first rule, and a serial part with 2 issued is
            // locked by the QtyIssued check that follows.
            _conditionCodeLookupField.IsReadOnly = (hasIssuedQty && !isSerialTracked) || isReserved;
            if (MobileMaterialReqLine.IsClosed == 1 || MobileMaterialReqLine.QtyIssued > 0)
            {
                _conditionCodeLookupField.IsReadOnly = true;
            }
            if (MobileMaterialReqLine.IssueDone == TRUE)
            {
                _conditionCodeLookupField.IsReadOnly = true;
            }
            if (MaintMaterialReqLine != null)
            {
                if (Math.Abs(MaintMaterialReqLine.QtyAssigned ?? 0) > float.Epsilon)
                {
                    _conditionCodeLookupField.IsReadOnly = true;
                }

                if (Math.Abs(MaintMaterialReqLine.QtyReturned ?? 0) > float.Epsilon)
                {
                    _conditionCodeLookupField.IsReadOnly = true;
                }
            }

            _conditionCodeLookupField.IsVisible = isConditionCodeEnabled;
            _conditionCodeLookupField.IsRequired = isConditionCodeEnabled;

            // Before any issue, the location shows only when a quantity is being issued. After an
            // issue it shows only if the lookup already holds a value. For example, QtyIssued 0
            // and QtyToIssue 2 show it and make it required.
            _locationNoField.IsVisible = (!hasIssuedQty && issueValueExists) || (hasIssuedQty && _locationLookupField.HasValue);
            _locationNoField.IsRequired = issueValueExists;
            _locationNoField.IsReadOnly = issueOrUnIssue || isReserved;
            _locationLookupField.IsVisible = _locationNoField.IsVisible;
            _locationLookupField.IsRequired = _locationNoField.IsRequired;
            _locationLookupField.IsReadOnly = _locationNoField.IsReadOnly;

            // A serial-tracked line with issued stock shows its stored serial as plain read-only
            // text. Before issue, the lookup appears once a quantity is entered, and the text
            // field appears only for parts with RecIssSerialTracking.
            if (isSerialTracked)
            {
                if (hasIssuedQty)
                {
                    _serialNoField.IsVisible = _serialNoField.HasValue;
                    _serialNoLookupField.IsVisible = false;
                }
                else
                {
                    _serialNoField.IsVisible = issueValueExists && MobileSyncPart.RecIssSerialTracking == 1;
                    _serialNoLookupField.IsVisible = issueValueExists;
                }
            }
            else
            {
                _serialNoField.IsVisible = false;
                _serialNoLookupField.IsVisible = _serialNoField.IsVisible;
            }
            _serialNoField.IsRequired = isSerialTracked;
            _serialNoField.IsReadOnly = hasIssuedQty || isReserved;
            _serialNoLookupField.IsReadOnly = _serialNoField.IsReadOnly;
            _serialNoLookupField.IsRequired = _serialNoField.IsRequired;

            // Lot batch shows only for lot-tracked parts. After an issue it shows when it has a
            // value or holds the '*' placeholder; before an issue it shows when a quantity is
            // being issued.
            _lbNoField.IsVisible = (isLotTracked ? (hasIssuedQty ? (_lbNoField.HasValue || (string)_lbNoField.Value == "*") : issueValueExists) : false);
            _lbNoField.IsReadOnly = isReserved;
            _lbNoLookupField.IsVisible = _lbNoField.IsVisible;
            _lbNoLookupField.IsRequired = _lbNoField.IsRequired;
            _lbNoLookupField.IsReadOnly = _lbNoField.IsReadOnly;

            // Configuration id needs configurable usage and a pending or issued quantity. After an
            // issue it shows only if it has a value.
            _configIdField.IsVisible = confIdEnabled && (issueValueExists || hasIssuedQty) && (!hasIssuedQty || _configIdField.HasValue);
            _configIdField.IsReadOnly = hasIssuedQty || isReserved;
            _configIdLookupField.IsVisible = _configIdField.IsVisible;
            _configIdLookupField.IsReadOnly = _configIdField.IsReadOnly;

            // WDR is asked for only when a lot batch is set and more than one candidate location
            // remains, and then it is required.
            _wdrLookupField.IsVisible = _lbNoField.HasValue && _locations?.Count() > 1;
            _wdrLookupField.IsRequired = _wdrLookupField.IsVisible;
            _wdrField.IsVisible = _wdrLookupField.IsVisible;
            _wdrField.IsRequired = _wdrLookupField.IsRequired;

            // EC level is shown read-only only for a selected location with a value other than
            // "1", the default OnSaveChangesAsync writes when it is empty.
            _ecLevelField.IsVisible = (MaterialLocation != null) && (_ecLevelField.HasValue) && ((string)_ecLevelField.Value != "1");
            _ecLevelField.IsReadOnly = true;

            // The purchase order button needs a related receipt and no unsaved edits, and it is
            // never shown on Android.
            _cmdPurchaseOrder.IsVisible = _materialData?.RelatedPoReceipt != null && !HasChanges && DeviceInfo.OperatingSystem != WelriVio.Utility.OperatingSystem.Android;
            UnissueCommand.IsEnabled = hasIssuedQty;

            // For a part unknown to the lookup, these fields are forced visible after all the
            // rules above, so they can be typed in by hand.
            if (_isNewMaterial)
            {
                _conditionCodeLookupField.IsVisible = true;
                _serialNoField.IsVisible = true;
                _locationLookupField.IsVisible = true;
                _lbNoField.IsVisible = true;
                _wdrField.IsVisible = true;
            }
        }

        /// <summary>
        /// During planning the title is always the add-new text. Otherwise it follows State, and
        /// Editing shows the create title while the line is still new.
        /// </summary>
        private void UpdateFormTitleText()
        {
            if (_wt is WorkTask wt && wt.WorkState == ExecutionInstanceWorkState.Planning)
            {
                FormTitleText = Properties.Resources.AddNewMaterial;
                return;
            }

            switch(State)
            {
                case MaterialControlState.New:
                    FormTitleText = Properties.Resources.MaterialCreateTitle;
                    break;
                case MaterialControlState.Viewing:
                    FormTitleText = Properties.Resources.MaterialViewExistingTitle;
                    break;
                case MaterialControlState.Editing:
                    FormTitleText = MobileMaterialReqLine == null || MobileMaterialReqLine.IsNew() ? Properties.Resources.MaterialCreateTitle : Properties.Resources.MaterialEditExistingTitle;
                    break;
            }
        }

        /// <summary>
        /// Navigates only when a task is loaded and the material has a related PO receipt, passing
        /// its order, line and release numbers.
        /// </summary>
        private void OnViewPurchaseOrderCommand()
        {
            if (_wt is WorkTask wt)
            {
                if (_materialData?.RelatedPoReceipt != null)
                {
                    var param = Weltador.Mobile.MWorkOrder.Data.NavParams.PoReceiptNavParam.Create(_materialData.RelatedPoReceipt.OrderNo, _materialData.RelatedPoReceipt.LineNo, _materialData.RelatedPoReceipt.ReleaseNo);
                    _navigation.NavigateToPoReceipt(param);
                }
            }
        }

        /// <summary>
        /// After a confirmed pick, the current line is dropped and changes are cancelled.
        /// OnCancelChangesAsync reloads, and ReloadAsync loads a new material when the line is
        /// null, so the lines below write into a fresh line.
        /// </summary>
        private async Task ShowInventoryPartLookup()
        {
            if (MobileMaterialReqLine != null)
            {
                long? activitySeq = _wt.ActiveWorkOrder.ActivitySeq;
                var result = await _lookupService.LookupInventoryPart(_wt.ActiveWorkOrder.Contract, MobileMaterialReqLine.PartNo, _wt, false, activitySeq, false);

                if (!result.Canceled)
                {
                    MobileMaterialReqLine = null;
                    await CancelChangesAsync();

                    // A part typed in that the lookup does not know is kept as text and marks the
                    // material as new so SetMaterialLocation leaves its fields alone.
                    MobileMaterialReqLine.PartNo = result.IsUnknown ? result.UnknownItem : result.Item.PartNo;
                    _isNewMaterial = result.IsUnknown; 

                    // Loads the part row for the new PartNo before activity and supply are
                    // decided, which also works out the field states again.
                    await LoadMobileSyncPartAsync();

                    // part selection here
                    MobileMaterialReqLine.ActivitySeq = activitySeq;
                    // A part counts as project inventory only when it is in the project's parts
                    // and the activity is positive. Otherwise the activity and supply are cleared.
                    // An unknown part never counts as a project part.
                    if (activitySeq != null)
                    {
                        // Two further awaited queries on the same condition: the project's
                        // inventory parts are fetched for the chosen part's site only when the
                        // pick is a known item.
                        bool isProjectPart = result.Item != null && (await _dataHandler.GetInventoryPartsForProjectAsync(result.Item.Contract, _wt.ActiveWorkOrder.ProjectNo)).Where(x => x.PartNo == result.Item.PartNo).Any();
                        if (activitySeq > 0 && isProjectPart)
                        {
                            MobileMaterialReqLine.ActivitySeq = activitySeq;
                            MobileMaterialReqLine.SupplyCode = "PROJECT_INVENTORY";
                        }
                        else
                        {
                            MobileMaterialReqLine.ActivitySeq = null;
                            MobileMaterialReqLine.SupplyCode = null;
                        }

                        // A work order with an activity searches both inventories in later
                        // lookups; one without searches only the CWInventoryTracked set.
                        _selectedFilterForResult = SelectedFilterInQuickIssue.BothInventoriesTracked;
                    }
                    else
                    {
                        _selectedFilterForResult = SelectedFilterInQuickIssue.CWInventoryTracked; ;
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to Observer-sourced PartNo changes. The handler is async void, so the event
        /// source does not wait for the part to load.
        /// </summary>
        private async void PartNo_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // load the part and update the fields
            if (e.Source == ValueChangedSource.Observer)
            {
                await LoadMobileSyncPartAsync();
            }
        }

        /// <summary>
        /// Fetches the part only when the line's PartNo differs from the loaded part. For parts
        /// that use condition codes, it presets the code from the first available location when
        /// that code exists. It copies the catalog number and always ends by working out the field
        /// states again.
        /// </summary>
        private async Task LoadMobileSyncPartAsync()
        {
            if (MobileMaterialReqLine == null)
            {
                MobileSyncPart = null;
            }
            else if ((MobileSyncPart == null) || (MobileSyncPart.PartNo != MobileMaterialReqLine.PartNo))
            {
                MobileSyncPart = await _dataHandler.GetMobileSyncPartAsync(MobileMaterialReqLine.SpareContract, MobileMaterialReqLine.PartNo);
                if (MobileSyncPart != null)
                {
                    if (MobileSyncPart.ConditionCodeUsage.HasValue && MobileSyncPart.ConditionCodeUsage.Value == 1)
                    {
                        var locationFilter = MaterialLocationFilter.FromReqLine(MobileMaterialReqLine);
                        // Clearing the location number widens the query to every location of the
                        // part, not just the one already on the line.
                        locationFilter.LocationNo = null;
                        IEnumerable<MobileMaterialLocationRow> mobileMatLocations = await _dataHandler.GetAvailableMaterialLocationsAsync(locationFilter);
                        IEnumerable<ConditionCodeRow> condCodeRow = await _dataHandler.GetConditionCodesAsync();
                        var isMobileMatLocationsAny = mobileMatLocations?.Any();
                        var isCondCodeFound = condCodeRow?.Any();
                        if (isMobileMatLocationsAny.HasValue && isMobileMatLocationsAny.Value && isCondCodeFound.HasValue && isCondCodeFound.Value)
                        {
                            var conditionCodeForMobMatLocation = mobileMatLocations.Select(x => x.ConditionCode).FirstOrDefault();
                            // If the first location's code is not among the known condition codes,
                            // the line's code becomes null.
                            var selectedMaterialReqCondCode = condCodeRow.Select(x => new ConditionCodeSummary(x)).FirstOrDefault(x => x.ConditionCode.ConditionCode == conditionCodeForMobMatLocation);
                            MobileMaterialReqLine.ConditionCode = selectedMaterialReqCondCode?.ConditionCode.ConditionCode;
                        }
                        else
                        {
                            MobileMaterialReqLine.ConditionCode = null;
                        }

                    }
                    MobileMaterialReqLine.CatalogNo = MobileSyncPart.CatalogNo;
                }
            }

            UpdateFieldStates();
        }

        /// <summary>
        /// A confirmed lookup writes the chosen code, or null for an empty pick. Passing null to
        /// SelectMaterialLocation then drops any earlier location choice.
        /// </summary>
        private async Task ShowConditionCodeLookup()
        {
            if (MobileMaterialReqLine != null)
            {
                var result = await _lookupService.LookupMaterialConditionCode(MobileMaterialReqLine.ConditionCode);

                if (!result.Canceled)
                {
                    if (result.Item == null)
                    {
                        MobileMaterialReqLine.ConditionCode = null;
                    }
                    else
                    {
                        MobileMaterialReqLine.ConditionCode = result.Item.ConditionCode.ConditionCode;
                    }

                    // reload all valid LBNO etc
                    SelectMaterialLocation(null);
                }
            }
        }

        /// <summary>
        /// Only Observer-sourced location changes work out the field states again. Writes made
        /// through the field itself are left to the lookup that made them.
        /// </summary>
        private void LocaNoChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
                UpdateFieldStates();
        }

        /// <summary>
        /// Ignored entirely while a new material is being entered, so its forced-visible fields are
        /// not recalculated away.
        /// </summary>
        private void WdrChanged(object sender, ValueChangedEventArgs e)
        {
            if (_isNewMaterial) return;

            if (e.Source == ValueChangedSource.Observer)
                UpdateFieldStates();
        }

        /// <summary>
        /// Runs for every source, unlike the other listeners, so the condition code row follows any
        /// change to the column.
        /// </summary>
        private async void ConditionCode_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            await LoadConditionCodeAsync();
        }

        /// <summary>
        /// Sets the row to null before the fetch so the summary clears at once and is raised again
        /// when the fetched row arrives, even if it equals the old one.
        /// </summary>
        private async Task LoadConditionCodeAsync()
        {
            if (MobileMaterialReqLine == null)
            {
                ConditionCode = null;
            }
            else if ((ConditionCode == null) || (ConditionCode.ConditionCode != MobileMaterialReqLine.ConditionCode))
            {
                ConditionCode = null;
                ConditionCode = await _dataHandler.GetConditionCodeAsync(MobileMaterialReqLine.ConditionCode);
            }
        }

        /// <summary>
        /// The filter includes whether stock was already issued and passes on the new-part flag and
        /// the part filter. For an inventory-order supply it is narrowed to the work order's
        /// project. A chosen location passes its matching stock rows to SelectMaterialLocation.
        /// </summary>
        private async Task ShowLocationLookup()
        {
            if (MobileMaterialReqLine != null)
            {
                var filter = MaterialLocationFilter.FromReqLine(MobileMaterialReqLine, MobileMaterialReqLine.QtyIssued > 0);
                filter.LocationNo = null;
                filter.IsNewPart = _isNewMaterial;
                filter.SelectedPartFilter = _selectedFilterForResult;

                // The project restriction uses the maintenance line's supply code, so it applies
                // only to existing lines that have one.
                if(MaintMaterialReqLine?.SupplyCode == MaintMatReqSup.InventOrder)
                {
                    filter.ProjectNo = _wt.ActiveWorkOrder.ProjectNo;
                }
                var result = await _lookupService.LookupMaterialLocationLocNo(filter, MobileMaterialReqLine.LocationNo);

                if (!result.Canceled)
                {
                    if (result.Item == null)
                    {
                        _locationNoField.Value = null;
                        SelectMaterialLocation(null);
                    }
                    else
                    {
                        _locationNoField.Value = result.Item.Value;
                        SelectMaterialLocation(result.Item.Locations);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown serial is kept as typed with no location rows. A known serial also sets
        /// activity and supply from its location rows before the location is chosen.
        /// </summary>
        private async Task ShowSerialNoLookup()
        {
            if (MobileMaterialReqLine != null)
            {
                var filter = MaterialLocationFilter.FromReqLineWithFilter(MobileMaterialReqLine, _selectedFilterForResult);
                filter.SerialNo = null;

                var result = await _lookupService.LookupMaterialLocationSerialNo(filter, MobileMaterialReqLine.SerialNo);

                if (!result.Canceled)
                {
                    if (result.IsUnknown)
                    {
                        _serialNoField.Value = result.UnknownItem;
                        SelectMaterialLocation(null);
                    }
                    else if (result.Item == null)
                    {
                        _serialNoField.Value = null;
                        SelectMaterialLocation(null);
                    }
                    else
                    {
                        _serialNoField.Value = result.Item.Value;
                        SetSupplyCodeForSerial(result.Item);
                        SelectMaterialLocation(result.Item.Locations);
                    }
                }
            }
        }

        /// <summary>
        /// Needs both a line and a task, since the company comes from the active work order.
        /// </summary>
        private async Task ShowSiteNoLookupAsync()
        {
            if (MobileMaterialReqLine != null && _wt != null)
            {
                string company = _wt.ActiveWorkOrder.Company;

                var result = await _lookupService.LookupContract(company, MobileMaterialReqLine.SpareContract, false);
                if (!result.Canceled)
                {
                    MobileUserAllowedSiteSummary = new MobileUserAllowedSiteSummary(result.Item);
                    string siteNo = result.Item?.Contract;
                    // The comparison must run before SpareContract is overwritten. A different
                    // site clears the part, location, condition code and quantities, because they
                    // belong to the old site.
                    if (MobileMaterialReqLine.SpareContract != siteNo)
                    {
                        MobileSyncPart = null;
                        MaterialLocation = null;
                        ConditionCode = null;

                        MobileMaterialReqLine.PartNo = null;
                        MobileMaterialReqLine.QtyToIssue = null;
                        MobileMaterialReqLine.CraftLineNo = null;
                        MobileMaterialReqLine.LocationNo = null;
                        MobileMaterialReqLine.ConditionCode = null;
                        MobileMaterialReqLine.SerialNo = null;
                        _serialNoField.Value = null;
                    }
                    MobileMaterialReqLine.SpareContract = siteNo;
                }
            }
        }

        /// <summary>
        /// Same flow as the serial lookup, minus the supply code step: unknown and empty picks
        /// clear the location choice, and a known lot batch selects among its rows.
        /// </summary>
        private async Task ShowLbNoLookup()
        {
            if (MobileMaterialReqLine != null)
            {
                var filter = MaterialLocationFilter.FromReqLine(MobileMaterialReqLine);
                filter.LotBatchNo = null;

                var result = await _lookupService.LookupMaterialLocationLbNo(filter, MobileMaterialReqLine.LotBatchNo);

                if (!result.Canceled)
                {
                    if (result.IsUnknown)
                    {
                        _lbNoField.Value = result.UnknownItem;
                        SelectMaterialLocation(null);
                    }
                    else if (result.Item == null)
                    {
                        _lbNoField.Value = null;
                        SelectMaterialLocation(null);
                    }
                    else
                    {
                        _lbNoField.Value = result.Item.Value;
                        SelectMaterialLocation(result.Item.Locations);
                    }
                }
            }
        }

        /// <summary>
        /// Configuration id follows the lot batch pattern, with the filter's own configuration id
        /// cleared so every configuration of the line is offered.
        /// </summary>
        private async Task ShowConfigurationIdLookup()
        {
            if (MobileMaterialReqLine != null)
            {
                var filter = MaterialLocationFilter.FromReqLine(MobileMaterialReqLine);
                filter.ConfigurationId = null;

                var result = await _lookupService.LookupMaterialLocationConfigurationId(filter, MobileMaterialReqLine.ConfigurationId);

                if (!result.Canceled)
                {
                    if (result.IsUnknown)
                    {
                        _configIdField.Value = result.UnknownItem;
                        SelectMaterialLocation(null);
                    }
                    else if (result.Item == null)
                    {
                        _configIdField.Value = null;
                        SelectMaterialLocation(null);
                    }
                    else
                    {
                        _configIdField.Value = result.Item.Value;
                        SelectMaterialLocation(result.Item.Locations);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other lookups, cancelling clears the WDR value instead of keeping it.
        /// </summary>
        private async Task ShowWdrLookup()
        {
            if (MobileMaterialReqLine != null)
            {
                var filter = MaterialLocationFilter.FromReqLine(MobileMaterialReqLine);
                var result = await _lookupService.LookupMaterialLocationWdr(filter, (string)_wdrField.Value);

                if (result.Canceled)
                {
                    _wdrField.Value = null;
                }
                else
                {
                    _wdrField.Value = result.Item.Value;
                }
            }
        }

        /// <summary>
        /// A changed issue quantity may call for a stock location, so the location is picked first
        /// and the field states are worked out afterwards.
        /// </summary>
        private async void QtyToIssueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                await CheckForLocation();
                UpdateFieldStates();
            }
        }

        /// <summary>
        /// Chooses the load by whether a line exists. An existing line is reloaded by its line
        /// item, detail and order numbers, so unsaved edits are dropped.
        /// </summary>
        public async Task ReloadAsync(WorkTask wt)
        {
            if (MobileMaterialReqLine == null)
            {
                await LoadNewMaterialAsync(wt);
            }
            else
            {
                await LoadExistingMaterialAsync(wt, MobileMaterialReqLine.LineItemNo, MobileMaterialReqLine.LineItemNoDetail, MobileMaterialReqLine.MaintMaterialOrderNo);
            }
        }

        /// <summary>
        /// Loads the task by its mobile work order sequence, then opens a blank material for it.
        /// </summary>
        public async Task LoadNewMaterialAsync(long mobileWorkOderSeq)
        {
            WorkTask wt = await _dataHandler.GetWorkTaskDetailsAsync(mobileWorkOderSeq);

            await LoadNewMaterialAsync(wt);
        }

        /// <summary>
        /// Public entry for a blank material. It never forces creation, so CanShowNew decides.
        /// </summary>
        public async Task LoadNewMaterialAsync(WorkTask wt)
        {
            await LoadNewMaterialAsync(wt, false);
        }

        /// <summary>
        /// quickIssue lets QuickIssueAsync create a line even when CanShowNew would refuse. Without
        /// a task or that permission, the form is initialised empty and ends up read-only.
        /// </summary>
        private async Task LoadNewMaterialAsync(WorkTask wt, bool quickIssue)
        {
            _wt = wt;
            bool canShowNew = await CanShowNew(wt, _dataHandler);

            bool showNew = canShowNew;
            bool showQuickIssue = await CanShowQuickIssue(wt, _dataHandler);
            bool canCreate = quickIssue || await CanShowNew(wt, _dataHandler);

            if (wt == null || !canCreate)
            {
                // Passing nulls resets the default location and candidate list, so nothing from an
                // earlier task carries over.
                await GetExtraWoData(null, null);
                InitializeMaterial(null, null, null, null, null, false, false);
            }
            else
            {
                // A new line is planned on the work order's own site with one unit required and
                // activity 0.
                MobileMaterialReqLineRow materialRequisitionLine = new MobileMaterialReqLineRow
                {
                    WoNo = wt.WoNo,
                    TaskSeq = wt.TaskSeq,
                    CatalogContract = wt.ActiveWorkOrder.Contract,
                    SpareContract = wt.ActiveWorkOrder.Contract,
                    PlanQty = 1,
                    ActivitySeq = 0
                };

                // Both workflow flags are set again on every load because they depend on the task.
                _blockMaterialOverIssue =  !await _dataHandler.IsActionAllowedByWorkflow(wt, "MATERIAL_OVER_ISSUE");
                _allowMaterialsIssue = (wt.WorkState == ExecutionInstanceWorkState.Working || wt.WorkState == ExecutionInstanceWorkState.Planning) && await _dataHandler.IsActionAllowedByWorkflow(wt, "ISSUE_MATERIALS");

                await GetExtraWoData(wt, materialRequisitionLine);
                InitializeMaterial(materialRequisitionLine, null, null, null, null, showNew, showQuickIssue);
            }
        }

        /// <summary>
        /// Loads the task by sequence and then the material by its three keys.
        /// </summary>
        public async Task LoadExistingMaterialAsync(long mobileWorkOderSeq, long lineItemNo, long lineItemNoDetail, long maintMaterilaOrderNo)
        {
            WorkTask wt = await _dataHandler.GetWorkTaskDetailsAsync(mobileWorkOderSeq);
            await LoadExistingMaterialAsync(wt, lineItemNo, lineItemNoDetail, maintMaterilaOrderNo);
        }

        /// <summary>
        /// Falls back to a blank material when the task is null or no matching TaskMaterial exists.
        /// </summary>
        public async Task LoadExistingMaterialAsync(WorkTask wt, long lineItemNo, long lineItemNoDetail, long maintMaterilaOrderNo)
        {
            _wt = wt;
            TaskMaterial taskMaterial = wt != null ? await _dataHandler.GetTaskMaterialAsync(wt.WoNo, wt.TaskSeq, lineItemNo, lineItemNoDetail, maintMaterilaOrderNo) : null;

            if (taskMaterial == null)
            {
                await LoadNewMaterialAsync(wt);
                return;
            }

            // With no task the Show flags stay false and the workflow flags keep their last
            // values.
            bool showNew = false;
            bool showQuickIssue = false;
            if (wt != null)
            {
                _blockMaterialOverIssue = !await _dataHandler.IsActionAllowedByWorkflow(wt, "MATERIAL_OVER_ISSUE");
                _allowMaterialsIssue = (wt.WorkState == ExecutionInstanceWorkState.Working || wt.WorkState == ExecutionInstanceWorkState.Planning) && await _dataHandler.IsActionAllowedByWorkflow(wt, "ISSUE_MATERIALS");
                showNew = await CanShowNew(wt, _dataHandler);
                showQuickIssue = await CanShowQuickIssue(wt, _dataHandler);
            }

            // _materialData must be set before GetExtraWoData, which reads the maintenance line's
            // supply code from it.
            _materialData = taskMaterial;
            await GetExtraWoData(wt, taskMaterial.Material);
            InitializeMaterial(taskMaterial.Material, taskMaterial.SyncPart, taskMaterial.ConditionCode, taskMaterial.MaterialLocation, taskMaterial, showNew, showQuickIssue);
        }

        /// <summary>
        /// Switches the form to a new line. The old line's listener is removed first, and the new
        /// one is added only after the resets below, so loading never counts as a user edit or
        /// moves State to Editing.
        /// </summary>
        private void InitializeMaterial(MobileMaterialReqLineRow materialRequisitionLine, InventoryPartRow syncPart, ConditionCodeRow conditionCode, MobileMaterialLocationRow materialLocation, TaskMaterial materialData, bool showNew, bool showQuickIssue)
        {
            if (MobileMaterialReqLine != null)
            {
                MobileMaterialReqLine.PropertyChanged -= Material_PropertyChanged;
            }

            // Tracked changes, validation messages and the dirty flag are dropped before the rows
            // are replaced.
            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            HasChanges = false;

            // Evaluated before the assignment below, so it applies when the previous line was
            // null.
            if (MobileMaterialReqLine == null)
            {
                ShowQuickIssue = true;
            }

            MobileSyncPart = syncPart;
            ConditionCode = conditionCode;
            MobileMaterialReqLine = materialRequisitionLine;
            MaintMaterialReqLine = materialData?.MaintMaterialReqLine;
            _materialData = materialData;
            MaterialLocation = materialLocation;

            if (MobileMaterialReqLine != null)
            {
                // The location, lot batch, serial and configuration values pass through TrimStar.
                // OnSaveChangesAsync writes '*' into these columns when they are empty.
                MobileMaterialReqLine.LocationNo = MobileMaterialReqLine.LocationNo.TrimStar();
                MobileMaterialReqLine.LotBatchNo = MobileMaterialReqLine.LotBatchNo.TrimStar();
                MobileMaterialReqLine.SerialNo = MobileMaterialReqLine.SerialNo.TrimStar();
                MobileMaterialReqLine.ConfigurationId = MobileMaterialReqLine.ConfigurationId.TrimStar();
                // A loaded line never starts with a pending issue. The quantity is entered anew
                // each time.
                MobileMaterialReqLine.QtyToIssue = null;
            }

            // Edit state first, because UpdateFieldStates reads Form.EditState to decide whether
            // the issue quantity is shown.
            UpdateFormState(showNew);
            UpdateVisibilities(showNew, showQuickIssue);
            UpdateFieldStates();
            if (MobileMaterialReqLine != null)
            {
                // The update handler tracks the new line only after all the load-time writes.
                _updateHandler.Attach(MobileMaterialReqLine);
                MobileMaterialReqLine.PropertyChanged += Material_PropertyChanged;
            }
        }

        /// <summary>
        /// Stores every available location for the line, ignoring its current location number.
        /// UpdateFieldStates counts these to decide on the WDR fields.
        /// </summary>
        private async Task SetLocations(MobileMaterialReqLineRow materialRequisitionLine)
        {
            var locationFilter = MaterialLocationFilter.FromReqLine(materialRequisitionLine);
            locationFilter.LocationNo = null;
            _locations = await _dataHandler.GetAvailableMaterialLocationsAsync(locationFilter);
        }

        /// <summary>
        /// Any property change on the tracked line marks the form dirty, switches to Editing and
        /// hides the purchase order button to match the HasChanges rule in UpdateFieldStates.
        /// </summary>
        private void Material_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            State = MaterialControlState.Editing;
            HasChanges = true;

            _cmdPurchaseOrder.IsVisible = false;
        }

        /// <summary>
        /// Prepares and submits the line. New lines get fresh order and line numbers, and the
        /// pending issue is added to QtyIssued. Placeholder or cleared tracking values are written,
        /// serial-tracked plans above one are split into single lines, and a new line with an issue
        /// is submitted twice. The form then reloads or starts a new material.
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            if (MobileMaterialReqLine.IsNew())
            {
                MobileMaterialReqLine.MaintMaterialOrderNo = await _dataHandler.GetNextMaintMaterialOrderNoAsync();
                MobileMaterialReqLine.LineItemNo = await _dataHandler.GetNextTaskMaterialLineNo(_wt.TaskSeq);
                // The first detail number of a new line is -1; split copies continue downward from
                // it.
                MobileMaterialReqLine.LineItemNoDetail = -1;
                MobileMaterialReqLine.MobMaintMatOrderNo = MobileMaterialReqLine.MaintMaterialOrderNo;
                MobileMaterialReqLine.MobLineItemNo = MobileMaterialReqLine.LineItemNo;
            }

            MobileMaterialReqLine.OriginatingSystemId = _wt.JtTask.MobileTaskId;
            MobileMaterialReqLine.QtyToIssue = MobileMaterialReqLine.QtyToIssue ?? 0;
            // For example, 2 already issued plus 3 to issue gives QtyIssued 5. An unissue passes a
            // negative QtyToIssue, so 1 issued and -1 gives 0.
            MobileMaterialReqLine.QtyIssued = (MobileMaterialReqLine.QtyIssued ?? 0) + MobileMaterialReqLine.QtyToIssue;

            // When nothing remains issued, the location-specific values are cleared. A null serial
            // is set to '*' and any other serial is cleared.
            if (Math.Abs(MobileMaterialReqLine.QtyIssued ?? 0) < float.Epsilon)
            {
                MaterialLocation = null;
                MobileMaterialReqLine.LocationNo = null;
                if(MobileMaterialReqLine.SerialNo == null)
                {
                    MobileMaterialReqLine.SerialNo = "*";
                }
                else
                {
                    MobileMaterialReqLine.SerialNo = null;
                }
                MobileMaterialReqLine.LotBatchNo = null;
                MobileMaterialReqLine.EngChgLevel = null;
                MobileMaterialReqLine.WaivDevRejNo = null;
                MobileMaterialReqLine.ConfigurationId = null;
            }
            else
            {
                // Issued lines store '*' for empty tracking columns and "1" for an empty EC level,
                // and are flagged as issued.
                MobileMaterialReqLine.LotBatchNo = MobileMaterialReqLine.LotBatchNo ?? "*";
                MobileMaterialReqLine.SerialNo = MobileMaterialReqLine.SerialNo ?? "*";
                MobileMaterialReqLine.ConfigurationId = MobileMaterialReqLine.ConfigurationId ?? "*";
                MobileMaterialReqLine.WaivDevRejNo = MobileMaterialReqLine.WaivDevRejNo ?? "*";
                MobileMaterialReqLine.EngChgLevel = MobileMaterialReqLine.EngChgLevel ?? "1";
                MobileMaterialReqLine.IssueDone = TRUE;
            }

            MobileMaterialReqLine.ActivitySeq = MobileMaterialReqLine.ActivitySeq ?? 0;

            if (MobileSyncPart != null)
            {
                MobileMaterialReqLine.CatalogNo = MobileSyncPart.CatalogNo;
            }

            // Splits a serial-tracked plan into one-unit lines. A new line with order N, line L
            // and detail -1 and a PlanQty of 3 gets copies numbered (N-1, L-1, -2) and (N-2, L-2,
            // -3), and the original drops to 1. An existing line starts from freshly fetched
            // numbers instead.
            if (MobileMaterialReqLine.PlanQty > 1 && MobileSyncPart?.SerialTracking == 1)
            {
                long nextMaintMaterialOrderNo;
                long nextLineItemNo;
                long nextLineItemNoDetail;
                if (MobileMaterialReqLine.IsNew())
                {
                    nextMaintMaterialOrderNo = MobileMaterialReqLine.MaintMaterialOrderNo - 1;
                    nextLineItemNo = MobileMaterialReqLine.LineItemNo - 1;
                    nextLineItemNoDetail = MobileMaterialReqLine.LineItemNoDetail - 1;
                }
                else
                {
                    nextMaintMaterialOrderNo = await _dataHandler.GetNextMaintMaterialOrderNoAsync();
                    nextLineItemNo = await _dataHandler.GetNextTaskMaterialLineNo(_wt.TaskSeq);
                    nextLineItemNoDetail = await _dataHandler.GetNextMobileMaterialMaterialLineItemNoDetailAsync(_wt.TaskSeq, _wt.WoNo, MobileMaterialReqLine.MaintMaterialOrderNo, MobileMaterialReqLine.LineItemNo);
                }

                // Runs PlanQty - 1 times, since the original line keeps one unit.
                for (int i = 1; i < MobileMaterialReqLine.PlanQty; i++)
                {
                    // Each copy is attached to the update handler so it is submitted with the
                    // original. Quantities and serial are cleared so every copy is planned with
                    // nothing issued.
                    MobileMaterialReqLineRow mrlToAdd = _dataHandler.CloneRow(MobileMaterialReqLine, true);
                    _updateHandler.Attach(mrlToAdd);

                    mrlToAdd.PlanQty = 1;
                    mrlToAdd.QtyIssued = null;
                    mrlToAdd.QtyToIssue = null;
                    mrlToAdd.SerialNo = null;

                    mrlToAdd.MaintMaterialOrderNo = nextMaintMaterialOrderNo;
                    mrlToAdd.LineItemNo = nextLineItemNo;
                    mrlToAdd.LineItemNoDetail = nextLineItemNoDetail;
                    mrlToAdd.MobMaintMatOrderNo = mrlToAdd.MaintMaterialOrderNo;
                    mrlToAdd.MobLineItemNo = mrlToAdd.LineItemNo;

                    nextMaintMaterialOrderNo--;
                    nextLineItemNo--;
                    nextLineItemNoDetail--;
                }

                MobileMaterialReqLine.PlanQty = 1;

            }

            // Read before submitting, while the line still counts as new.
            bool newMaterial = MobileMaterialReqLine.IsNew();
            double? issueQty = null, qtyIssued = null;

            // A new line with a positive issue is first submitted as planned only. Its quantities
            // are held back here and restored after the first submit.
            if (newMaterial && MobileMaterialReqLine.QtyToIssue is double actualIssueQty && actualIssueQty > 0)
            {
                issueQty = MobileMaterialReqLine.QtyToIssue;
                qtyIssued = MobileMaterialReqLine.QtyIssued;

                MobileMaterialReqLine.QtyIssued = null;
                MobileMaterialReqLine.QtyToIssue = null;
            }

            await _updateHandler.SubmitChangesAsync();

            if (newMaterial && issueQty != null && issueQty > 0)
            {
                // After the first submit the handler is reset and tracks the line again. Each
                // tracking column is set to null and back so the line raises a change for it
                // before the second submit.
                _updateHandler.ForgetChanges();
                _updateHandler.Attach(MobileMaterialReqLine);

                MobileMaterialReqLine.QtyIssued = qtyIssued;
                MobileMaterialReqLine.QtyToIssue = issueQty;

                MobileMaterialReqLine.IssueDone = TRUE;

                var lbNo = MobileMaterialReqLine.LotBatchNo;
                MobileMaterialReqLine.LotBatchNo = null;
                MobileMaterialReqLine.LotBatchNo = lbNo;

                var serialNo = MobileMaterialReqLine.SerialNo;
                MobileMaterialReqLine.SerialNo = null;
                MobileMaterialReqLine.SerialNo = serialNo;

                var conftId = MobileMaterialReqLine.ConfigurationId;
                MobileMaterialReqLine.ConfigurationId = null;
                MobileMaterialReqLine.ConfigurationId = conftId;

                var wdr = MobileMaterialReqLine.WaivDevRejNo;
                MobileMaterialReqLine.WaivDevRejNo = null;
                MobileMaterialReqLine.WaivDevRejNo = wdr;

                var ecLevel = MobileMaterialReqLine.EngChgLevel;
                MobileMaterialReqLine.EngChgLevel = null;
                MobileMaterialReqLine.EngChgLevel = ecLevel;

                var activitySeq = MobileMaterialReqLine.ActivitySeq;
                MobileMaterialReqLine.ActivitySeq = null;
                MobileMaterialReqLine.ActivitySeq = activitySeq;

                await _updateHandler.SubmitChangesAsync();
            }

            // With StartFormAsNewOnSave, a success toast links to the saved line and a blank
            // material follows. Otherwise the same line is reloaded.
            if (ReloadOnSave)
            {
                if (Behaviours.StartFormAsNewOnSave)
                {
                    // Quick issue and unissue report their own outcome through ActionResult, so
                    // they get no toast.
                    if (!_quickIssuing && !_unissuing)
                    {
                        MaterialsNavParam navParam;
                        // issueQty is non-null only for a new line saved with an issue quantity,
                        // so an existing line always takes the planned branch.
                        if (issueQty > 0)
                        {
                            navParam = MaterialsNavParam.FromObject(_wt.MobileWorkOrderSeq, MobileMaterialReqLine.LineItemNo, MobileMaterialReqLine.LineItemNoDetail, MobileMaterialReqLine.MaintMaterialOrderNo, true, MaterialsDetailsTypes.Reported);
                            _toastService.Show(Properties.Resources.MaterialSuccessfullyReported, () =>
                            {
                                _navigation.NavigateToMaterial(navParam);
                                return; 
                            });
                        }
                        else
                        {
                            navParam = MaterialsNavParam.FromObject(_wt.MobileWorkOrderSeq, MobileMaterialReqLine.LineItemNo, MobileMaterialReqLine.LineItemNoDetail, MobileMaterialReqLine.MaintMaterialOrderNo, true, MaterialsDetailsTypes.Planned);
                            _toastService.Show(Properties.Resources.MaterialSuccessfullyAddedToPlannedList, () =>
                            {
                                _navigation.NavigateToMaterial(navParam);
                                return;
                            }); 
                        }
                    }

                    await LoadNewMaterialAsync(_wt);
                }
                else
                {
                    await ReloadAsync(_wt);
                }
            }

            // Published after any reload so listeners see the form's final state.
            _eventAggregator.GetEvent<WorkOrderObjectFormStateEvent>().Publish(EventArgs.Empty);
        }

        /// <summary>
        /// Runs the checks in order: required fields, one-unit issues for serial parts, plan
        /// quantity bounds, non-negative issue, whole plan quantities for serial parts, over-issue
        /// against what can still be issued, and plan against issued plus pending. The stock and
        /// large-plan checks, which may open dialogs, run only if all of these pass.
        /// </summary>
        protected override async Task<bool> OnValidateAsync()
        {
            Form.ClearValidation();

            bool valid = true;

            bool ApplicationParameters = false;
            if (!Form.ValidateRequiredFields(ApplicationParameters))
                valid = false;

            // Null issued and plan quantities are written back as 0 on the line itself, so later
            // arithmetic and the save see numbers.
            if (MobileMaterialReqLine.QtyIssued == null)
                MobileMaterialReqLine.QtyIssued = 0;

            if (MobileMaterialReqLine.PlanQty == null)
                MobileMaterialReqLine.PlanQty = 0;

            bool serialTracking = MobileSyncPart?.SerialTracking == 1 || MobileSyncPart?.RecIssSerialTracking == 1;

            if (!_unissuing)
            {
                // Outside an unissue, a serial-tracked part can be issued only one unit at a time.
                // A null quantity passes.
                if (serialTracking && MobileMaterialReqLine.QtyToIssue != null && MobileMaterialReqLine.QtyToIssue != 1)
                {
                    Form.SetFieldInvalid(_quantityToIssueField, Properties.Resources.IssueOnlyOne);
                    Form.FocusOnField(_quantityToIssueField);
                    valid = false;
                }
            }

            // Plan quantity rules apply only while its field is editable. They run in order: below
            // zero, zero, below issued, then below issued plus assigned plus pegged.
            if (MobileMaterialReqLine.PlanQty != null && !_quantityRequiredField.ActualIsReadOnly)
            {
                if (MobileMaterialReqLine.PlanQty < 0)
                {
                    Form.SetFieldInvalid(_quantityRequiredField, string.Format(Properties.Resources.LessThan, _quantityRequiredField.Name, "0"));
                    Form.FocusOnField(_quantityRequiredField);
                    valid = false;
                }
                else if (Math.Abs((double)MobileMaterialReqLine.PlanQty) < float.Epsilon)
                {
                    Form.SetFieldInvalid(_quantityRequiredField, string.Format(Properties.Resources.NotValue, _quantityRequiredField.Name, "0"));
                    Form.FocusOnField(_quantityRequiredField);
                    valid = false;
                }
                else if (MobileMaterialReqLine.PlanQty < (MobileMaterialReqLine.QtyIssued ?? 0))
                {
                    Form.SetFieldInvalid(_quantityRequiredField, Properties.Resources.PlanQtyMustMatchQtyIssued);
                    Form.FocusOnField(_quantityRequiredField);
                    valid = false;
                }
                else
                {
                    // For example, 2 issued, 3 assigned on the maintenance line but 1 on the
                    // matching allocation, and 1 pegged give a minimum of 2 + 1 + 1 = 4, so a plan
                    // of 3 is rejected.
                    double? minPlanQty = (MobileMaterialReqLine.QtyIssued ?? 0);
                    MaintMaterialReqLineRow maintMaterial = _materialData?.MaintMaterialReqLine;
                    if (maintMaterial != null)
                    {
                        // take reserved into account
                        double qtyAssigned = (maintMaterial.QtyAssigned ?? 0);
                        if (qtyAssigned > 0)
                        {
                            MaintMaterialAllocationRow materialAllocation = await GetMaterialAllocation();
                            if (materialAllocation != null)
                            {
                                qtyAssigned = (materialAllocation.QtyAssigned ?? 0);
                            }

                        }
                        minPlanQty += qtyAssigned + (maintMaterial.PeggedQty ?? 0);
                    }

                    if (MobileMaterialReqLine.PlanQty < minPlanQty)
                    {
                        Form.SetFieldInvalid(_quantityRequiredField, string.Format(Properties.Resources.LessThan, _quantityRequiredField.Name, DoubleField.FormatDouble(minPlanQty, null)));
                        Form.FocusOnField(_quantityRequiredField);
                        valid = false;
                    }
                }
            }

            if (!_unissuing)
            {
                if (MobileMaterialReqLine.QtyToIssue < 0)
                {
                    Form.SetFieldInvalid(_quantityToIssueField, string.Format(Properties.Resources.LessThan, _quantityToIssueField.Name, "0"));
                    Form.FocusOnField(_quantityToIssueField);
                    valid = false;
                }
            }

            if (serialTracking)
            {
                // Serial-tracked plans must be whole, so 2.5 fails because 2.5 % 1 is 0.5.
                if ((MobileMaterialReqLine.PlanQty % 1) != 0)
                {
                    Form.SetFieldInvalid(_quantityRequiredField, string.Format(Properties.Resources.MustBeWhole, _quantityRequiredField.Name));
                    Form.FocusOnField(_quantityRequiredField);
                    valid = false;
                }
            }

            bool fromReserved = false;
            if (!_unissuing)
            {
                // Works out what may still be issued. For example, plan 10, issued 4, pegged 1 and
                // assigned 2 with no matching allocation give 3 for a non-serial part. If an
                // allocation is found, its assigned quantity replaces the total and the issue
                // counts as drawn from reserved stock.
                double maxCount = (MobileMaterialReqLine.PlanQty ?? 0) - (MobileMaterialReqLine.QtyIssued ?? 0);
                if (!serialTracking)
                {
                    maxCount -= _materialData?.MaintMaterialReqLine?.PeggedQty ?? 0;
                }

                if ((_materialData?.MaintMaterialReqLine?.QtyAssigned ?? 0) > 0)
                {
                    MaintMaterialAllocationRow materialAllocation = await GetMaterialAllocation();

                    if (materialAllocation == null)
                    {
                        if (!serialTracking)
                        {
                            maxCount -= _materialData?.MaintMaterialReqLine?.QtyAssigned ?? 0;
                        }
                    }
                    else
                    {
                        maxCount = materialAllocation.QtyAssigned ?? 0;
                        fromReserved = true;
                    }
                }
                // Clamped at zero so over-planned lines do not produce a negative limit in the
                // message.
                maxCount = Math.Max(0, maxCount);
                _isMaterialOverIssued = false;

                if ((MobileMaterialReqLine.QtyToIssue ?? 0) > maxCount)
                {
                    List<string> validations = new List<string>();
                    var qtyAssignedField = Form.FindField(ObservableBase.Path(() => MaintMaterialReqLine.QtyAssigned));

                    // An over-issue becomes an error only when the workflow blocks it. Otherwise
                    // it is only flagged and validation continues.
                    if (fromReserved)
                    {
                        if (_blockMaterialOverIssue)
                            validations.Add(ValidationMessages.CannotBeGreaterThan(_quantityToIssueField, qtyAssignedField, true));

                        _isMaterialOverIssued = true;
                    }
                    else
                    {
                        // The message lists the fields that add up to the issuable amount: issue,
                        // issued, pegged and assigned, each only when it applies.
                        List<Field> fieldsToAdd = new List<Field>();
                        fieldsToAdd.Add(_quantityToIssueField);

                        if ((MobileMaterialReqLine.QtyIssued ?? 0) > 0)
                            fieldsToAdd.Add(_quantityIssuedField);

                        if (!serialTracking && ((_materialData?.MaintMaterialReqLine?.PeggedQty ?? 0) > 0))
                            fieldsToAdd.Add(Form.FindField(ObservableBase.Path(() => MaintMaterialReqLine.PeggedQty)));

                        if (!serialTracking && ((_materialData?.MaintMaterialReqLine?.QtyAssigned ?? 0) > 0))
                            fieldsToAdd.Add(qtyAssignedField);
                        string issuableAmountText = ValidationMessages.FieldAddition(fieldsToAdd);

                        if (_blockMaterialOverIssue)
                            validations.Add(ValidationMessages.CannotBeGreaterThan(issuableAmountText, _quantityRequiredField.Name));

                        _isMaterialOverIssued = true;
                    }


                    if (validations.Count > 0)
                    {
                        Form.SetFieldInvalid(_quantityToIssueField, validations.ToArray());
                        Form.FocusOnField(_quantityToIssueField);
                        valid = false;
                    }
                }
            }

            // Applies even during an unissue and regardless of the workflow flag, but only when
            // all three quantities are set. For example, plan 5, issued 3 and to issue 3 is
            // rejected.
            if (MobileMaterialReqLine.PlanQty < (MobileMaterialReqLine.QtyToIssue + MobileMaterialReqLine.QtyIssued) && MobileMaterialReqLine.PlanQty != null && MobileMaterialReqLine.QtyToIssue != null && MobileMaterialReqLine.QtyIssued != null)
            {
                Form.SetFieldInvalid(_quantityToIssueField, string.Format(Properties.Resources.CannotBeGreaterThan, _quantityToIssueField.Name, _planQty.Name + " + " + _quantityIssuedField.Name));
                valid = false;
            }

            // Each step runs only if everything before it passed, so at most one dialog is shown.
            bool checkedValid = valid && await CheckMaterialsIssueCount(fromReserved);
            checkedValid = checkedValid && await CheckPlanQtyLargeValue();
            return checkedValid;
        }

        /// <summary>
        /// Looks up the allocation matching the line's site, part, order, activity, line item and
        /// all tracking columns, so any change to one of them can miss the allocation.
        /// </summary>
        private async Task<MaintMaterialAllocationRow> GetMaterialAllocation()
        {
            return await _dataHandler.GetMaterialAllocationAsync(MobileMaterialReqLine.SpareContract, MobileMaterialReqLine.PartNo,
                MobileMaterialReqLine.MaintMaterialOrderNo, MobileMaterialReqLine.ActivitySeq, MobileMaterialReqLine.LineItemNo,
                MobileMaterialReqLine.LocationNo, MobileMaterialReqLine.LotBatchNo, MobileMaterialReqLine.SerialNo, MobileMaterialReqLine.ConfigurationId, MobileMaterialReqLine.EngChgLevel, MobileMaterialReqLine.WaivDevRejNo);

        }

        /// <summary>
        /// Applies only to a positive issue from a selected location. Above the known quantity, a
        /// blocked workflow turns it into an error; otherwise the user's answer in the confirmation
        /// decides.
        /// </summary>
        private async Task<bool> CheckMaterialsIssueCount(bool fromReserved)
        {
            if (MobileMaterialReqLine.QtyToIssue.HasValue && MobileMaterialReqLine.QtyToIssue > 0 && MaterialLocation != null)
            {
                double knownQty = QtyOnHand(fromReserved);
                double issueQty = (double)MobileMaterialReqLine.QtyToIssue;

                if (issueQty > knownQty)
                {
                    string quantityToIssueOverIssueMessage;
                    if (_blockMaterialOverIssue)
                    {
                        quantityToIssueOverIssueMessage = string.Format(Properties.Resources.QuantityToIssueIsGreaterThanQuantityAvailable, _quantityToIssueField.Name, knownQty);
                        Form.SetFieldInvalid(_quantityToIssueField, quantityToIssueOverIssueMessage);
                        Form.FocusOnField(_quantityToIssueField);
                        return false;
                    }
                    else
                    {
                        string warningText = string.Format(Properties.Resources.AttemptingIssueQuantity_X_KnownQuantityIs_Y, issueQty, knownQty);
                        return await _dialogService.Confirm(Properties.Resources.MaterialsIssueCheck,
                            warningText, Properties.Resources.Yes, ConfirmationType.YesNo);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Serial-tracked plans above the app parameter limit are rejected. Those above 100 but
        /// within the limit need confirmation. If the limit is 100 or less, the first branch
        /// catches every plan above it.
        /// </summary>
        private async Task<bool> CheckPlanQtyLargeValue()
        {
            bool serialTracking = MobileSyncPart?.SerialTracking == 1 || MobileSyncPart?.RecIssSerialTracking == 1;
            int serialPlanQtyLimit = _appParams.GetSerialPlanQtyLimit();
            if (MobileMaterialReqLine.PlanQty > serialPlanQtyLimit && serialTracking)
            {
                Form.SetFieldInvalid(_planQty, string.Format(Properties.Resources.PlanQtyLimited, _planQty.Name, serialPlanQtyLimit));
                Form.FocusOnField(_planQty);
                return false;
            }
            else if (MobileMaterialReqLine.PlanQty > 100 && serialTracking)
            {
                return await _dialogService.Confirm(Properties.Resources.SerialTracking, Properties.Resources.QtyReqSerialLargeValueWarning, Properties.Resources.Yes, ConfirmationType.YesNo);
            }

            return true;
        }

        /// <summary>
        /// Quantity available at the selected location. For example, 5 on hand and 3 reserved give
        /// 2, or 5 when the issue is drawn from reserved stock. The result never drops below zero,
        /// and it is 0 without a location.
        /// </summary>
        private double QtyOnHand(bool fromReserved)
        {
            if (MaterialLocation != null)
            {
                var ret = (double)(MaterialLocation.QtyOnhand ?? 0.0f);

                if (!fromReserved)
                {
                    ret -= (double)(MaterialLocation.QtyReserved ?? 0.0f);
                    ret = Math.Max(ret, 0);
                }

                return ret;
            }

            return 0;
        }

        /// <summary>
        /// Cancelling reloads the same line, or a blank one when none is loaded.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await ReloadAsync(_wt);
        }

        #region Load locations and change location methods

        /// <summary>
        /// Loads the per-task context: the default warehouse location, the candidate locations, a
        /// missing activity for inventory-order lines, and the unavailable-allocation flag.
        /// </summary>
        private async Task GetExtraWoData(WorkTask workTask, MobileMaterialReqLineRow materialRequisitionLine)
        {
            _eiHasOperations = false;

            _defaultLocationNo = (workTask != null) ? await _dataHandler.GetDefaultWarehouseLocationNo(workTask.ActiveWorkOrder.Contract) : null;

            await SetLocations(materialRequisitionLine);

            if (materialRequisitionLine != null && workTask != null)
            {
                if (materialRequisitionLine.ActivitySeq == null)
                {
                    // Only existing lines whose maintenance line has an inventory-order supply
                    // take the work order's activity.
                    if (_materialData?.MaintMaterialReqLine != null && _materialData?.MaintMaterialReqLine?.SupplyCode == MaintMatReqSup.InventOrder)
                    {
                        materialRequisitionLine.ActivitySeq = workTask?.ActiveWorkOrder?.ActivitySeq;
                    }
                }

                var locationFilter = MaterialLocationFilter.FromReqLine(materialRequisitionLine);
                // Reserved stock is included here, so a location that holds only reserved quantity
                // still counts as available.
                locationFilter.ExcludeReserved = false;
                var mobilelocations = (await _dataHandler.GetAvailableMaterialLocationsAsync(locationFilter)).Select(x=> x.LocaNo).ToList();
                var materialAllocations = await _dataHandler.GetMaterialAllocationsAsync(materialRequisitionLine.SpareContract, materialRequisitionLine.PartNo);

                // True when this task has an allocation for the part, the line already has a
                // location, and at least one allocation for the part is at a location not in that
                // list.
                _hasUnavailableAllocation = materialAllocations.Any(x => x.TaskSeq == workTask.TaskSeq) && materialRequisitionLine.LocationNo != null && materialAllocations.Any(x => !mobilelocations.Contains(x.LocationNo));
                
            }
        }

        /// <summary>
        /// Runs only while nothing is issued and picks a location for the pending quantity.
        /// Reserved stock is excluded unless the loaded material is reserved.
        /// </summary>
        public async Task CheckForLocation()
        {
            if (MobileMaterialReqLine != null && Math.Abs(MobileMaterialReqLine.QtyIssued ?? 0) < float.Epsilon)
            {
                bool hasReservedQty = _materialData == null || !_materialData.IsReserved;
                SelectMaterialLocation(await _dataHandler.GetAvailableMaterialLocationsAsync(MaterialLocationFilter.FromReqLineWithFilterAndExcludeReserved(MobileMaterialReqLine, _selectedFilterForResult, hasReservedQty)));
            }
        }

        /// <summary>
        /// Always clears the current selection first, so a query with no rows leaves no location
        /// chosen. The field states are worked out again at the end.
        /// </summary>
        private void SelectMaterialLocation(IEnumerable<MobileMaterialLocationRow> locations)
        {
            MaterialLocation = null;
            _locations = locations;

            if (MobileMaterialReqLine != null)
            {
                SetMaterialLocation();
            }

            UpdateFieldStates();
        }

        /// <summary>
        /// Picks a single location when there is one candidate, or the default location among
        /// several, and copies all its tracking values. For a new material only its condition code
        /// is copied. With no single pick, each column is filled only when every candidate agrees
        /// on it.
        /// </summary>
        private void SetMaterialLocation()
        {
            MobileMaterialLocationRow selectedLocation = null;

            if (_locations.HasAny())
            {
                if (_locations.Count() == 1)
                {
                    selectedLocation = _locations.First();
                }
                else if (!string.IsNullOrEmpty(_defaultLocationNo))
                {
                    selectedLocation = _locations.FirstOrDefault(i => i.LocaNo == _defaultLocationNo);
                }
            }

            if (selectedLocation != null)
            {
                MaterialLocation = selectedLocation;
                MobileMaterialReqLine.ConditionCode = MaterialLocation.ConditionCode;

                // Lines with a part unknown to the lookup keep their typed tracking values. The
                // activity is taken from the location only when no supply code is set.
                if (!_isNewMaterial)
                {
                    MobileMaterialReqLine.LocationNo = MaterialLocation.LocaNo;
                    MobileMaterialReqLine.LotBatchNo = MaterialLocation.LbNo.TrimStar();
                    MobileMaterialReqLine.SerialNo = MaterialLocation.SerialNo.TrimStar();
                    MobileMaterialReqLine.EngChgLevel = MaterialLocation.EcLevel;
                    MobileMaterialReqLine.WaivDevRejNo = MaterialLocation.WdrNo;
                    MobileMaterialReqLine.ConfigurationId = MaterialLocation.ConfigurationId.TrimStar();
                    if (MobileMaterialReqLine.SupplyCode == null)
                    {
                        MobileMaterialReqLine.ActivitySeq = MaterialLocation.ActivitySeq;
                    }
                }
            }
            else
            {
                MobileMaterialReqLine.EngChgLevel = null;
                MobileMaterialReqLine.WaivDevRejNo = null;
                MobileMaterialReqLine.ConfigurationId = null;

                // With no candidates, only the three cleared columns change and the rest of the
                // line is kept.
                if (!_locations.HasAny())
                {
                    return;
                }

                // For example, two rows at the same location with different lots set LocationNo
                // but leave LotBatchNo untouched.
                IEnumerable<string> locationNos = _locations.Select(x => x.LocaNo).Distinct();
                if (locationNos.Count() == 1)
                {
                    MobileMaterialReqLine.LocationNo = locationNos.First();
                }
                else if (_defaultLocationNo != null && locationNos.Contains(_defaultLocationNo))
                {
                    MobileMaterialReqLine.LocationNo = _defaultLocationNo;
                }

                IEnumerable<string> lbNos = _locations.Select(x => x.LbNo).Distinct();
                if (lbNos.Count() == 1)
                {
                    MobileMaterialReqLine.LotBatchNo = lbNos.First().TrimStar();
                }

                IEnumerable<string> serialNos = _locations.Select(x => x.SerialNo).Distinct();
                if (serialNos.Count() == 1)
                {
                    MobileMaterialReqLine.SerialNo = serialNos.First().TrimStar();
                }

                IEnumerable<string> conditionCodes = _locations.Select(x => x.ConditionCode).Distinct();
                if (conditionCodes.Count() == 1)
                {
                    MobileMaterialReqLine.ConditionCode = conditionCodes.First();
                }

                IEnumerable<string> configIds = _locations.Select(x => x.ConfigurationId).Distinct();
                if (configIds.Count() == 1)
                {
                    MobileMaterialReqLine.ConfigurationId = configIds.First().TrimStar();
                }
            }
        }

        /// <summary>
        /// Takes the activity of the first candidate row with the chosen serial. The line counts as
        /// project inventory only when that activity is positive and equals the work order's. For
        /// example, activity 0 clears the supply code.
        /// </summary>
        private void SetSupplyCodeForSerial(MaterialLocationLookupItem item)
        {
            long? WoActivitySeq = _wt.ActiveWorkOrder.ActivitySeq;
            var reqActivitySeqAry = item.Locations.Where(x => x.SerialNo == item.Value).Select(x => x.ActivitySeq);
            var reqActivitySeq = reqActivitySeqAry.FirstOrDefault();
            MobileMaterialReqLine.ActivitySeq = reqActivitySeq;
            if (reqActivitySeq == WoActivitySeq && reqActivitySeq > 0)
            {
                MobileMaterialReqLine.SupplyCode = "PROJECT_INVENTORY";
            }
            else
            {
                MobileMaterialReqLine.SupplyCode = null;
            }
        }

        #endregion Load locations and change location methods

        #region Quick Issue Materials

        /// <summary>
        /// Chains the whole issue in one call: a blank line with creation forced, a part lookup
        /// across sites, optional detached-part, condition code, lot, serial or quantity,
        /// configuration, location and WDR prompts, then a save. Cancelling any required prompt
        /// drops the changes and returns Cancelled, and no task returns Cancelled at once.
        /// </summary>
        public async Task<ActionResult> QuickIssueAsync()
        {            
            await LoadNewMaterialAsync(_wt, true);
            InventoryPartRow syncPart = MobileSyncPart;

            if (_wt != null)
            {
                long? woActivitySeq = _wt.ActiveWorkOrder.ActivitySeq;
                // The null contract lets the part lookup search across sites. The chosen item's
                // contract later becomes the line's site.
                var partResult = await _lookupService.LookupInventoryPart(null, MobileMaterialReqLine.PartNo, _wt, true, woActivitySeq, true);
                // Activity and part filter are taken from any returned item before the cancel
                // check below.
                if (partResult.Item!=null)
                {
                    MobileMaterialReqLine.ActivitySeq = woActivitySeq;
                    _selectedFilterForResult = partResult.Item.SelectedPartFilter;
                    if (woActivitySeq != null && _selectedFilterForResult == SelectedFilterInQuickIssue.CWInventoryTracked && woActivitySeq == partResult.Item.ActivitySeq)
                    {
                        MobileMaterialReqLine.ActivitySeq = woActivitySeq;
                        MobileMaterialReqLine.SupplyCode = "PROJECT_INVENTORY";
                    }
                }
                if (!partResult.Canceled)
                {
                    MobileMaterialReqLine.PartNo = partResult.IsUnknown ? partResult.UnknownItem : partResult.Item.PartNo;
                    // An unknown part typed in by the user keeps the line's current site.
                    MobileMaterialReqLine.SpareContract = partResult.IsUnknown ? MobileMaterialReqLine.SpareContract : partResult.Item.Contract;
                    // Fetched again for the final site and part so the tracking flags below match
                    // the chosen stock.
                    syncPart = await _dataHandler.GetMobileSyncPartAsync(MobileMaterialReqLine.SpareContract, MobileMaterialReqLine.PartNo);
                    MobileSyncPart = syncPart;

                    if (syncPart != null)
                    {
                        EquipmentObjectSpareRow objectSparePart = await _dataHandler.GetObjectSparePartAsync(MobileMaterialReqLine.SpareContract, MobileMaterialReqLine.PartNo);
                        // Parts with a spare structure go through a detached-part lookup, compared
                        // case-insensitively against "YES".
                        if (objectSparePart != null && objectSparePart.HasSpareStructure.ToUpper() == "YES")
                        {
                            var detachedPartResult = await _lookupService.LookupDetachedPart(MobileMaterialReqLine, syncPart, objectSparePart);
                            if (detachedPartResult.Canceled)
                            {
                                MobileMaterialReqLine.PartNo = detachedPartResult.UnknownItem;
                                MobileSyncPart = null;
                                MobileSyncPart = syncPart;
                                return ActionResult.Cancelled;
                            }

                            MobileMaterialReqLine.PartNo = detachedPartResult.IsUnknown ? detachedPartResult.UnknownItem : detachedPartResult.Item.PartNo;
                            MobileSyncPart = detachedPartResult.Item;
                            MobileSyncPart = syncPart;
                        }
                        if (MobileSyncPart.ConditionCodeUsage is double andCon && andCon == 1)
                        {
                            var selectedMaterialReqCondCode = await _lookupService.LookupMaterialConditionCode(MobileMaterialReqLine.ConditionCode);
                            if (!selectedMaterialReqCondCode.Canceled)
                            {
                                if (selectedMaterialReqCondCode.IsUnknown)
                                {
                                    MobileMaterialReqLine.ConditionCode = selectedMaterialReqCondCode.UnknownItem;
                                }
                                else if (selectedMaterialReqCondCode.Item!=null)
                                {
                                    MobileMaterialReqLine.ConditionCode = selectedMaterialReqCondCode.Item.ConditionCode.ConditionCode;
                                }
                            }
                            else
                            {
                                if (HasChanges)
                                {
                                    await CancelChangesAsync();
                                }

                                return ActionResult.Cancelled;
                            }
                        }

                        if (syncPart.LotBatchTracking == 1)
                        {
                            var matLocationFilter = MaterialLocationFilter.FromReqLineWithFilter(MobileMaterialReqLine, _selectedFilterForResult);
                            var mobMatLocations = await _lookupService.LookupMaterialLocationLbNo(matLocationFilter, MobileMaterialReqLine.LotBatchNo, false);
                            if (!mobMatLocations.Canceled)
                            {
                                if (mobMatLocations.IsUnknown)
                                {
                                    MobileMaterialReqLine.LotBatchNo = mobMatLocations.UnknownItem;
                                }
                                else
                                {                                    
                                    MobileMaterialReqLine.LotBatchNo = mobMatLocations.Item.Value;
                                    if (MobileMaterialReqLine.ActivitySeq > 0 && MobileMaterialReqLine.SupplyCode == null)
                                    {
                                        MobileMaterialReqLine.SupplyCode = "PROJECT_INVENTORY";
                                    }
                                }
                            }
                            else
                            {
                                if (HasChanges)
                                {
                                    await CancelChangesAsync();
                                }

                                return ActionResult.Cancelled;
                            }
                        }

                        // Serial parts issue exactly one unit with a picked serial. Other parts
                        // get their quantity from the issue popup, which also becomes the plan
                        // quantity.
                        if (syncPart.SerialTracking == 1 || syncPart.RecIssSerialTracking == 1)
                        {
                            var mobileMatLocationFilter = MaterialLocationFilter.FromReqLineWithFilter(MobileMaterialReqLine, _selectedFilterForResult);
                            var mobileMatLocationResult = await _lookupService.LookupMaterialLocationSerialNo(mobileMatLocationFilter, MobileMaterialReqLine.SerialNo, false);
                            if (!mobileMatLocationResult.Canceled && (mobileMatLocationResult.IsUnknown || mobileMatLocationResult.Item != null))
                            {
                                MobileMaterialReqLine.QtyToIssue = 1;
                                MobileMaterialReqLine.SerialNo = mobileMatLocationResult.IsUnknown ? mobileMatLocationResult.UnknownItem : mobileMatLocationResult.Item.Value;
                                if (mobileMatLocationResult.Item != null)
                                {
                                    SetSupplyCodeForSerial(mobileMatLocationResult.Item);
                                }
                            }
                            else
                            {
                                if (HasChanges)
                                {
                                    await CancelChangesAsync();
                                }

                                return ActionResult.Cancelled;
                            }
                        }
                        else if (!await _materialPopup.IssueMaterial(MobileMaterialReqLine))
                        {
                            if (HasChanges)
                            {
                                await CancelChangesAsync();
                            }

                            return ActionResult.Cancelled;
                        }
                        else
                        {
                            MobileMaterialReqLine.PlanQty = MobileMaterialReqLine.QtyToIssue;
                        }
                        if (syncPart.ConfigurableUsage == 1)
                        {
                            var mobileMaterialLocationFilter = MaterialLocationFilter.FromReqLine(MobileMaterialReqLine);
                            var matConfiguration = await _lookupService.LookupMaterialLocationConfigurationId(mobileMaterialLocationFilter, MobileMaterialReqLine.ConfigurationId, false);
                            if (!matConfiguration.Canceled)
                            {
                                if (matConfiguration.IsUnknown)
                                {
                                    MobileMaterialReqLine.ConfigurationId = matConfiguration.UnknownItem;
                                }
                                else
                                {
                                    MobileMaterialReqLine.ConfigurationId = matConfiguration.Item.Value;
                                }
                            }
                            else
                            {
                                if (HasChanges)
                                {
                                    await CancelChangesAsync();
                                }

                                return ActionResult.Cancelled;
                            }
                        }

                        if (MobileMaterialReqLine.QtyToIssue > MobileMaterialReqLine.PlanQty || MobileMaterialReqLine.QtyIssued + MobileMaterialReqLine.QtyToIssue > MobileMaterialReqLine.PlanQty)
                        {
                            if (MobileMaterialReqLine.QtyIssued == null)
                            {
                                MobileMaterialReqLine.QtyToIssue = (double)MobileMaterialReqLine.QtyToIssue;
                            }
                            else
                            {
                                MobileMaterialReqLine.QtyToIssue = (double)MobileMaterialReqLine.QtyToIssue + (MobileMaterialReqLine.QtyIssued ?? 0);
                            }
                        }
                    }

                    // Locations are queried with the part filter from the part lookup. More than
                    // one makes the user choose, and the list is queried again for the chosen
                    // location.
                    IEnumerable<MobileMaterialLocationRow> availableLocations = await _dataHandler.GetAvailableMaterialLocationsAsync(MaterialLocationFilter.FromReqLineWithFilter(MobileMaterialReqLine, _selectedFilterForResult));

                    if (availableLocations != null && availableLocations.Count() > 1)
                    {
                        var availableLocationsFilter = MaterialLocationFilter.FromReqLineWithFilter(MobileMaterialReqLine, _selectedFilterForResult);
                        var locaNo = await _lookupService.LookupMaterialLocationLocNo(availableLocationsFilter, MobileMaterialReqLine.LocationNo, false);
                        if (!locaNo.Canceled)
                        {
                            if (locaNo.IsUnknown)
                            {
                                MobileMaterialReqLine.LocationNo = locaNo.UnknownItem;
                            }
                            else if (locaNo.Item != null)
                            {
                                MobileMaterialReqLine.LocationNo = locaNo.Item.Value;
                            }
                        }
                        else
                        {
                            if (HasChanges)
                            {
                                await CancelChangesAsync();
                            }

                            return ActionResult.Cancelled;
                        }

                        availableLocations = await _dataHandler.GetAvailableMaterialLocationsAsync(MaterialLocationFilter.FromReqLine(MobileMaterialReqLine));
                    }

                    // Selects among the final candidates, which fills the line's tracking values
                    // and works out the field states again before the WDR prompt.
                    SelectMaterialLocation(availableLocations);

                    if (availableLocations != null && availableLocations.Count() > 1)
                    {
                        var mobileMaterialFilter = MaterialLocationFilter.FromReqLine(MobileMaterialReqLine);
                        var wdrNo = await _lookupService.LookupMaterialLocationWdr(mobileMaterialFilter, MobileMaterialReqLine.WaivDevRejNo);

                        if (!wdrNo.Canceled)
                        {
                            _wdrField.Value = wdrNo.Item.Value;
                        }
                    }

                    // The flag is reset in finally so a failed save does not leave the toast
                    // suppressed for later saves.
                    try
                    {
                        _quickIssuing = true;
                        return (await base.SaveChangesAsync()) ? ActionResult.Saved : ActionResult.ValidationError;
                    }
                    finally
                    {
                        _quickIssuing = false;
                    }
                }
                else
                {
                    if (HasChanges)
                    {
                        await CancelChangesAsync();
                    }
                    return ActionResult.Cancelled;
                }
            }
            return ActionResult.Cancelled;
        }

        #endregion Quick Issue Materials

        #region Unissue Materials

        /// <summary>
        /// Turns the issued quantity into a negative pending issue that the save adds to QtyIssued.
        /// Non-serial parts, or lines with more than one unit issued, get the amount from a popup.
        /// A serial part with one unit gives -1, so saving brings QtyIssued to 0 and clears its
        /// location values.
        /// </summary>
        public async Task<ActionResult> UnissueAsync()
        {
            var material = MobileMaterialReqLine;

            if (material != null)
            {
                bool serialTracking = (MobileSyncPart?.SerialTracking == 1 || MobileSyncPart?.RecIssSerialTracking == 1);

                if (material.QtyIssued > 1 || !serialTracking)
                {
                    if (!await _materialPopup.UnIssueMaterial(material))
                    {
                        return ActionResult.Cancelled;
                    }

                    if (material.QtyToIssue > 0)
                    {
                        // The popup's amount is made negative here, so a positive entry of 2
                        // becomes -2.
                        material.QtyToIssue = -material.QtyToIssue;
                    }    
                }
                else
                {
                    if (material.QtyIssued > 0)
                    {
                        material.QtyToIssue = -material.QtyIssued;
                    }
                    else
                    {
                        material.QtyToIssue = -1;
                    }
                }
                bool saveResult = false;

                // A declined confirmation cancels the pending changes. A save that throws is
                // reported, logged and returned as ValidationError.
                if (await _dialogService.Confirm(Properties.Resources.Confirm, Properties.Resources.ConfirmUnissue, Properties.Resources.OK, ConfirmationType.OkCancel))
                {
                    try
                    {
                        _unissuing = true;
                        saveResult = await base.SaveChangesAsync();
                    }
                    catch (Exception ex)
                    {
                        await _dialogService.Alert(Properties.Resources.Error, Properties.Resources.FailedToSaveChanges);
                        _logger.Log(ex.GetBaseException().Message, MessageType.Error);
                    }
                    finally
                    {
                        _unissuing = false;
                    }

                    return (saveResult) ? ActionResult.Saved : ActionResult.ValidationError;
                }
                else
                {
                    await CancelChangesAsync();
                }
            }

            return ActionResult.Cancelled;
        }

        #endregion Unssue Materials

        /// <summary>
        /// Outcome of QuickIssueAsync and UnissueAsync. ValidationError also covers a failed or
        /// throwing unissue save.
        /// </summary>
        public enum ActionResult
        {
            Saved,
            Cancelled,
            ValidationError,
            OperationOutsideLocalOrganization
        }
    }
}
