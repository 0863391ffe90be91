/*
 * Turns a list of dialog step descriptions into wizard pages and hands them to the wizard
 * controller to show. OpenDialog walks the steps in order, asks the step view controller for each
 * page's user control, fills its view model where the step needs options, and wraps it in a
 * NavigationOption. Questionnaire pages are only added when the data handler reports at least one
 * survey for the entry point. Their surveys are loaded later through the option's command, which
 * calls LoadSurvey with the entry point kept in AdditionalData.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity;
using Windows.UI.Xaml.Controls;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Utility;
using Prism.Commands;
using ViewModels = Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels;

namespace Weltador.Mobile.MWorkOrder.Win.Services
{
    public class WizardDialogService : IWizardDialogService
    {
        /// <summary>
        /// Collaborators supplied by the constructor: the data handler counts surveys, the step
        /// view controller creates page controls, the wizard controller shows the dialog and the
        /// Unity container creates questionnaire view models.
        /// </summary>
        private readonly IDataHandler _dataHandler;
        private readonly IWizardStepViewController _wizardStepViewController;
        private readonly IWizardController _wizardController;
        private readonly IUnityContainer _unityContainer;
        public WizardDialogService(IDataHandler dataHandler, IWizardStepViewController wizardStepViewController, IWizardController wizardController, IUnityContainer unityContainer)
        {
            _dataHandler = dataHandler;
            _wizardStepViewController = wizardStepViewController;
            _wizardController = wizardController;
            _unityContainer = unityContainer;
        }

        /// <summary>
        /// Returns whatever the wizard controller reports for the dialog; step types without a case
        /// here add no page, and survey steps without surveys add none either, so the list can end
        /// up shorter or empty.
        /// </summary>
        public async Task<bool> OpenDialog(List<DialogParam> steps)
        {
            var wizardSteps = new NavigationList<NavigationOption>();
            foreach (var dialog in steps)
            {
                // Null when Parameter is not ExecutionInstanceTransitionOptions; the hold and
                // in-step questionnaire cases read it without a check and then throw.
                var options = dialog.Parameter as ExecutionInstanceTransitionOptions;
                switch (dialog.StepType)
                {
                    case WizardStepType.HoldSuspendReject:
                        // The pool-keep flag comes from the work task, replacing any value already
                        // in the options before the hold page's view model receives them.
                        options.IsPoolKeep = dialog.WorkTask.IsPoolKeep;
                        var onHoldStep = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.HoldSuspendReject);
                        ((ViewModels.Dialog.OnHoldDialogItemViewModel)onHoldStep.DataContext).Options = options;
                        var navigationOption = new NavigationOption()
                        {
                            Control = onHoldStep
                        };
                        wizardSteps.Add(navigationOption);
                        break;

                    case WizardStepType.InStepQuestionnaire:
                        // The workflow type comes from the transition in the options, whereas the
                        // labor cases below derive it from the step type.
                        var entrypoints = SurveyEntryPoint.ForExecutionInstance(dialog.WorkTask.JtExecutionInstance.ExecutionInstanceSeq, dialog.WorkTask.TaskSeq, dialog.WorkTask.MobileWorkOrder.MobileWorkOrderSeq, options.Transition.ToMobileWorkflowType());
                        var completeSurvey = await GetSurveyStep(entrypoints);
                        if (completeSurvey != null)
                            wizardSteps.Add(completeSurvey);
                        break;

                    case WizardStepType.ChangeTaskLabor:
                    case WizardStepType.CompleteTaskLabor:
                        var laborsurvey = await GetCompletionSurvey(dialog);
                        if (laborsurvey != null)
                            wizardSteps.Add(laborsurvey);
                        break;

                    case WizardStepType.ReportInStep:
                    case WizardStepType.ReportView:
                    case WizardStepType.CustomerSignature:
                    case WizardStepType.EngineerSignature:
                    case WizardStepType.ReportInFindKeepDialog:
                        wizardSteps.Add(CreateNavigationOption(dialog.StepType));
                        break;

                    case WizardStepType.StartTask:
                        var option = CreateNavigationOption(WizardStepType.StartTask);
                        wizardSteps.Add(option);
                        break;
                    case WizardStepType.ChangeTaskWorkcenter:
                        var option2 = CreateNavigationOption(WizardStepType.ChangeTaskWorkcenter);
                        wizardSteps.Add(option2);
                        break;
                    case WizardStepType.StartAssignedTaskLabor:
                        var option3 = CreateNavigationOption(WizardStepType.StartAssignedTaskLabor);
                        wizardSteps.Add(option3);
                        break;
                    case WizardStepType.ChangeTaskResource:
                        var option4 = CreateNavigationOption(WizardStepType.ChangeTaskResource);
                        wizardSteps.Add(option4);
                        break;
                    case WizardStepType.ErrorMessage:
                        // An error page has no control; the message is the parameter's text,
                        // carried in AdditionalData as a WizardError.
                        wizardSteps.Add(new NavigationOption()
                        {
                            AdditionalData = new WizardError { Message = dialog.Parameter.ToString() }
                        });
                        break;
                    case WizardStepType.CancelTaskStep:
                        // Parameter must be CancelTaskStepOptions here, since the direct cast
                        // throws for any other type.
                        var cancelTask = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.CancelTaskStep);
                        ((ViewModels.Dialog.CancelTaskStepDialogItemViewModel)cancelTask.DataContext).Options = (CancelTaskStepOptions)dialog.Parameter;
                        NavigationOption cancelTaskNavigationOption = new NavigationOption()
                        {
                            Control = cancelTask
                        };
                        wizardSteps.Add(cancelTaskNavigationOption);
                        break;
                }
            }
            return await _wizardController.OpenWizardDialog(wizardSteps);
        }
        public async Task<NavigationOption> GetCompletionSurvey(DialogParam step)
        {
            // CompleteTaskLabor maps to Completion, and every other step type, which in OpenDialog
            // means ChangeTaskLabor, maps to Changelabor.
            var mobileworkflowtype = step.StepType == WizardStepType.CompleteTaskLabor ? MobileWorkflowType.Completion : MobileWorkflowType.Changelabor;
            var entryPoint = SurveyEntryPoint.ForExecutionInstance(step.WorkTask.ExecutionInstanceSeq,
                                                        step.WorkTask.TaskSeq,
                                                        step.WorkTask.MobileWorkOrderSeq,
                                                        mobileworkflowtype);

            return await GetSurveyStep(entryPoint);
        }

        private async Task<NavigationOption> GetSurveyStep(SurveyEntryPoint entryPoint)
        {
            // No entry point, or a survey count of zero, means no questionnaire page; the caller
            // then adds nothing for this step.
            if (entryPoint == null || await _dataHandler.GetSurveyCountAsync(entryPoint) == 0)
                return null;

            var survey = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.InStepQuestionnaire);
            // Each survey page gets a newly resolved view model, but its surveys are not loaded
            // yet: that waits for the command, which receives this NavigationOption and reads the
            // entry point back from AdditionalData.
            survey.DataContext = _unityContainer.Resolve<UILogic.Win.ViewModels.QuestionnaireControls.QuestionaireUserControlViewModel>();
            return new NavigationOption
            {
                Control = survey,
                Command = new DelegateCommand<NavigationOption>(LoadSurvey),
                AdditionalData = entryPoint
            };
        }

        /// <summary>
        /// Expects an option built by GetSurveyStep: AdditionalData must be a SurveyEntryPoint and
        /// the control's DataContext an IQuestionnaireUserControlViewModel, or the casts throw.
        /// </summary>
        public void LoadSurvey(NavigationOption nxtStep)
        {
            var entryPoint = (SurveyEntryPoint)nxtStep.AdditionalData;
            ((IQuestionnaireUserControlViewModel)nxtStep.Control.DataContext).LoadSurveys(entryPoint);
        }

        /// <summary>
        /// Wraps the control the step view controller returns for this step type, keeping the view
        /// model that control already has; used for the steps that need no options.
        /// </summary>
        private NavigationOption CreateNavigationOption(WizardStepType wizardStepType)
        {
            var navigationOption = new NavigationOption();
            var wizardStep = _wizardStepViewController.GetWizardStepUserControl(wizardStepType);
            wizardStep.DataContext = wizardStep.DataContext;
            navigationOption.Control = wizardStep;
            return navigationOption;
        }


    }
}
