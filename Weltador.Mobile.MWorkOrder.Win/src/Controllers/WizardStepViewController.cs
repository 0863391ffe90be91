/*
 * Maps each wizard step type to a newly created dialog item control. Every call builds a new
 * instance, so each wizard step gets its own control. Callers may set the DataContext afterwards.
 * WizardController does this for the questionnaire step, replacing whatever DataContext the
 * control had with a QuestionaireUserControlViewModel resolved from its container.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Win.Views.Dialogs;
using Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls;
using WelriVio.Data;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Controllers
{
    public class WizardStepViewController : IWizardStepViewController
    {
        /// <summary>
        /// Returns a new control for the given step type, or an empty UserControl for types without
        /// a case.
        /// </summary>
        public UserControl GetWizardStepUserControl(WizardStepType type)
        {
            switch (type)
            {
                case WizardStepType.ReportInStep:
                    return new ReportInDialogItem();
                case WizardStepType.ReportView:
                    return new ReportViewDialogItem();
                case WizardStepType.CustomerSignature:
                    return new CustomerSignatureDialogItem();
                case WizardStepType.EngineerSignature:
                    return new EngineerSignatureDialogItem();
                // WizardController requests this type and casts the returned control's DataContext
                // to the questionnaire view model. Whatever control is returned here must
                // therefore work with that view model as its binding source.
                case WizardStepType.InStepQuestionnaire:
                    return new QuestionnaireUserControl();
                case WizardStepType.HoldSuspendReject:
                    return new OnHoldDialogItem();
                case WizardStepType.MaterialUnIssue:
                    return new MaterialUnIssueDialogItem();
                case WizardStepType.MaterialIssue:
                    return new MaterialIssueDialogItem();
                case WizardStepType.ReportInFindKeepDialog:
                    return new ReportInFindKeepDialogItem();
                case WizardStepType.SeparateRevisit:
                    return new RevisitDialogItem();
                case WizardStepType.ParentChildWorkOrder:
                    return new ParentChildWorkOrderDialogItem();
                case WizardStepType.MeasurementNote:
                    return new MeasurementNoteDialogItem();
                case WizardStepType.MeasurementMeterSetup:
                    return new MeasurementMeterSetupDialogItem();
                case WizardStepType.MeasurementMeterRollover:
                    return new MeasurementMeterRolloverDialogItem();
                case WizardStepType.UnplannedOutgoingStockForReciever:
                    return new UnplannedOutgoingStockForRecieverDialogItem();
                case WizardStepType.UnplannedIncomingStockFormReciever:
                    return new UnplannedIncomingStockFormRecieverDialogItem();
                case WizardStepType.CancelTaskStep:
                    return new CancelTaskStepReasonDialogItem();
                // Step types without a case give an empty UserControl. The wizard step still
                // appears but is blank, and no exception is thrown.
                default:
                    return new UserControl();
            }
        }
    }
}
