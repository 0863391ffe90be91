/*
 * Shows a one-step wizard dialog for a note on an object measurement row and returns the dialog's
 * bool result. MeasurementNote gets the MeasurementNote step control, resolves its view model from
 * the Unity container, and sets the measurement on it. It binds the view model as DataContext and
 * hands a single NavigationOption to the wizard controller.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog;
using Unity;
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Utility
{
    public class MeasurementNotePopup : IMeasurementNotePopup
    {
        private readonly IWizardController _wizardController;
        private readonly IUnityContainer _unityContainer;
        private readonly IWizardStepViewController _wizardStepViewController;

        public MeasurementNotePopup(IWizardController wizardController, IUnityContainer unityContainer, IWizardStepViewController wizardStepViewController)
        {
            _wizardController = wizardController;
            _unityContainer = unityContainer;
            _wizardStepViewController = wizardStepViewController;
        }

        /// <summary>
        /// The measurement is assigned before binding, so the dialog opens with it already set. The
        /// result is whatever OpenWizardDialog returns once the dialog closes.
        /// </summary>
        public async Task<bool> MeasurementNote(MobileObjectMeasurementRow measurement)
        {
            NavigationList<NavigationOption> options = new NavigationList<NavigationOption>();
            NavigationOption opt = new NavigationOption();
            UserControl materialIssuepopup = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.MeasurementNote);

            MeasurementNoteDialogItemViewModel materialIssueDialogVM = _unityContainer.Resolve<MeasurementNoteDialogItemViewModel>();
            materialIssueDialogVM.Measurement = measurement;
            materialIssuepopup.DataContext = materialIssueDialogVM;
            opt.Control = materialIssuepopup;
            options.Add(opt);
            return await _wizardController.OpenWizardDialog(options);
        }
    }
}
