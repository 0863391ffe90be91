/*
 * Displays a saved unplanned outgoing move, read only, for the receiving side. The constructor
 * builds the form once with the row's fields and sets it read-only.
 * LoadNewInventoryPartOfflineMove only swaps the shown row and marks it unchanged, so nothing here
 * edits or saves the move.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails
{
    /// <summary>
    /// Shows a saved outgoing move, read only, beside the QR code the receiver scans.
    /// </summary>
    public class UnplannedOutgoingStockForRecieverFormData : FormData
    {
        private const string FormName = "UnplannedOutgoingStockForReciever";

        private readonly IUiController _uiController;
        /// <summary>
        /// Each new row raises PropertyChanged so the fields bound through the builder paths
        /// refresh.
        /// </summary>
        private MobileInvPartOfflineMoveRow _mobileOutgoingStock;

        public UnplannedOutgoingStockForRecieverFormData(IUiController uiController)
        {
            _uiController = uiController;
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
            var builder = _uiController.CreateFormBuilder<UnplannedOutgoingStockForRecieverFormData>(this, FormName);

            // No field is marked required, since nothing is entered here.
            builder.AddRowFields(x => x.MobileOutgoingStock);
            builder.SetLayout(new[]
                              {
                                  new[] { builder.Path(x => x.MobileOutgoingStock.PartNo) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.Description) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.FromContract) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.ToContract) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.LotBatchNo) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.SerialNo) },
                                  new[] { builder.Path(x => x.MobileOutgoingStock.Quantity) }
                              });
            // The edit state is set once and never changed, so every loaded move stays read-only.
            builder.Form.EditState = FieldEditState.ReadOnly;

            return builder.Form;
        }

        public void LoadNewInventoryPartOfflineMove(MobileInvPartOfflineMoveRow inventoryPartOfflineMove)
        {
            MobileOutgoingStock = inventoryPartOfflineMove;
            // The row is not watched for edits, so clearing the flag here keeps the shown move
            // from ever counting as changed.
            HasChanges = false;
        }
    }
}
