/*
 * Backs a form for recording unplanned incoming stock as a MobileInvPartOfflineMoveRow. A row is
 * either created blank by LoadNewInventoryPartOfflineMove or parsed from scanned QR data, and in
 * both cases it goes through InitializeTransportTask. That method clears pending changes and
 * validation, attaches the row to the update handler and subscribes to its property changes. The
 * lookup methods fill the part, site, location, lot/batch and serial values; LoadPartAsync reloads
 * the part and resets dependent values, and UpdateFieldStates shows and requires the serial and
 * lot fields from the part's tracking flags. Validation checks required fields, the external id,
 * quantity and locations; saving fills placeholder defaults, submits, increases stock and starts a
 * new blank row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails
{
    public class UnplannedIncomingStockFormData : FormData
    {
        #region StringConstants



        private const string UnplannedIncomingStockFormName = "UnplannedIncomingStock";



        #endregion



        #region Fields



        /// <summary>
        /// Collaborators received in the constructor and never reassigned: _data loads inventory
        /// parts and checks external offline move ids, and _updateHandler tracks and submits
        /// changes to the current row.
        /// </summary>
        private readonly Data.Interfaces.IDataHandler _data;
        private readonly IUpdateHandler _updateHandler;
        private readonly IUiController _uiController;
        private readonly IAppLookupService _lookupService;
        private readonly IUser _user;
        private readonly IDocumentHandler _documentHandler;



        /// <summary>
        /// Applies the stock level increase after a save has been submitted.
        /// </summary>
        private readonly IStockMoveHandler _stockMoveHandler;



        /// <summary>
        /// Backing value for FormTitleText; UpdateFormTitleText always sets it from the same
        /// localised resource.
        /// </summary>
        private string _formTitleText;


        /// <summary>
        /// Backing value for State, which is Adding for a new row, Viewing for an existing one, and
        /// Editing once the row changes or a QR code is accepted.
        /// </summary>
        private EditingControlState _state;


        /// <summary>
        /// Row being entered; it is null until a row is loaded, and the lookup methods do nothing
        /// while it is null.
        /// </summary>
        private MobileInvPartOfflineMoveRow _mobileIncomingStock;


        private InventoryPartRow _inventoryPart;
        private InventoryPartSummary _inventoryPartSummary;
        private InventoryLocationSummary _inventoryLocationSummary;
        /// <summary>
        /// Set by LoadPartAsync only when it actually reloads the part.
        /// </summary>
        private InventoryTaskLookupItem _inventoryTaskItem;
        private MobileUserAllowedSiteSummary _mobileUserAllowedSiteSummary;
        private bool _showImportIncomingStockButton;

        /// <summary>
        /// Last item passed to LoadPartAsync or returned by the part lookup; OnValidateAsync
        /// compares its QtyAvailable against the entered quantity.
        /// </summary>
        private InventoryTaskLookupItem _inventoryTaskLookupItem;

        private Dictionary<string, bool> _dicFieldOriginalReadonlyState = new Dictionary<string, bool>();

        #endregion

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

        /// <summary>
        /// Setting a new value raises the change notification first and then refreshes the title
        /// text.
        /// </summary>
        public EditingControlState State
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

        /// <summary>
        /// The setter is private, so the row is replaced only through InitializeTransportTask and
        /// OnCancelChanges.
        /// </summary>
        public MobileInvPartOfflineMoveRow MobileIncomingStock
        {
            get { return _mobileIncomingStock; }
            private set
            {
                if (_mobileIncomingStock != value)
                {
                    _mobileIncomingStock = value;
                    OnPropertyChanged(() => MobileIncomingStock);
                }
            }
        }

        public InventoryPartRow InventoryPart
        {
            get { return _inventoryPart; }
            set
            {
                if (_inventoryPart != value)
                {
                    _inventoryPart = value;
                    OnPropertyChanged(() => InventoryPart);
                }
            }
        }

        public InventoryPartSummary InventoryPartSummary
        {
            get { return _inventoryPartSummary; }
        }

        public InventoryLocationSummary InventoryLocationSummary
        {
            get { return _inventoryLocationSummary; }
        }

        public MobileUserAllowedSiteSummary MobileUserAllowedSiteSummary
        {
            get { return _mobileUserAllowedSiteSummary; }
            set
            {
                // The cast to object makes this a reference comparison, so any overloaded equality
                // on the summary type is bypassed; SetProperty then stores the value and raises
                // the notification.
                if ((object)_mobileUserAllowedSiteSummary != value)
                {
                    this.SetProperty<MobileUserAllowedSiteSummary>(ref this._mobileUserAllowedSiteSummary, value, "MobileUserAllowedSiteSummary");
                }
            }
        }

        public bool ShowImportIncomingStockButton
        {
            get { return _showImportIncomingStockButton; }
            set
            {
                if (_showImportIncomingStockButton != value)
                {
                    _showImportIncomingStockButton = value;
                    OnPropertyChanged(() => ShowImportIncomingStockButton);
                }
            }
        }


        #endregion

        #region Form fields


        private TextField _externalOfflineIdField;



        private Field _partNoField;
        private LookupField _partLookupField;



        private Field _fromLocationNoField;
        private LookupField _fromLocationNoLookupField;


        private Field _toContractField;
        private LookupField _toContractLookupField;


        private Field _toLocationNoField;
        private LookupField _toLocationNoLookupField;


        private Field _lbNoField;
        private LookupField _lbNoLookupField;
        private Field _serialNoField;
        private LookupField _serialNoLookupField;


        private Field _qtyField;



        #endregion



        #region Constructors



        /// <summary>
        /// Stores the dependencies, sets the title, builds the form and turns on ReloadOnSave. No
        /// row is loaded here, so LoadNewInventoryPartOfflineMove or SetIncomingQRCodedString has
        /// to run before validation or save, because both read MobileIncomingStock without a null
        /// check.
        /// </summary>
        public UnplannedIncomingStockFormData(Data.Interfaces.IDataHandler data, IUpdateHandler updateHandler, IUiController uiController, IDocumentHandler documentHandler,
            IStockMoveHandler stockMoveHandler, IAppLookupService lookupService, IUser user)
        {
            _data = data;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _lookupService = lookupService;
            _user = user;
            _documentHandler = documentHandler;

            _stockMoveHandler = stockMoveHandler;
            UpdateFormTitleText();
            SetupForm();
            ReloadOnSave = true;
        }

        #endregion



        #region Private Methods

        /// <summary>
        /// Subscribed to the current row by InitializeTransportTask. Any property change on the
        /// row, including those made by lookups and LoadPartAsync, switches the form to Editing and
        /// marks it as changed.
        /// </summary>
        private void TransportTask_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            State = EditingControlState.Editing;
            HasChanges = true;
        }



        /// <summary>
        /// Offers sites starting from the row's FromContract. A typed unknown value goes into the
        /// to-contract field as entered; otherwise the chosen site's contract is used. In both
        /// cases the summary is rebuilt from result.Item.
        /// </summary>
        private async Task ShowToContractLookupAsync()
        {

            if (MobileIncomingStock != null)
            {
                LookupResult<MobileUserAllowedSiteRow> result = await _lookupService.LookupContract(null, MobileIncomingStock.FromContract, true, true);
                if (!result.Canceled)
                {
                    MobileUserAllowedSiteSummary = new MobileUserAllowedSiteSummary(result.Item);
                    if (result.IsUnknown)
                    {
                        _toContractField.Value = result.UnknownItem;

                    }
                    else
                    {
                        _toContractField.Value = result.Item.Contract;
                    }
                }
            }

        }



        /// <summary>
        /// A missing row or one that reports IsNew counts as new and gives Adding; any other row
        /// gives Viewing.
        /// </summary>
        private void UpdateFormEditState()
        {
            var isNew = MobileIncomingStock == null || MobileIncomingStock.IsNew();
            State = isNew ? EditingControlState.Adding : EditingControlState.Viewing;
        }



        /// <summary>
        /// Example: a part with SerialTracking 1 and LotBatchTracking 0 shows and requires serial
        /// but hides lot. With no part row and an empty PartNo, both fields are shown and required.
        /// With a PartNo whose part was not found, both are hidden.
        /// </summary>
        private void UpdateFieldStates()
        {
            if (MobileIncomingStock == null)
            {
                return;
            }


            var isIncompleteTransport = (InventoryPart == null) && string.IsNullOrEmpty(MobileIncomingStock?.PartNo);

            var serialTracking = (InventoryPart != null && ((InventoryPart?.SerialTracking == 1) || (InventoryPart?.EngSerialTracking == 1))) || isIncompleteTransport;

            var lotTracking = (InventoryPart != null && (InventoryPart?.LotBatchTracking == 1)) || isIncompleteTransport;
            
            _serialNoField.IsVisible = serialTracking;
            _serialNoLookupField.IsVisible = serialTracking;
            _serialNoLookupField.IsRequired = serialTracking;

            _lbNoField.IsVisible = lotTracking;
            _lbNoLookupField.IsVisible = lotTracking;
            _lbNoLookupField.IsRequired = lotTracking;


        }



        private void UpdateFormTitleText()
        {

            FormTitleText = Resources.UnplannedIncomingStock;

        }



        /// <summary>
        /// Remembers the item for the quantity check in validation. When a row is loaded,
        /// inventoryTaskItem must not be null, because both branches of the reload condition read
        /// from it.
        /// </summary>
        public async Task LoadPartAsync(InventoryTaskLookupItem inventoryTaskItem)
        {
            _inventoryTaskLookupItem = inventoryTaskItem;


            if (MobileIncomingStock == null)
            {
                InventoryPart = null;
            }
            else
            {

                // Reloads only if no part is loaded, the loaded part number differs from the
                // row's, or the item's location differs from the row's FromLocationNo; otherwise
                // the row keeps its values.
                if ((InventoryPart == null) || (InventoryPart.PartNo != MobileIncomingStock.PartNo) || (inventoryTaskItem.LocaNo != MobileIncomingStock.FromLocationNo))
                {
                    _inventoryTaskItem = inventoryTaskItem;
                    // Cleared before the await, so the part never appears loaded while the new one
                    // is being fetched.
                    InventoryPart = null;

                    InventoryPart = await _data.GetInventoryPartAsync(inventoryTaskItem.Contract, inventoryTaskItem.PartNo);

                    // The dependent values are cleared even if the part is not found; in that case
                    // they stay null.
                    MobileIncomingStock.Description = null;
                    MobileIncomingStock.LotBatchNo = null;
                    MobileIncomingStock.SerialNo = null;
                    MobileIncomingStock.WaivDevRejNo = null;
                    MobileIncomingStock.EngChgLevel = null;
                    if (InventoryPart != null)
                    {

                        // Serial-tracked parts are received one unit at a time, so quantity is
                        // fixed at 1. Other parts leave the quantity to the user and use "*" for
                        // lot and serial.
                        if ((InventoryPart?.SerialTracking == 1) || (InventoryPart?.EngSerialTracking == 1))
                        {
                            MobileIncomingStock.Quantity = 1;
                        }
                        else
                        {
                            MobileIncomingStock.Quantity = null;
                            MobileIncomingStock.LotBatchNo = "*";
                            MobileIncomingStock.SerialNo = "*";
                        }


                        MobileIncomingStock.Description = inventoryTaskItem.PartDescription;
                        // The from site follows the part's own contract, and the destination is
                        // cleared so it has to be picked again for the new part.
                        MobileIncomingStock.FromContract = InventoryPart.Contract;


                        // A missing activity sequence on the item becomes 0.
                        MobileIncomingStock.ActivitySeq = (long)(inventoryTaskItem.ActivitySeq ?? 0);
                        MobileIncomingStock.ToContract = null;
                        MobileIncomingStock.ToLocationNo = null;


                    }
                }
            }

            // Runs on every path, including when no row is loaded, where UpdateFieldStates returns
            // at once.
            UpdateFieldStates();


        }



        /// <summary>
        /// The item is stored before the branch, so an unknown entry also replaces the stored
        /// lookup item. A typed part number with no match drops the serial and lot requirements and
        /// loads no part.
        /// </summary>
        private async Task ShowPartLookup()
        {
            if (MobileIncomingStock != null)
            {
                var result = await _lookupService.LookupInventoryPart(null, true);
                if (!result.Canceled)
                {
                    _inventoryTaskLookupItem = result.Item;
                    if (result.IsUnknown)
                    {
                        _partNoField.Value = result.UnknownItem;
                        _serialNoLookupField.IsRequired = false;
                        _lbNoLookupField.IsRequired = false;
                    }
                    else
                    {

                        _partNoField.Value = result.Item?.PartNo;
                        await LoadPartAsync(result.Item);
                    }
                }
            }
        }


        /// <summary>
        /// The lookup is scoped to the row's current ToContract. A chosen location is written
        /// straight to the row together with its contract; an unknown value goes only into the
        /// field.
        /// </summary>
        private async Task ShowWarehouseToLocationLookup()
        {
            if (MobileIncomingStock != null)
            {
                var result = await _lookupService.LookupWarehouseLocation(MobileIncomingStock.ToContract, true, null);
                if (!result.Canceled)
                {
                    if (result.IsUnknown)
                    {
                        _toLocationNoField.Value = result.UnknownItem;
                    }
                    else
                    {
                        MobileIncomingStock.ToLocationNo = result.Item?.LocationNo;
                        MobileIncomingStock.ToContract = result.Item?.Contract;
                    }
                }
            }
        }


        /// <summary>
        /// For a typed unknown location, the from site falls back to the loaded part's contract,
        /// which is null when no part is loaded.
        /// </summary>
        private async Task ShowWarehouseFromLocationLookup()
        {
            if (MobileIncomingStock != null)
            {
                var result = await _lookupService.LookupWarehouseLocation(MobileIncomingStock.FromContract, true, MobileIncomingStock.FromLocationNo);
                if (!result.Canceled)
                {

                    if (result.IsUnknown)
                    {
                        MobileIncomingStock.FromContract = InventoryPart?.Contract;
                        _fromLocationNoField.Value = result.UnknownItem;
                    }
                    else
                    {
                        MobileIncomingStock.FromContract = result.Item?.Contract;
                        _fromLocationNoField.Value = result.Item?.LocationNo;
                    }
                }
            }

        }



        /// <summary>
        /// The filter is built from the row with its lot cleared, so lots are not narrowed by the
        /// current lot; the current lot is still passed to the lookup. A chosen lot also applies
        /// its locations to the row.
        /// </summary>
        private async Task ShowLbNoLookup()
        {
            if (MobileIncomingStock != null)
            {
                var selector = MaterialLocationFilter.FromOutgoingTaskLine(MobileIncomingStock);
                selector.LotBatchNo = null;

                var result = await _lookupService.LookupMaterialLocationLbNo(selector, true, MobileIncomingStock.LotBatchNo);
                if (!result.Canceled)
                {
                    if (result.IsUnknown)
                    {
                        _lbNoField.Value = result.UnknownItem;
                    }
                    else
                    {
                        _lbNoField.Value = result.Item?.Value;
                        SelectMaterialLocation(result.Item?.Locations);
                    }
                }
            }
        }




        /// <summary>
        /// Same pattern as the lot lookup, with the serial number cleared from the filter instead.
        /// </summary>
        private async Task ShowSerialNoLookup()
        {
            if (MobileIncomingStock != null)
            {

                var selector = MaterialLocationFilter.FromOutgoingTaskLine(MobileIncomingStock);
                selector.SerialNo = null;

                var result = await _lookupService.LookupMaterialLocationSerialNo(selector, true, MobileIncomingStock.SerialNo);
                if (!result.Canceled)
                {
                    if (result.IsUnknown)
                    {
                        _serialNoField.Value = result.UnknownItem;
                    }
                    else
                    {
                        _serialNoField.Value = result.Item?.Value;
                        SelectMaterialLocation(result.Item?.Locations);
                    }
                }
            }
        }



        /// <summary>
        /// Hands the candidate locations to the row, then refreshes field visibility, since the
        /// row's values may have changed.
        /// </summary>
        private void SelectMaterialLocation(IEnumerable<MobileMaterialLocationRow> possibleLocations)
        {
            if (MobileIncomingStock != null)
            {
                MobileIncomingStock.SetMaterialLocation(possibleLocations);


            }

            UpdateFieldStates();
        }


        /// <summary>
        /// Empty input returns false without touching the form. On success, the form is set
        /// read-only so scanned values cannot be edited. Editing state and HasChanges are set
        /// afterwards because InitializeTransportTask resets HasChanges to false.
        /// </summary>
        public async Task<bool> SetIncomingQRCodedString(string qrcodeData)
        {
            if (!string.IsNullOrEmpty(qrcodeData))
            {
                var inventoryMove = MobileInvPartOfflineMoveRow.CreateFromQRCodeData(qrcodeData);

                if (await SelectIncomingInvPartOfflineMove(inventoryMove))
                {
                    State = EditingControlState.Editing;
                    HasChanges = true;
                    Form.EditState = FieldEditState.ReadOnly;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks up the part using the row's own from contract and part number. EntryMode is set to
        /// AUTO, so save keeps it instead of defaulting to MANUAL. The import button is shown only
        /// when no matching part exists.
        /// </summary>
        private async Task<bool> SelectIncomingInvPartOfflineMove(MobileInvPartOfflineMoveRow inventoryMove)
        {
            if (inventoryMove != null)
            {
                var part = await _data.GetInventoryPartAsync(inventoryMove.FromContract, inventoryMove.PartNo);



                inventoryMove.EntryMode = "AUTO";
                InitializeTransportTask(inventoryMove, part);

                ShowImportIncomingStockButton = part == null;
                return true;
            }


            return false;

        }

        /// <summary>
        /// A blank row starting at the signed-in user's contract, with no part loaded and the
        /// import button shown.
        /// </summary>
        public void LoadNewInventoryPartOfflineMove()
        {
            var inventoryMove = new MobileInvPartOfflineMoveRow();

            inventoryMove.FromContract = _user.Contract;


            InitializeTransportTask(inventoryMove, null);
            ShowImportIncomingStockButton = true;

        }

        /// <summary>
        /// Unsubscribes the previous row first so its later changes no longer flag the form. The
        /// handler is attached and subscribed only after HasChanges is reset and states are
        /// recomputed, so loading the row does not itself count as an edit.
        /// </summary>
        private void InitializeTransportTask(MobileInvPartOfflineMoveRow inventoryPartOfflineMove, InventoryPartRow part)
        {
            if (MobileIncomingStock != null)
            {
                MobileIncomingStock.PropertyChanged -= TransportTask_PropertyChanged;

            }

            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            HasChanges = false;



            MobileIncomingStock = inventoryPartOfflineMove;
            InventoryPart = part;
            UpdateFormEditState();
            UpdateFieldStates();

            if (MobileIncomingStock != null)
            {
                _updateHandler.Attach(MobileIncomingStock);
                MobileIncomingStock.PropertyChanged += TransportTask_PropertyChanged;
            }

        }



        #endregion



        #region Overrides

        /// <summary>
        /// Fills every empty key value with a default before submitting. A blank serial becomes
        /// "*", and any real serial forces quantity 1; for example, serial A1 with quantity 5 is
        /// saved with quantity 1.
        /// </summary>
        protected async override Task OnSaveChangesAsync()
        {

            if (string.IsNullOrEmpty(MobileIncomingStock.Source))
            {
                MobileIncomingStock.Source = "RECEIVER";

            }

            if (string.IsNullOrEmpty(MobileIncomingStock.EntryMode))
            {
                MobileIncomingStock.EntryMode = "MANUAL";

            }


            if (string.IsNullOrEmpty(MobileIncomingStock.SerialNo))
            {
                MobileIncomingStock.SerialNo = "*";
            }


            if (MobileIncomingStock.SerialNo != "*")
            {
                MobileIncomingStock.Quantity = 1;
            }



            // A missing activity sequence is saved as 0, matching what LoadPartAsync stores.
            if (!MobileIncomingStock.ActivitySeq.HasValue)
            {
                MobileIncomingStock.ActivitySeq = 0;
            }

            if (string.IsNullOrEmpty(MobileIncomingStock.ConfigurationId))
            {
                MobileIncomingStock.ConfigurationId = "*";
            }

            if (string.IsNullOrEmpty(MobileIncomingStock.EngChgLevel))
            {
                MobileIncomingStock.EngChgLevel = "1";
            }


            if (string.IsNullOrEmpty(MobileIncomingStock.LotBatchNo))
            {
                MobileIncomingStock.LotBatchNo = "*";
            }

            if (string.IsNullOrEmpty(MobileIncomingStock.WaivDevRejNo))
            {
                MobileIncomingStock.WaivDevRejNo = "*";
            }

            // Submits the row first, then increases stock from it, then starts a fresh blank row
            // for the next entry.
            await _updateHandler.SubmitChangesAsync();

            await _stockMoveHandler.UpdateInventoryPartOfflineMoveStockQuantityAsync(MobileIncomingStock, StockLevel.Increase);

            LoadNewInventoryPartOfflineMove();


        }



        /// <summary>
        /// Every check runs even after one fails, so several fields can be marked invalid at once.
        /// </summary>
        protected async override Task<bool> OnValidateAsync()
        {
            Form.ClearValidation();
            bool valid = true;


            // A "*" lot is cleared only during the required-field check, so the placeholder cannot
            // satisfy a required lot field, and is restored right after.
            var lotBatchNo = MobileIncomingStock.LotBatchNo;
            if (MobileIncomingStock.LotBatchNo == "*")
            {
                MobileIncomingStock.LotBatchNo = null;
            }


            if (!Form.ValidateRequiredFields())
            {
                valid = false;
            }

            MobileIncomingStock.LotBatchNo = lotBatchNo;

            // Rejects an external offline move id that the data handler reports as already
            // existing.
            if (await _data.DoesInventoryExternalOflineMoveIdExits(MobileIncomingStock.ExternalOfflineMoveId))
            {
                Form.SetFieldInvalid(_externalOfflineIdField, new string[]
                {
                    Resources.OfflineMoveAlreadyExists
                });
                Form.FocusOnField(_externalOfflineIdField);
                valid = false;
            }


            if (MobileIncomingStock != null)
            {
                // A missing quantity counts as 0, so null, 0 or 0.5 all fail.
                if ((MobileIncomingStock.Quantity ?? 0) < 1)
                {
                    Form.SetFieldInvalid(ObservableBase.Path<double?>(() => MobileIncomingStock.Quantity), new string[]
                    {
                        Resources.ValueNeedsToBeGreaterThanZero,
                    });
                    Form.FocusOnField(Form.FindField(ObservableBase.Path<double?>(() => MobileIncomingStock.Quantity)));
                    valid = false;

                }


                // Compares the to-location field value with the row's FromLocationNo, so a move to
                // the same location is rejected.
                if (((string)_toLocationNoField.Value) == MobileIncomingStock.FromLocationNo)
                {
                    Form.SetFieldInvalid(_toLocationNoLookupField, new string[]
                    {
                        Resources.ToLocationNoCannotBeFromLocation,
                    });
                    Form.FocusOnField(_toLocationNoLookupField);
                    valid = false;
                }
            }

            // Applies only when a part is loaded and a lookup item is stored; for example, 3
            // available with quantity 4 is rejected.
            if ((InventoryPart != null) && (_inventoryTaskLookupItem != null))
            {
                if (_inventoryTaskLookupItem.QtyAvailable < MobileIncomingStock.Quantity)
                {
                    Form.SetFieldInvalid(_qtyField, new string[]
                    {
                        string.Format(Resources.CannotBeGreaterThan, _qtyField.Name, Resources.QuantityAvailable)
                    });
                    Form.FocusOnField(_qtyField);
                    valid = false;
                }
            }


            return valid;
        }



        /// <summary>
        /// Runs the base cancel first, then drops the part and the row and loads a new blank row.
        /// Because the row is nulled first, InitializeTransportTask finds no previous row to
        /// unsubscribe.
        /// </summary>
        protected override void OnCancelChanges()
        {
            base.OnCancelChanges();
            InventoryPart = null;
            MobileIncomingStock = null;
            LoadNewInventoryPartOfflineMove();
        }



        #endregion
    }
}
