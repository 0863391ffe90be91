/*
 * Opens a one-step wizard dialog for a parent-child work order. It gets the step control from the
 * step view controller and resolves a view model from the Unity container. Unlike the measurement
 * dialogs, it needs no async setup: the parent work order id and new work order row are assigned
 * straight to the view model. The view model is then bound as the control's DataContext, and the
 * control goes into a one-item NavigationList for the wizard controller.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog;
using Unity;
using System;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Utility
{
    public class ParentChildPopup : IParentChildPopup
    {
        private readonly IWizardController _wizardController;
        private readonly IUnityContainer _unityContainer;
        private readonly IWizardStepViewController _wizardStepViewController;

        public ParentChildPopup(IWizardController wizardController, IUnityContainer unityContainer, IWizardStepViewController wizardStepViewController)
        {
            _wizardController = wizardController;
            _unityContainer = unityContainer;
            _wizardStepViewController = wizardStepViewController;
        }

        /// <summary>
        /// parentWorkOrder may be null and is assigned as-is; the wizard controller's boolean
        /// result is returned unchanged.
        /// </summary>
        public async Task<bool> ParentChild(ActiveWorkOrderRow row, long? parentWorkOrder)
        {
            NavigationList<NavigationOption> navigationList = new NavigationList<NavigationOption>();
            var navigationOption = new NavigationOption();


            var control = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.ParentChildWorkOrder);
            var viewModel = _unityContainer.Resolve<ParentChildWorkOrderDialogItemViewModel>();
            viewModel.ParentWO = parentWorkOrder;
            viewModel.NewWorkOrder = row;
            control.DataContext = viewModel;
            navigationOption.Control = control;
            navigationList.Add(navigationOption);

            // Passes a cancel-confirmation prompt as the second argument, where the measurement
            // dialogs pass null.
            return await _wizardController.OpenWizardDialog(navigationList,
                        "Cancel new work order?"
                        );
        }
    }
}
