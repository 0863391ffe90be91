/*
 * Backs the form for recording unplanned outgoing stock. Navigating to the page loads a new
 * offline inventory part move into the form data. Saving waits for the form data save. Only when
 * that save reports success is the saved outgoing stock shown in a QR code popup, after which a
 * fresh move is loaded for the next entry. Cancel is forwarded to the form data.
 */
using Weltador.Mobile.MWorkOrder.Core;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Forms;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails
{
    public class UnplannedOutgoingStockViewModel
        : FormDataViewModel<UnplannedOutgoingStockFormData>, IUnplannedOutgoingStockViewModel, INavigationAware
    {
        public const string EditingGroupName = "StockMoveInventory";
        private readonly IInventoryStockPopup _inventoryStockPopup;
        public UnplannedOutgoingStockViewModel(UnplannedOutgoingStockFormData formData, IEventAggregator eventAggregator, IInventoryStockPopup inventoryStockPopup) : base(eventAggregator)
        {
            this.EditingGroup = EditingGroupName;
            _inventoryStockPopup = inventoryStockPopup;
            this.FormData = formData;
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            FormData.LoadNewInventoryPartOfflineMove();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }

        protected async override Task OnSaveChangesAsync()
        {
            // On a false result there is no popup and no new move is loaded, so the unsaved
            // entries stay on the form.
            var result = await FormData.SaveChangesAsync();
            if (result)
            {
                await _inventoryStockPopup.ShowUnplannedOutgoingStockQRCode(FormData.MobileOutgoingStock);
                // This runs only after the popup task completes, so the popup is given
                // MobileOutgoingStock of the saved move before a new move replaces it.
                FormData.LoadNewInventoryPartOfflineMove();
            }
        }

        protected async override Task OnCancelChangesAsync()
        {
            await FormData.CancelChangesAsync();
        }
    }
}
