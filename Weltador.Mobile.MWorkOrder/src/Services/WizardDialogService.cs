/*
 * Turns a list of DialogParam steps into wizard pages and shows them in a WizardDialog. OpenDialog
 * first has PrepareWizard map each step type to a page: either a title plus form data, or a survey
 * entry. Steps that do not apply are skipped. An Error step shows an alert and aborts the whole
 * wizard. Only when at least one page remains does ShowWizard open the dialog through the current
 * activity's support fragment manager. The dependencies reach the fields through Initialize, which
 * the constructor's Resolver.BuildUp call is there to trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V4.App;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoActions;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens.Dialogs;
using Prism.Events;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Forms;
using WelriVio.UI.Model;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Services
{
    /// <summary>
    /// One wizard page. A form page has Title and FormData set. A survey page has IsSurvey set and
    /// its SurveyNavParam in AdditionalData.
    /// </summary>
    public class WizardNavigationParameters
    {
        public DialogParam DialogParameters { get; set; }
        public FormData FormData { get; set; }
        public string Title { get; set; }
        public object AdditionalData { get; set; }
        public bool IsSurvey { get; set; }
    }

    public class WizardDialogService : IWizardDialogService
    {
        private IDataHandler _dataHandler;
        private INavigationService _navigationService;
        private IUpdateHandler _updateHandler;
        private IUiController _uiController;
        private IUser _userInfo;
        private IExecutionInstanceHandler _executionInstanceHandler;
        private IAppLookupService _appLookupService;
        private IAppNavigationService _appNavigationService;
        private IEventAggregator _eventAggregator;
        private IMeasurementsHandler _measurementsHandler;
        private IUiMetaModel _uiMetaModel;
        private IAppPermissions _permissions;
        private IDialogService _dialogService;
        private ISettings _settings;

        public WizardDialogService()
        {
            // Initialize carries Unity's InjectionMethod attribute, and building up this instance
            // is how every field gets its value.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IDataHandler dataHandler, INavigationService navigationService, IUpdateHandler updateHandler, IUiController uiController
            , IUser userInfo, IAppLookupService appLookupService, IExecutionInstanceHandler executionInstanceHandler, IAppNavigationService appNavigationService
            , IEventAggregator eventAggregator, IMeasurementsHandler measurementsHandler, IUiMetaModel uiMetaModel, IAppPermissions permissions, IDialogService dialogService, ISettings settings)
        {
            _dataHandler = dataHandler;
            _navigationService = navigationService;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _executionInstanceHandler = executionInstanceHandler;
            _userInfo = userInfo;
            _appLookupService = appLookupService;
            _appNavigationService = appNavigationService;
            _eventAggregator = eventAggregator;
            _measurementsHandler = measurementsHandler;
            _uiMetaModel = uiMetaModel;
            _permissions = permissions;
            _dialogService = dialogService;
            _settings = settings;
        }

        /// <summary>
        /// Results: no steps gives true. A null from PrepareWizard means an error alert was shown,
        /// which gives false. Steps that all got skipped give true with no dialog. Otherwise the
        /// result is whatever the wizard returns.
        /// </summary>
        public async Task<bool> OpenDialog(List<DialogParam> steps)
        {
            if (!steps.HasAny()) return true;
            var parameters = await PrepareWizard(steps);
            if (parameters == null) return false;
            if (!parameters.Any()) return true;
            return await ShowWizard(parameters);
        }

        /// <summary>
        /// Pages keep the order of the input steps. A `continue` inside the switch skips the
        /// current step and moves to the next one.
        /// </summary>
        private async Task<List<WizardNavigationParameters>> PrepareWizard(List<DialogParam> steps)
        {
            var parameters = new List<WizardNavigationParameters>();
            foreach (var step in steps)
            {
                // Skip steps that need an execution instance when there is none
                if ((step.WorkTask == null || step.WorkTask?.JtExecutionInstance == null)
                     && (step.StepType == WizardStepType.ConfirmAction || step.StepType == WizardStepType.SurveyForLocation)) continue;

                // Initialize parameter for wizard step
                var parameter = new WizardNavigationParameters { DialogParameters = step };
                // Open report in window for completion
                switch (step.StepType)
                {
                    // The report-in form is created in work-order-completion mode.
                    case WizardStepType.ReportIn:
                        parameter.Title = Resources.ReportIn;
                        parameter.FormData = new ReportInFormData(_dataHandler, _updateHandler, _uiController, _appLookupService) { IsCompletingWorkOrder = true };
                        break;
                    case WizardStepType.Signature:
                        parameter.Title = Resources.CustomerSignature;
                        parameter.FormData = new CustomerSignatureFormData(_dataHandler, _updateHandler, _uiController, _userInfo);
                        break;
                    case WizardStepType.EngnrSignature:
                        parameter.Title = Resources.MySignature;
                        parameter.FormData = new EngineerSignatureFormData(_dataHandler, _updateHandler, _uiController, _userInfo);
                        break;
                    // Title by state: Cancelled gives the cancel-process text, Incomplete gives
                    // the incomplete-process text, and any other state gives the complete text.
                    case WizardStepType.ConfirmAction:
                        parameter.Title = step.WorkTask.JtExecutionInstance.Objstate switch
                        {
                            JtExecutionInstanceStates.Cancelled => Resources.CancelWorkOrderProcess,
                            JtExecutionInstanceStates.Incomplete => Resources.IncompleteWorkOrderProcess,
                            _ => Resources.CompleteWorkOrder,
                        };
                        parameter.FormData = new ReportInFindKeepFormData(_dataHandler, _updateHandler, _uiController, _executionInstanceHandler, _settings);
                        break;
                    case WizardStepType.SurveyForLocation:
                        // step.Parameter must be ExecutionInstanceTransitionOptions here; its
                        // transition selects the survey workflow type.
                        var entryPoint = SurveyEntryPoint.ForExecutionInstance(step.WorkTask.JtExecutionInstance.ExecutionInstanceSeq, step.WorkTask.TaskSeq, step.WorkTask.MobileWorkOrder.MobileWorkOrderSeq,
                            ((ExecutionInstanceTransitionOptions) step.Parameter).Transition.ToMobileWorkflowType());
                        // Skipped when no entry point exists or when the data handler counts zero
                        // surveys for it.
                        if (entryPoint == null || await _dataHandler.GetSurveyCountAsync(entryPoint) == 0) continue;
                        parameter.IsSurvey = true;
                        parameter.AdditionalData = SurveyNavParam.ForSurveyEntryPoint(entryPoint);
                        break;
                    // Both completion survey types share GetCompletionSurvey, and a null result
                    // skips the step.
                    case WizardStepType.CloseCompletionSurvey:
                    case WizardStepType.IncompleteCompletionSurvey:
                        parameter = await GetCompletionSurvey(step, parameter);
                        if (parameter == null) continue;
                        break;
                    case WizardStepType.Materials:
                        parameter.Title = Resources.Materials;
                        // The caller supplies the form in step.Parameter. If that is null, the
                        // check after the switch drops the page.
                        parameter.FormData = (FormData) parameter.DialogParameters.Parameter;
                        break;
                    case WizardStepType.IssueMaterial:
                        parameter.Title = Resources.Materials;
                        parameter.FormData = new MaterialsIssueFormData(_updateHandler, _uiController);
                        break;
                    case WizardStepType.UnissueMaterial:
                        parameter.Title = Resources.Unissue;
                        parameter.FormData = new MaterialsUnissueFormData(_updateHandler, _uiController);
                        break;
                    case WizardStepType.ConfirmTransitionReason:
                        // Started and OnHold both show the incomplete title, NotStarted shows
                        // reject, and any other state shows the on-hold reason title.
                        parameter.Title = step.WorkTask.JtExecutionInstance.Objstate switch
                        {
                            JtExecutionInstanceStates.Started => Resources.InComplete,
                            JtExecutionInstanceStates.NotStarted => Resources.Reject,
                            JtExecutionInstanceStates.OnHold => Resources.InComplete,
                            _ => Resources.OnHoldReason,
                        };
                        parameter.FormData = new TransitionReasonFormData(_dataHandler, _uiController);
                        break;
                    case WizardStepType.MeterSetup:
                        parameter.Title = Resources.MeterSetup;
                        parameter.FormData = new MeasurementMeterSetupChangeFormData(_dataHandler, _uiController, _updateHandler, _measurementsHandler, _userInfo, _uiMetaModel);
                        break;
                    case WizardStepType.MeterRollover:
                        parameter.Title = Resources.ChangeMeterRollover;
                        parameter.FormData = new MeasurementMeterRolloverFormData(_dataHandler, _uiController, _updateHandler, _userInfo, _permissions);
                        break;
                    case WizardStepType.CancelStep:
                        parameter.Title = Resources.CancelStep;
                        parameter.FormData = new CancelTaskStepReasonFormData(_dataHandler, _uiController);
                        break;
                    // The step's Parameter text is shown as an alert. Returning null then discards
                    // every page prepared so far, so OpenDialog returns false.
                    case WizardStepType.Error:
                        var navigationParameters = new WizardNavigationParameters
                        {
                            DialogParameters = new DialogParam
                            {
                                Parameter = step.Parameter
                            }
                        };
                        await ShowErrorDialog(navigationParameters);
                        return null;
                    // Step types without a case produce no page.
                    default: continue;
                }
                // A page is kept only if it has a form or is a survey.
                if (parameter.FormData != null || parameter.IsSurvey) parameters.Add(parameter);
            }
            return parameters;
        }

        /// <summary>
        /// The sequence numbers come straight from the WorkTask rather than through
        /// JtExecutionInstance. IncompleteCompletionSurvey maps to the incomplete workflow, and any
        /// other step type maps to the close workflow. The return value is the same parameter
        /// object updated, or null when there is nothing to survey.
        /// </summary>
        public async Task<WizardNavigationParameters> GetCompletionSurvey(DialogParam step, WizardNavigationParameters parameter)
        {
            var workFlow = step.StepType == WizardStepType.IncompleteCompletionSurvey ? MobileWorkflowType.IncompleteCompletionSurvey : MobileWorkflowType.CloseCompletionSurvey;
            var entryPoint = SurveyEntryPoint.ForExecutionInstance(step.WorkTask.ExecutionInstanceSeq, step.WorkTask.TaskSeq, step.WorkTask.MobileWorkOrderSeq, workFlow);
            if (entryPoint == null || await _dataHandler.GetSurveyCountAsync(entryPoint) == 0) return null;
            parameter.IsSurvey = true;
            parameter.AdditionalData = SurveyNavParam.ForSurveyEntryPoint(entryPoint);
            return parameter;
        }

        /// <summary>
        /// Shows the error dialog
        /// </summary>
        private async Task ShowErrorDialog(WizardNavigationParameters parameter)
        {
            // The message is the string form of the error step's Parameter.
            await Resolver.Resolve<WelriVio.UI.Services.IDialogService>().Alert(Resources.Error, parameter.DialogParameters.Parameter.ToString(), false);
        }

        private async Task<bool> ShowWizard(List<WizardNavigationParameters> parameters)
        {
            // The activity type is not known statically, so its SupportFragmentManager is looked
            // up by reflection. The wizard is not shown, and false is returned, when there is no
            // activity, no page, or no such property.
            var activity = ((WelriVio.UI.Services.NavigationService)_navigationService).CurrentActivity;

            if (activity != null && parameters != null && parameters.Any() && activity.GetType().GetProperty("SupportFragmentManager") != null)
            {
                // The property value is cast to the support-library FragmentManager that
                // WizardDialog is shown with.
                var fragMgr = (FragmentManager)((_navigationService as WelriVio.UI.Services.NavigationService)?.CurrentActivity).GetType().GetProperty("SupportFragmentManager").GetValue(activity);
                var dialog = WizardDialog.NewInstance(null, parameters);
                return await dialog.ShowAsync(fragMgr);
            }
            return false;
        }
    }
}
