/*
 * Edits a new unplanned outgoing stock move and saves it. LoadNewInventoryPartOfflineMove creates
 * a row from the user's site, attaches it to the update handler and watches it, so any edit marks
 * the form changed. Validation needs the required fields and a positive quantity. Saving fills
 * blank key columns with defaults, submits the handler's changes, then asks the stock-move handler
 * to lower the stock. Cancelling starts over with a fresh row, and a load must run before
 * validating or saving, as both read the row.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails
{
    /// <summary>
    /// An unplanned move out of the user's own stock: saving stores the move and lowers the stock
    /// it was taken from; the receiver books it in from the move's QR code.
    /// </summary>
    public class UnplannedOutgoingStockFormData : FormData
    {
        private const string UnplannedOutgoingStockFormName = "UnplannedOutgoingStock";

        private readonly IUpdateHandler _updateHandler;
        private readonly IUiController _uiController;
        private readonly IStockMoveHandler _stockMoveHandler;
        private readonly IUser _user;

        /// <summary>
        /// The row being edited; each load replaces it as a whole.
        /// </summary>
        private MobileInvPartOfflineMoveRow _mobileOutgoingStock;

        public UnplannedOutgoingStockFormData(IUpdateHandler updateHandler, IUiController uiController, IStockMoveHandler stockMoveHandler, IUser user)
        {
            _updateHandler = updateHandler;
            _uiController = uiController;
            _stockMoveHandler = stockMoveHandler;
            _user = user;
            SetupForm();
        }

        public string FormTitleText
        {
            get { return Resources.UnplannedOutgoingStock; }
        }

        public MobileInvPartOfflineMoveRow MobileOutgoingStock
        {
            get { return _mobileOutgoingStock; }
            private set
            {
                if (_mobileOutgoingStock != value)
                {
                    _mobileOutgoingStock = value;
                    OnPropertyChanged(() => MobileOutgoingStock);
                }
            }
        }

        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder<UnplannedOutgoingStockFormData>(this, UnplannedOutgoingStockFormName);

            builder.AddRowFields(x => x.MobileOutgoingStock);
            // Part, from-location, to-site and quantity are required. To-location, lot, serial and
            // move id are optional, and a blank lot or serial is filled on save.
            builder.GetField(builder.Path(x => x.MobileOutgoingStock.PartNo)).IsRequired = true;
            builder.GetField(builder.Path(x => x.MobileOutgoingStock.FromLocationNo)).IsRequired = true;
            builder.GetField(builder.Path(x => x.MobileOutgoingStock.ToContract)).IsRequired = true;
            builder.GetField(builder.Path(x => x.MobileOutgoingStock.Quantity)).IsRequired = true;

            builder.SetLayout(new[]
                              {
                                  new[] { builder.Path(x => x.MobileOutgoingStock.ExternalOfflineMoveId) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.PartNo) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.Description) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.FromLocationNo) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.ToContract) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.ToLocationNo) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.LotBatchNo) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.SerialNo) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.Quantity) }
                              });

            return builder.Form;
        }

        /// <summary>
        /// A new move starts from the user's own site.
        /// </summary>
        public void LoadNewInventoryPartOfflineMove()
        {
            // Unhooking the old row stops its later changes from marking the new form changed.
            if (MobileOutgoingStock != null)
            {
                MobileOutgoingStock.PropertyChanged -= OutgoingStock_PropertyChanged;
            }

            // Pending changes of the previous row are dropped before the new one is attached, so a
            // cancelled move is not submitted with it.
            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            HasChanges = false;

            // FromContract is set before the event is hooked, so this default does not mark the
            // form changed.
            MobileOutgoingStock = new MobileInvPartOfflineMoveRow { FromContract = _user.Contract };
            _updateHandler.Attach(MobileOutgoingStock);
            MobileOutgoingStock.PropertyChanged += OutgoingStock_PropertyChanged;
        }

        private void OutgoingStock_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change marks the form changed, including the defaults that
            // OnSaveChangesAsync writes.
            HasChanges = true;
        }

        protected override Task<bool> OnValidateAsync()
        {
            // Earlier messages are cleared so only this run's failures show.
            Form.ClearValidation();
            bool valid = Form.ValidateRequiredFields();

            // A missing quantity counts as 0 and fails here as well as in the required check. For
            // example, null, 0 or -2 fail and 0.5 passes.
            if ((MobileOutgoingStock.Quantity ?? 0) <= 0)
            {
                Form.SetFieldInvalid(ObservableBase.Path<double?>(() => MobileOutgoingStock.Quantity), new[] { Resources.ValueNeedsToBeGreaterThanZero });
                valid = false;
            }

            // The checks are synchronous; the task only fits the async override.
            return Task.FromResult(valid);
        }

        /// <summary>
        /// Blank key columns get their defaults, as for incoming moves, before the move is stored and
        /// the stock lowered. The saved row stays loaded so its QR code can be shown.
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            // The ?? keeps any value already set and only replaces null. The key columns below
            // also treat empty strings as blank.
            MobileOutgoingStock.Source = MobileOutgoingStock.Source ?? "SENDER";
            MobileOutgoingStock.EntryMode = MobileOutgoingStock.EntryMode ?? "MANUAL";
            // A new id is a GUID written as 32 hex digits without hyphens (format "N"). An
            // existing id is kept, so saving again keeps the same move id.
            MobileOutgoingStock.ExternalOfflineMoveId = MobileOutgoingStock.ExternalOfflineMoveId ?? System.Guid.NewGuid().ToString("N");
            MobileOutgoingStock.SerialNo = string.IsNullOrEmpty(MobileOutgoingStock.SerialNo) ? "*" : MobileOutgoingStock.SerialNo;
            MobileOutgoingStock.LotBatchNo = string.IsNullOrEmpty(MobileOutgoingStock.LotBatchNo) ? "*" : MobileOutgoingStock.LotBatchNo;
            MobileOutgoingStock.WaivDevRejNo = string.IsNullOrEmpty(MobileOutgoingStock.WaivDevRejNo) ? "*" : MobileOutgoingStock.WaivDevRejNo;
            MobileOutgoingStock.ConfigurationId = string.IsNullOrEmpty(MobileOutgoingStock.ConfigurationId) ? "*" : MobileOutgoingStock.ConfigurationId;
            MobileOutgoingStock.EngChgLevel = string.IsNullOrEmpty(MobileOutgoingStock.EngChgLevel) ? "1" : MobileOutgoingStock.EngChgLevel;
            MobileOutgoingStock.ActivitySeq = MobileOutgoingStock.ActivitySeq ?? 0;

            // The move is stored first and the stock lowered after, so if the stock update throws,
            // the move is already submitted.
            await _updateHandler.SubmitChangesAsync();
            await _stockMoveHandler.UpdateInventoryPartOfflineMoveStockQuantityAsync(MobileOutgoingStock, StockLevel.Decrease);
        }

        protected override void OnCancelChanges()
        {
            // The base handling runs first, then a fresh row replaces the edited one.
            base.OnCancelChanges();
            LoadNewInventoryPartOfflineMove();
        }
    }
}
