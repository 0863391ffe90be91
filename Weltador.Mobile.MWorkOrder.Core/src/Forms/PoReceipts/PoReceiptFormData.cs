/*
 * Backs a purchase-order line receipt form: it builds the field layout, loads a line with its
 * purchase part, inventory part, condition code, location and work task, and shows or hides fields
 * from the part's tracking settings. Every load path ends in InitializePoReceipt, which resets
 * change tracking, moves the PropertyChanged subscription to the new line and rebuilds the
 * serial-number rows. Edits to the quantity or to the line mark the form as changed, and
 * observer-sourced changes of condition code or location number refetch the matching row so the
 * read-only summaries follow the codes. Receiving can first ask whether to issue as well, then
 * hands line, quantity and serials to the update handler, reloads and publishes
 * PoReceiptsUpdatedEvent.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.PoReceipts
{
    public class PoReceiptFormData : FormData
    {
        #region Constants

        private const string PoReceiptFormName = "PoReceipt";
        /// <summary>
        /// Value of InventoryPartDb that marks the line's part as an inventory part; every
        /// inventory-part check in this class compares against it with exact, case-sensitive string
        /// equality.
        /// </summary>
        public const string TRUE = "TRUE";

        #endregion Constants

        #region Fields

        private string _formTitleText;
        private EditingControlState _state;
        private PurchaseOrderLineRow _poReceipt;
        private PurchasePartRow _purchasePart;
        private InventoryPartRow _inventoryPart;
        private ConditionCodeRow _conditionCode;
        private ConditionCodeSummary _conditionCodeSummary;
        private InventoryLocationRow _location;
        private InventoryLocationSummary _locationSummary;
        private double? _qtyToReceive;
        private bool _canIssue;

        private readonly IDataHandler _data;
        private readonly IPoReceiptUpdateHandler _updateHandler;
        private readonly IAppLookupService _lookupService;
        private readonly IUiController _uiController;
        private readonly IAppPermissions _permissions;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogService _dialogService;

        private Field _locationNoField;
        private LookupField _locationLookupField;
        private Field _lotBatchNoField;
        private Field _conditionCodeField;
        private LookupField _conditionCodeLookupField;
        private Field _qtyToReceiveField;
        /// <summary>
        /// Set by ReceiveAsync or ReceiveAndIssueAsync just before SaveChangesAsync and read in
        /// OnSaveChangesAsync, carrying the receive-versus-issue choice across the base class save
        /// call.
        /// </summary>
        private bool _issueOnSave;

        /// <summary>
        /// The serial rows currently shown; their count follows the whole part of QtyToReceive for
        /// serial-tracked lines and is zero otherwise.
        /// </summary>
        private readonly ViewableCollection<SerialNoFormData> _serialNos = new ViewableCollection<SerialNoFormData>();

        /// <summary>
        /// Every serial row created for the current line, so entries survive a quantity decrease:
        /// quantity 3 creates three rows, quantity 1 shows only the first, and quantity 3 again
        /// shows the same three with their typed serials. InitializePoReceipt replaces it for each
        /// new line.
        /// </summary>
        private List<SerialNoFormData> _serialNoHistory = new List<SerialNoFormData>();
        private WorkTask _wt;

        #endregion Fields

        #region Properties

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
            get
            {
                return _state;
            }

            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(() => State);
                    // The title is refreshed on each state change, although UpdateFormTitleText
                    // sets the same resource text whatever the state.
                    UpdateFormTitleText();
                }
            }
        }

        public PurchaseOrderLineRow PoReceipt
        {
            get { return _poReceipt; }

            set
            {
                // Compared by reference, so assigning a different row object with identical values
                // still raises PropertyChanged.
                if (ReferenceEquals(_poReceipt, value) == false)
                {
                    _poReceipt = value;
                    OnPropertyChanged(() => PoReceipt);
                }
            }
        }

        public PurchasePartRow PurchasePart
        {
            get
            {
                return _purchasePart;
            }

            set
            {
                if (ReferenceEquals(_purchasePart, value) == false)
                {
                    _purchasePart = value;
                    OnPropertyChanged(() => PurchasePart);
                }
            }
        }

        public InventoryPartRow InventoryPart
        {
            get
            {
                return _inventoryPart;
            }

            set
            {
                if (ReferenceEquals(_inventoryPart, value) == false)
                {
                    _inventoryPart = value;
                    OnPropertyChanged(() => InventoryPart);
                }
            }
        }

        public ConditionCodeRow ConditionCode
        {
            get { return _conditionCode; }

            set
            {
                if (ReferenceEquals(_conditionCode, value) == false)
                {
                    _conditionCode = value;
                    // The summary has no setter and is rebuilt here together with the row, so both
                    // notifications are raised; a null row yields a null summary and the lookup
                    // field shows nothing.
                    _conditionCodeSummary = value == null ? null : new ConditionCodeSummary(_conditionCode);
                    OnPropertyChanged(() => ConditionCode);
                    OnPropertyChanged(() => ConditionCodeSummary);
                }
            }
        }

        public ConditionCodeSummary ConditionCodeSummary
        {
            get { return _conditionCodeSummary; }
        }

        public InventoryLocationRow Location
        {
            get { return _location; }

            set
            {
                if (ReferenceEquals(_location, value) == false)
                {
                    _location = value;
                    // Same pairing as ConditionCode: the location summary bound to the lookup
                    // field is rebuilt or nulled together with the row.
                    _locationSummary = value == null ? null : new InventoryLocationSummary(_location);
                    OnPropertyChanged(() => Location);
                    OnPropertyChanged(() => LocationSummary);
                }
            }
        }

        public InventoryLocationSummary LocationSummary
        {
            get { return _locationSummary; }
        }

        public double? QtyToReceive
        {
            get { return _qtyToReceive; }

            set
            {
                // Nullable comparison, so clearing the quantity from 0 to null still counts as a
                // change and notifies.
                if (_qtyToReceive != value)
                {
                    _qtyToReceive = value;
                    OnPropertyChanged(() => QtyToReceive);
                }
            }
        }

        public bool CanIssue
        {
            get { return _canIssue; }
            set
            {
                if (_canIssue != value)
                {
                    _canIssue = value;
                    this.OnPropertyChanged(() => CanIssue);
                }
            }
        }

        public ViewableCollection<SerialNoFormData> SerialNos
        {
            get { return _serialNos; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// SetupForm runs OnSetupForm, which assigns the field references; UpdateFieldStates must
        /// follow it because it dereferences them. PoReceipt is still null here, so all
        /// inventory-dependent fields start hidden and not required.
        /// </summary>
        public PoReceiptFormData(IDataHandler data, IPoReceiptUpdateHandler updateHandler, IUiController uiController, IAppLookupService lookupService, IAppPermissions permissions, IEventAggregator eventAggregator,
            IDialogService dialogService)
        {
            _data = data;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _lookupService = lookupService;
            _permissions = permissions;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;

            UpdateFormTitleText();

            SetupForm();
            UpdateFieldStates();
        }

        #endregion Constructors

        #region Form

        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder(this, PoReceiptFormName);

            // Forces a plain text field for LotBatchNo, registered before AddRowFields creates the
            // PoReceipt fields.
            builder.OverrideFieldType(builder.Path<string>(x => x.PoReceipt.LotBatchNo), typeof(TextField));

            builder.AddRowFields(x => x.PoReceipt);
            builder.AddRowReadOnlyFields(x => x.PurchasePart);
            builder.AddRowReadOnlyFields(x => x.InventoryPart);
            builder.AddRowReadOnlyFields(x => x.Location);
            builder.AddRowReadOnlyFields(x => x.ConditionCode);

            _qtyToReceiveField = builder.AddField(x => x.QtyToReceive);
            _qtyToReceiveField.IsRequired = true;

            // The location number can never be typed directly; the lookup field wraps it, and its
            // command opens ShowLocationLookup, which writes the picked value back into this
            // field.
            _locationNoField = builder.GetField(builder.Path<string>(x => x.PoReceipt.LocationNo));
            _locationNoField.Editability = FieldEditability.Never;
            _locationLookupField = builder.AddLookupField(Resources.Location, x => x.LocationSummary, _uiController, _locationNoField);
            _locationLookupField.Command = Command.FromAsyncMethod(ShowLocationLookup);

            _lotBatchNoField = builder.GetField(builder.Path<string>(x => x.PoReceipt.LotBatchNo));

            // Condition code uses the same pattern as location: a never-editable backing field,
            // changed only through the lookup command.
            _conditionCodeField = builder.GetField(builder.Path<string>(x => x.PoReceipt.ConditionCode));
            _conditionCodeField.Editability = FieldEditability.Never;
            _conditionCodeLookupField = builder.AddLookupField(Resources.ConditionCode, x => x.ConditionCodeSummary, _uiController, _conditionCodeField);
            _conditionCodeLookupField.Command = Command.FromAsyncMethod(ShowConditionCodeLookup);

            // Changes to either code refetch the row behind its summary, and quantity changes mark
            // the form as edited and resize the serial rows.
            builder.AddValueChangeListener(builder.Path<string>(x => x.PoReceipt.ConditionCode), ConditionCode_ValueChanged);
            builder.AddValueChangeListener(builder.Path<string>(x => x.PoReceipt.LocationNo), LocationNo_ValueChanged);
            builder.AddValueChangeListener(builder.Path<double?>(x => x.QtyToReceive), QtyToReceive_ValueChanged);

            builder.SetLayout(new[]
            {
                new [] { builder.Path<string>(x => x.PoReceipt.OrderNo), builder.Path<string>(x => x.PoReceipt.LineNo) },
                new [] { builder.Path<string>(x => x.PoReceipt.Description) },
                new [] { builder.Path<string>(x => x.PoReceipt.LotBatchNo) },
                new [] { _conditionCodeLookupField.Id },
                new [] { _locationLookupField.Id },
                });

            return builder.Form;
        }

        #endregion Form

        #region Private Methods

        private void UpdateFormState()
        {
            // A missing line counts as new, so an empty form reports Adding.
            var isNew = PoReceipt == null || PoReceipt.IsNew();
            State = isNew ? EditingControlState.Adding : EditingControlState.Viewing;

            var allowed = false;

            // CanIssue is false with no line loaded; otherwise the row decides.
            CanIssue = PoReceipt == null ? false : PoReceipt.CanIssue();

            if (!allowed)
            {
                Form.EditState = FieldEditState.ReadOnly;
            }
            else
            {
                Form.EditState = isNew ? FieldEditState.Insert : FieldEditState.Update;
            }
        }

        /// <summary>
        /// Derives visibility from the loaded line: location only for inventory parts, lot/batch
        /// only when the purchase part reports "LOT TRACKING", condition code only when it reports
        /// "ALLOW_COND_CODE". Each field is required exactly when visible, and each lookup mirrors
        /// its backing field, so required-field validation covers only what the user can see.
        /// Example: a non-inventory line hides and un-requires location, lot and condition fields
        /// together.
        /// </summary>
        private void UpdateFieldStates()
        {
            var isInventoryPart = PoReceipt != null && PoReceipt.PartNo != null && PoReceipt.InventoryPartDb == TRUE;
            var isLotTracking = isInventoryPart && PurchasePart != null && PurchasePart.LotTracking == "LOT TRACKING";
            var includesCondition = isInventoryPart && PurchasePart != null && PurchasePart.ConditionCodeUsage == "ALLOW_COND_CODE";

            _qtyToReceiveField.IsVisible = true;

            _locationNoField.IsVisible = isInventoryPart;
            _locationNoField.IsRequired = _locationNoField.IsVisible;
            _locationLookupField.IsVisible = _locationNoField.IsVisible;
            _locationLookupField.IsRequired = _locationNoField.IsRequired;

            _lotBatchNoField.IsVisible = isLotTracking;
            // Lot/batch is shown read-only in every case; only visibility and the required flag
            // vary.
            _lotBatchNoField.Editability = FieldEditability.Never;
            _lotBatchNoField.IsRequired = _lotBatchNoField.IsVisible;

            _conditionCodeField.IsVisible = includesCondition;
            _conditionCodeField.IsRequired = _conditionCodeField.IsVisible;
            _conditionCodeLookupField.IsVisible = _conditionCodeField.IsVisible;
            _conditionCodeLookupField.IsRequired = _conditionCodeField.IsRequired;
        }

        /// <summary>
        /// Sizes the serial rows from the quantity, truncated toward zero and clamped at zero:
        /// QtyToReceive 2.7 gives 2 rows and -3 gives none. Rows are rebuilt only when the count
        /// differs, and are taken from _serialNoHistory so earlier entries come back; a missing
        /// line, a non-serial-tracked part or a null quantity clears the list.
        /// </summary>
        private void UpdateSerialNoEntries()
        {
            if (PoReceipt == null)
            {
                SerialNos.Clear();
                return;
            }

            var isInventoryPart = PoReceipt.PartNo != null && PoReceipt.InventoryPartDb == TRUE;
            var isSerialTracking = IsSerialTracking();

            if (isSerialTracking && QtyToReceive.HasValue)
            {
                var qty = (int)QtyToReceive.Value;
                var rows = Math.Min((int)QtyToReceive.Value, qty);
                rows = Math.Max(rows, 0);

                if (SerialNos.Count != rows)
                {
                    var isLotTracking = isInventoryPart && PurchasePart != null && PurchasePart.LotTracking == "LOT TRACKING";
                    var includesCondition = isInventoryPart && PurchasePart != null && PurchasePart.ConditionCodeUsage == "ALLOW_COND_CODE";

                    // DeferRefresh batches the clear and the refill into a single refresh of the
                    // viewable collection.
                    using (SerialNos.DeferRefresh())
                    {
                        SerialNos.Clear();

                        for (int i = 0; i < rows; i++)
                        {
                            if (_serialNoHistory.Count <= i)
                            {
                                // New rows take the lot-tracking and condition-code flags of the
                                // purchase part as it is at creation time.
                                _serialNoHistory.Add(new SerialNoFormData(_data, _uiController, _lookupService, isLotTracking, includesCondition));
                            }

                            SerialNos.Add(_serialNoHistory[i]);
                        }
                    }
                }
            }
            else
            {
                SerialNos.Clear();
            }
        }

        private void UpdateFormTitleText()
        {
            FormTitleText = Resources.PurchaseOrderReceipt;
        }

        /// <summary>
        /// async void because it is an event handler; only changes whose Source is Observer trigger
        /// a refetch, other sources are ignored.
        /// </summary>
        private async void ConditionCode_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                await LoadConditionCodeAsync();
            }
        }

        /// <summary>
        /// Skips the fetch when the loaded row already matches the line's code, and clears the row
        /// first so the summary shows nothing while the fetch runs.
        /// </summary>
        private async Task LoadConditionCodeAsync()
        {
            if (PoReceipt == null)
                ConditionCode = null;
            else if (ConditionCode == null || ConditionCode.ConditionCode != PoReceipt.ConditionCode)
            {
                ConditionCode = null;

                // A slow earlier fetch can finish after a later one, and the last one to finish
                // wins.
                ConditionCode = await _data.GetConditionCodeAsync(PoReceipt.ConditionCode);
            }
        }

        private async void LocationNo_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                await LoadLocationAsync();
            }
        }

        /// <summary>
        /// Same pattern as LoadConditionCodeAsync, but the fetch is keyed by the line's Contract as
        /// well as its LocationNo.
        /// </summary>
        private async Task LoadLocationAsync()
        {
            if (PoReceipt == null)
            {
                Location = null;
            }
            else if (Location == null || Location.LocationNo != PoReceipt.LocationNo)
            {
                Location = null;

                Location = await _data.GetInventoryLocationAsync(PoReceipt.Contract, PoReceipt.LocationNo);
            }
        }

        /// <summary>
        /// Only observer-sourced quantity changes mark the form as editing, flag unsaved changes
        /// and resize the serial rows.
        /// </summary>
        private void QtyToReceive_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                State = EditingControlState.Editing;
                HasChanges = true;
                UpdateSerialNoEntries();
            }
        }

        /// <summary>
        /// Starts the lookup at the line's current code and writes the pick through the hidden
        /// field rather than the row; a cancelled lookup leaves everything unchanged, and nothing
        /// opens when no line is loaded.
        /// </summary>
        private async Task ShowConditionCodeLookup()
        {
            if (PoReceipt != null)
            {
                var result = await _lookupService.LookupConditionCode(PoReceipt.ConditionCode, false);

                if (result.Canceled == false)
                {
                    _conditionCodeField.Value = result.Item;
                }
            }
        }

        private async Task ShowLocationLookup()
        {
            if (PoReceipt != null)
            {
                // Inventory-part lines search the "PICKING" location group and all other lines
                // "ARRIVAL", always within the line's contract.
                var locationGroup = PoReceipt.PartNo != null && PoReceipt.InventoryPartDb == TRUE ? "PICKING" : "ARRIVAL";
                var result = await _lookupService.LookupInventoryLocation(PoReceipt.Contract, locationGroup, PoReceipt.LocationNo);

                if (result.Canceled == false)
                {
                    _locationNoField.Value = result.Item;
                }
            }
        }

        #endregion Private Methods

        #region Methods

        /// <summary>
        /// Re-reads the current line by its order, line and release numbers, dropping unsaved edits
        /// and serial rows; with no line loaded it resets to the empty form instead.
        /// </summary>
        public async Task ReloadAsync()
        {
            if (PoReceipt == null)
            {
                InitializePoReceipt(null, null, null, null, null, null);
            }
            else
            {
                await LoadPoReceiptAsync(PoReceipt.OrderNo, PoReceipt.LineNo, PoReceipt.ReleaseNo);
            }
        }

        public void LoadEmpty()
        {
            InitializePoReceipt(null, null, null, null, null, null);
        }

        /// <summary>
        /// A line the data handler cannot find resets the form to the empty state rather than
        /// leaving the previous line shown.
        /// </summary>
        public async Task LoadPoReceiptAsync(string orderNo, string lineNo, string releaseNo)
        {
            var poReceipt = await _data.GetPoReceiptAsync(orderNo, lineNo, releaseNo);

            if (poReceipt == null)
                InitializePoReceipt(null, null, null, null, null, null);
            else
            {
                // A lot/batch number of exactly "*" is replaced with null before the form sees the
                // line.
                if (poReceipt.PoReceipt.LotBatchNo == "*")
                {
                    poReceipt.PoReceipt.LotBatchNo = null;
                }

                InitializePoReceipt(poReceipt.PoReceipt, poReceipt.PurchasePart, poReceipt.ConditionCode, poReceipt.Location, poReceipt.InventoryPart, poReceipt.WorkOrder);
            }
        }

        /// <summary>
        /// Unsubscribes from the old line first so its later changes no longer flag this form, and
        /// subscribes to the new line only at the end so the initialization itself does not set
        /// HasChanges. Related rows are assigned before PoReceipt because UpdateFormState,
        /// UpdateFieldStates and UpdateSerialNoEntries read them; clearing QtyToReceive and
        /// replacing the history leaves the new line with no serial rows.
        /// </summary>
        private void InitializePoReceipt(PurchaseOrderLineRow poReceipt, PurchasePartRow purchasePart, ConditionCodeRow conditionCode, InventoryLocationRow location, InventoryPartRow inventoryPart, WorkTask wt)
        {
            if (PoReceipt != null)
            {
                PoReceipt.PropertyChanged -= PoReceipt_PropertyChanged;
            }

            Form.ClearValidation();

            HasChanges = false;

            _wt = wt;

            Location = location;
            ConditionCode = conditionCode;
            PurchasePart = purchasePart;
            InventoryPart = inventoryPart;
            QtyToReceive = null;
            PoReceipt = poReceipt;

            UpdateFormState();
            UpdateFieldStates();

            _serialNoHistory = new List<SerialNoFormData>();
            UpdateSerialNoEntries();

            if (PoReceipt != null)
            {
                PoReceipt.PropertyChanged += PoReceipt_PropertyChanged;
            }
        }

        /// <summary>
        /// Any property change on the loaded line, whatever its name, marks the form as editing
        /// with unsaved changes.
        /// </summary>
        private void PoReceipt_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            State = EditingControlState.Editing;
            HasChanges = true;
        }

        /// <summary>
        /// When the behaviour flag is on and the line can be issued, the form is validated before
        /// the dialog so invalid input never reaches the question; choosing Cancel returns false
        /// without saving. In every other case the line is received without issuing.
        /// </summary>
        public async Task<bool> ReceiveAsync()
        {
            if (Behaviours.AskToIssuePoReceipt && CanIssue)
            {
                if (!await ValidateAsync())
                {
                    return false;
                }

                var issue = await AskToIssueAsync(_dialogService, false);

                if (issue == null)
                {
                    return false;
                }

                _issueOnSave = issue.Value;
                return await SaveChangesAsync();
            }
            
            _issueOnSave = false;
            return await SaveChangesAsync();
        }

        /// <summary>
        /// Maps the three buttons by index: 0 (Receive) gives false, 1 (Receive and issue) gives
        /// true, 2 (Cancel) gives null, and any other index also gives false. multipleItems only
        /// switches the message text to the plural form.
        /// </summary>
        public static async Task<bool?> AskToIssueAsync(IDialogService dialogService, bool multipleItems)
        {
            var index = await dialogService.ShowAsync(
                    string.Empty,
                    multipleItems ? Resources.AskToIssuePoReceipts : Resources.AskToIssuePoReceipt,
                    new[] { Resources.Receive, Resources.ReceiveAndIssue, Resources.Cancel });

            if (index == 2)
            {
                return null;
            }

            return index == 1;
        }

        /// <summary>
        /// Skips the question and always issues along with the receipt.
        /// </summary>
        public async Task<bool> ReceiveAndIssueAsync()
        {
            _issueOnSave = true;
            return await SaveChangesAsync();
        }

        protected override async Task OnSaveChangesAsync()
        {
            // One serial per visible row, in row order: for a serial-tracked line the count equals
            // the truncated quantity, otherwise the array is empty.
            var serials = SerialNos.Select(x => x.Serial).ToArray();
            await _updateHandler.Receive(PoReceipt, QtyToReceive.Value, serials, _issueOnSave);
            // The reload runs before the event is published, so this form already shows the saved
            // line when other listeners react.
            await ReloadAsync();

            _eventAggregator.GetEvent<PoReceiptsUpdatedEvent>().Publish(new PoReceiptsUpdatedEventArgs());
        }

        /// <summary>
        /// Collects every error instead of stopping at the first, so several fields can be marked
        /// invalid in one pass; the focus ends on the last invalid field set.
        /// </summary>
        protected override async Task<bool> OnValidateAsync()
        {
            Form.ClearValidation();

            var valid = true;

            if (Form.ValidateRequiredFields() == false)
            {
                valid = false;
            }

            if (QtyToReceive != null)
            {
                if (QtyToReceive <= 0)
                {
                    Form.SetFieldInvalid(_qtyToReceiveField, new[] { string.Format(Resources.MustBeGreaterThan, _qtyToReceiveField.Name, 0) });
                    Form.FocusOnField(_qtyToReceiveField);
                    valid = false;
                }

                var isSerialTracking = IsSerialTracking();

                if (isSerialTracking)
                {
                    // Whole-number check through the remainder: 2.5 % 1 is 0.5, above epsilon, so
                    // the quantity is rejected; 3.0 % 1 is 0 and passes.
                    if (Math.Abs(QtyToReceive.Value % 1) > float.Epsilon)
                    {
                        Form.SetFieldInvalid(_qtyToReceiveField, new[] { string.Format(Resources.MustBeWhole, _qtyToReceiveField.Name) });
                        Form.FocusOnField(_qtyToReceiveField);
                        valid = false;
                    }
                }

                if (isSerialTracking)
                {
                    // Seeded with the serials already received for this line; each row is
                    // validated against the set and then adds its own serial, so a later row
                    // repeating a serial is checked against the earlier one too.
                    var alreadyReceived = new HashSet<string>(await _data.GetAlreadyReceivedSerialsAsync(PoReceipt.OrderNo, PoReceipt.LineNo, PoReceipt.ReleaseNo));

                    foreach (var serialNo in SerialNos)
                    {
                        if (serialNo.Validate(alreadyReceived) == false)
                        {
                            valid = false;
                        }

                        if (serialNo.Serial.SerialNo != null)
                        {
                            alreadyReceived.Add(serialNo.Serial.SerialNo);
                        }
                    }
                }
            }

            // An entered location must match the loaded Location row, whose LocationType has to
            // equal the expected group.
            if (PoReceipt.LocationNo != null)
            {
                var isInventoryPart = PoReceipt.PartNo != null && PoReceipt.InventoryPartDb == TRUE;

                if (isInventoryPart)
                {
                    var locationGroup = isInventoryPart ? "PICKING" : "ARRIVAL";

                    if (Location == null || Location.LocationType != locationGroup)
                    {
                        Form.SetFieldInvalid(_locationNoField, new[] { Resources.LocationInvalid });
                        Form.SetFieldInvalid(_locationLookupField, new[] { Resources.LocationInvalid });
                        Form.FocusOnField(_locationNoField);
                        valid = false;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// A line is serial-tracked only for inventory parts, and then when the purchase part
        /// reports "SERIAL TRACKING" or the inventory part's RecIssSerialTracking equals 1 within
        /// float epsilon; &amp;&amp; binds tighter than ||, so each null check guards only its own
        /// comparison.
        /// </summary>
        private bool IsSerialTracking()
        {
            return PoReceipt != null && PoReceipt.PartNo != null && PoReceipt.InventoryPartDb == TRUE && (
                    PurchasePart != null && PurchasePart.SerialTracking == "SERIAL TRACKING" ||
                    InventoryPart != null && InventoryPart.RecIssSerialTracking.HasValue && Math.Abs(InventoryPart.RecIssSerialTracking.Value - 1) < float.Epsilon);
        }

        /// <summary>
        /// Cancelling reloads from the data handler, dropping edits, the quantity and every serial
        /// row.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await ReloadAsync();
        }

        #endregion Methods
    }
}
