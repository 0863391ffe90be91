/*
 * Backs the form for recording unplanned incoming stock. The constructor stores the popup service,
 * sets the editing group and form data, and adds a QR code action bound to a command. Each
 * navigation to the page has the form data load a new offline inventory part move. The QR action
 * awaits a string from the popup, passes it to the form data, and shows a message dialog when the
 * form data reports it could not use it. Save and cancel are forwarded to the form data.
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
    public class UnplannedIncomingStockViewModel
        : FormDataViewModel<UnplannedIncomingStockFormData>, IUnplannedIncomingStockViewModel, INavigationAware
    {
        /// <summary>
        /// The same group name is used by the outgoing stock view model.
        /// </summary>
        public const string EditingGroupName = "StockMoveInventory";
        private readonly IInventoryStockPopup _inventoryStockPopup;

        private FormDataAction _QRcodeButton;
        public Command SelectIncomingStockFromQRCodeCommand { get; private set; }

        public UnplannedIncomingStockViewModel(UnplannedIncomingStockFormData formData, IEventAggregator eventAggregator, IInventoryStockPopup inventoryStockPopup) : base(eventAggregator)
        {
            _inventoryStockPopup = inventoryStockPopup;
            this.EditingGroup = EditingGroupName;
            this.FormData = formData;

            //Code Button
            SelectIncomingStockFromQRCodeCommand = Command.FromMethod(OnSelectIncomingStockFromQRCodeCommand);
            // The command is created first because the action is constructed with it; adding the
            // action to the inherited Actions collection registers it with the form.
            _QRcodeButton = new FormDataAction(Resources.QRCode, (Symbol)(0xE12F), SelectIncomingStockFromQRCodeCommand);
            Actions.Add(_QRcodeButton);
        }

        /// <summary>
        /// This is async void because it is run through a command. A false result from
        /// SetIncomingQRCodedString leads to the UnableToReadQRCodeData message.
        /// </summary>
        private async void OnSelectIncomingStockFromQRCodeCommand()
        {
            var datastring = await _inventoryStockPopup.ShowUnplannedIncomingStockQRCode();
            if(!await FormData.SetIncomingQRCodedString(datastring))
                await ShowDialog(Resources.UnableToReadQRCodeData);
        }

        private void LoadNewInventoryPartOfflineMove()
        {
            FormData.LoadNewInventoryPartOfflineMove();
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // The base handling runs before the new move is loaded.
            base.OnNavigatedTo(e, state);
            LoadNewInventoryPartOfflineMove();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }

        protected async override Task OnSaveChangesAsync()
        {
            await FormData.SaveChangesAsync();
        }

        protected async override Task OnCancelChangesAsync()
        {
            await FormData.CancelChangesAsync();
        }

        /// <summary>
        /// The dialog has an empty title. The method returns true once the dialog has been shown,
        /// and its only caller ignores the result.
        /// </summary>
        private async Task<bool> ShowDialog(string warning)
        {
            bool result = false;
            var dialog = new MessageDialog(warning, string.Empty);
            result = true;
            await dialog.ShowAsync();
            return result;
        }
    }
}
