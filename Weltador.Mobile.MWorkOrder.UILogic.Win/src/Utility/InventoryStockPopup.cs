/*
 * Opens single-step wizard dialogs for unplanned outgoing and incoming stock. Each method takes a
 * wizard step control for its step type, binds it to a view model resolved from the Unity
 * container, wraps it in a one-entry navigation list and awaits the wizard controller. The
 * outgoing path loads the given move row into its view model before the dialog opens. The incoming
 * path reads QR code data back from its view model after the dialog closes.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog;
using Unity;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Utility
{
    public class InventoryStockPopup : IInventoryStockPopup
    {
        private readonly IWizardController _wizardController;
        private readonly IUnityContainer _unityContainer;
        private readonly IWizardStepViewController _wizardStepViewController;
        public InventoryStockPopup(IWizardController wizardController, IUnityContainer unityContainer, IWizardStepViewController wizardStepViewController)
        {
            _wizardController = wizardController;
            _unityContainer = unityContainer;
            _wizardStepViewController = wizardStepViewController;
        }

        public async Task<bool> ShowUnplannedOutgoingStockQRCode(MobileInvPartOfflineMoveRow inventoryPartOfflineMove)
        {

            var navigationList = new NavigationList<NavigationOption>();
            var navigationOption = new NavigationOption();

            var unplannedOutgoingStockFromMobileWarehouseDialog = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.UnplannedOutgoingStockForReciever);
            var unplannedOutgoingStockFromMobileWarehouseViewModel =
                _unityContainer.Resolve<UnplannedOutgoingStockFromMobileWarehouseDialogItemViewModel>();
            // The setup is awaited before the view model becomes the DataContext, so the control
            // is bound only after the move row has been loaded.
            await unplannedOutgoingStockFromMobileWarehouseViewModel.SetupDataAsync(inventoryPartOfflineMove);
            unplannedOutgoingStockFromMobileWarehouseDialog.DataContext = unplannedOutgoingStockFromMobileWarehouseViewModel;

            navigationOption.Control = unplannedOutgoingStockFromMobileWarehouseDialog;
            navigationList.Add(navigationOption);
            // The boolean from the wizard controller is returned unchanged.
            var returnToNextStep =
                await _wizardController.OpenWizardDialog(navigationList);
            return returnToNextStep;

        }

        public async Task<string> ShowUnplannedIncomingStockQRCode()
        {

            var navigationList = new NavigationList<NavigationOption>();
            var navigationOption = new NavigationOption();

            var unplannedIncomingStockFromMobileWarehouseDialog = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.UnplannedIncomingStockFormReciever);
            var unplannedIncomingStockFromMobileWarehouseViewModel =
                _unityContainer.Resolve<UnplannedIncomingStockFromMobileWarehouseDialogItemViewModel>();
            // No setup call is made here; the view model is bound as resolved.
            unplannedIncomingStockFromMobileWarehouseDialog.DataContext = unplannedIncomingStockFromMobileWarehouseViewModel;

            navigationOption.Control = unplannedIncomingStockFromMobileWarehouseDialog;
            navigationList.Add(navigationOption);
            var returnToNextStep =
                await _wizardController.OpenWizardDialog(navigationList);
            // The && is evaluated before ?:, so QRCodeData is returned only when the dialog result
            // is true and the view model is not null; any other case yields null.
            return returnToNextStep && unplannedIncomingStockFromMobileWarehouseViewModel != null ? unplannedIncomingStockFromMobileWarehouseViewModel.QRCodeData : null;

        }
    }
}
