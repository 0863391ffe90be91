/*
 * Opens a one-step wizard dialog to issue or un-issue a material requisition line and reports the
 * dialog's bool result. Each method gets the step's user control by WizardStepType and resolves
 * the matching dialog view model from the Unity container. It gives that view model the material,
 * binds it as the control's DataContext, and wraps the control in a single NavigationOption passed
 * to the wizard controller.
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
    public class MaterialPopup : IMaterialPopup
    {
        #region Members

        /// <summary>
        /// These three collaborators come from the constructor. Together they supply the dialog
        /// host, the dialog view models and the step controls used by both methods.
        /// </summary>
        private readonly IWizardController _wizardController;
        private readonly IUnityContainer _unityContainer;
        private readonly IWizardStepViewController _wizardStepViewController;
        #endregion
        #region PublicMethods
        public MaterialPopup(IWizardController wizardController, IUnityContainer unityContainer, IWizardStepViewController wizardStepViewController)
        {
            _wizardController = wizardController;
            _unityContainer = unityContainer;
            _wizardStepViewController = wizardStepViewController;
        }
        /// <summary>
        /// The material is set on the view model before the view model becomes the DataContext. The
        /// task completes with OpenWizardDialog's bool once the dialog finishes.
        /// </summary>
        public async Task<bool> IssueMaterial(MobileMaterialReqLineRow material)
        {
            NavigationList<NavigationOption> options = new NavigationList<NavigationOption>();
            NavigationOption opt = new NavigationOption();
            UserControl materialIssuepopup = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.MaterialIssue);

            MaterialIssueDialogItemViewModel materialIssueDialogVM = _unityContainer.Resolve<MaterialIssueDialogItemViewModel>();
            materialIssueDialogVM.Material = material;
            materialIssuepopup.DataContext = materialIssueDialogVM;
            opt.Control = materialIssuepopup;
            options.Add(opt);
            return await _wizardController.OpenWizardDialog(options);

        }

        /// <summary>
        /// This mirrors IssueMaterial but uses the MaterialUnIssue step control and the un-issue
        /// view model.
        /// </summary>
        public async Task<bool> UnIssueMaterial(MobileMaterialReqLineRow material)
        {
            NavigationList<NavigationOption> options = new NavigationList<NavigationOption>();
            NavigationOption opt = new NavigationOption();
            UserControl materialIssuepopup = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.MaterialUnIssue);

            MaterialUnIssueDialogItemViewModel materialUnIssueDialog = _unityContainer.Resolve<MaterialUnIssueDialogItemViewModel>();
            materialUnIssueDialog.Material = material;
            materialIssuepopup.DataContext = materialUnIssueDialog;
            opt.Control = materialIssuepopup;
            options.Add(opt);

            return await _wizardController.OpenWizardDialog(options);
        }
        #endregion
    }
}
