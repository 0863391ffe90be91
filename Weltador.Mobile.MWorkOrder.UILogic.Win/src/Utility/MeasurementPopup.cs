/*
 * Shows one-step wizard dialogs for measurement meters: a meter setup form and a meter rollover
 * step. Each method gets the step's user control from the step view controller and resolves a view
 * model from the Unity container. It then awaits the view model's async data setup and binds the
 * view model as the control's DataContext, so the control gets a view model whose setup has
 * finished. The control is wrapped in a one-item NavigationList and handed to the wizard
 * controller, whose boolean result decides what the caller gets back.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Utility
{    using System;
    using System.Threading.Tasks;
    using Weltador.Mobile.MWorkOrder.Core.Summaries;
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Data.Enumerations;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog;
    using Unity;

    public class MeasurementPopup : IMeasurementPopup
    {
        private readonly IWizardController _wizardController;
        private readonly IUnityContainer _unityContainer;
        private readonly IWizardStepViewController _wizardStepViewController;

        public MeasurementPopup(IWizardController wizardController, IUnityContainer unityContainer, IWizardStepViewController wizardStepViewController)
        {
            _wizardController = wizardController;
            _unityContainer = unityContainer;
            _wizardStepViewController = wizardStepViewController;
        }

        /// <summary>
        /// Returns the new meter id from the form, or null when the dialog result is false, the
        /// form data is null or the id is empty; oldMeter defaults to null and is passed to the
        /// view model unchanged.
        /// </summary>
        public async Task<string> ShowMeterSetupEdit(ObjectParameterSummary objectParameter, MeasurementSummary lastestMeasurement, MobileObjectMeasurementRow oldMeter = null)
        {
            NavigationList<NavigationOption> navigationList = new NavigationList<NavigationOption>();
            var navigationOption = new NavigationOption();

            var control = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.MeasurementMeterSetup);
            var viewModel = _unityContainer.Resolve<MeasurementMeterSetupDialogItemViewModel>();
            await viewModel.SetupDataAsync(objectParameter, lastestMeasurement, oldMeter);

            control.DataContext = viewModel;

            navigationOption.Control = control;
            navigationList.Add(navigationOption);

            // The checks short-circuit left to right, so the form data is only read after the
            // dialog returns true, and its id only once the data is known to be non-null.
            if (await _wizardController.OpenWizardDialog(navigationList, null)
                && viewModel.MeterSetupDialogFormData != null
                && !string.IsNullOrEmpty(viewModel.MeterSetupDialogFormData.NewMeterId))
            {
                return viewModel.MeterSetupDialogFormData.NewMeterId;
            }
            
            return null;
        }

        /// <summary>
        /// Returns the dialog's boolean result directly, with no view model data read afterwards.
        /// </summary>
        public async Task<bool> ShowChangeMeterRollover(MeasurementSummary lastMeasurement, EquipmentObjectParamRow equipmentObjectParam)
        {
            NavigationList<NavigationOption> navigationList = new NavigationList<NavigationOption>();
            var navigationOption = new NavigationOption();

            var control = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.MeasurementMeterRollover);
            var viewModel = _unityContainer.Resolve<MeasurementMeterRolloverDialogItemViewModel>();
            await viewModel.SetupDataAsync(lastMeasurement, equipmentObjectParam);

            control.DataContext = viewModel;

            navigationOption.Control = control;
            navigationList.Add(navigationOption);

            return await _wizardController.OpenWizardDialog(navigationList, null);
        }
    }
}
