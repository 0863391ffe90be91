/*
 * Shows wizard dialogs made of navigation steps, and runs questionnaire surveys as one-step
 * wizards. A survey run builds the questionnaire control and resolves its view model from the
 * container. It stores the survey request on the step and hands the step to OpenWizardDialog.
 * LoadSurvey is attached as the step's command and later loads either one survey or all surveys
 * for the entry point. When the dialog closes, the answer set is read back from the step's view
 * model to decide the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Win.Views.Dialogs;
using Prism.Events;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Utility;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog;
using WelriVio.UI;
using Unity;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;

namespace Weltador.Mobile.MWorkOrder.Win.Controllers
{
    public class WizardController : IWizardController
    {
        private readonly IWizardStepViewController _wizardStepViewController;
        private readonly IUnityContainer _unityContainer;
        private readonly IDataHandler _data;
        private readonly IEventAggregator _eventAggregator;

        public WizardController(IWizardStepViewController wizardStepViewController, IEventAggregator eventAggregator, IDataHandler data, IUnityContainer unityContainer)
        {
            _wizardStepViewController = wizardStepViewController;
            _eventAggregator = eventAggregator;
            _data = data;
            _unityContainer = unityContainer;
        }

        /// <summary>
        /// Returns true when the user completes the dialog and false when it is dismissed.
        /// cancelText is passed to the view model unchanged, and null is allowed.
        /// </summary>
        public async Task<bool> OpenWizardDialog(NavigationList<NavigationOption> stepItems, string cancelText = null)
        {
            // An empty step list counts as success, and no dialog is shown.
            if (!stepItems.HasAny())
            {
                return true;
            }
            var viewModel = new WizardDialogViewModel(_eventAggregator);
            viewModel.Steps = stepItems;
            viewModel.CancelText = cancelText;
            var wizardDialog = new WizardDialog
            {
                DataContext = viewModel
            };
            // The view model gets its navigation calls around the modal ShowAsync, so it can set
            // up before the dialog appears and clean up after it closes.
            viewModel.OnNavigatedTo(null, new Dictionary<string, object>());
            var result = await wizardDialog.ShowAsync();
            viewModel.OnNavigatedFrom(null, new Dictionary<string, object>());
            // add delay or detach event before issuing unload
            await Task.Delay(10);
            return !result.Dismissed;
        }

        /// <summary>
        /// The survey list is fetched without survey data just to check that surveyId exists for
        /// this entry point. An unknown id returns a no-surveys result and never opens a dialog.
        /// </summary>
        public async Task<SurveyResult> OpenSurveyAsync(SurveyEntryPoint entryPoint, string surveyId)
        {
            var surveys = await _data.GetSurveysAsync(entryPoint, includeSurveyData: false);
            if (!surveys.Any(x => x.Survey.SurveyId == surveyId))
                return SurveyResult.FromNoSurveys();

            var survey = new SurveyToShow() { EntryPoint = entryPoint, SurveyId = surveyId };
            return await OpenSurveyInnerAsync(survey);
        }

        /// <summary>
        /// Leaves SurveyId null, so LoadSurvey loads every survey for the entry point.
        /// </summary>
        public async Task<SurveyResult> OpenSurveysAsync(SurveyEntryPoint entryPoint)
        {
            var survey = new SurveyToShow() { EntryPoint = entryPoint};
            return await OpenSurveyInnerAsync(survey);
        }

        private async Task<SurveyResult> OpenSurveyInnerAsync(SurveyToShow survey)
        {
            var surveyNavOption = CreateSurveyNavigationOption(survey);

            var stepItems = new NavigationList<NavigationOption>();
            stepItems.Add(surveyNavOption);

            // The dialog is awaited before the view model is read, so CompletedAnswerSet holds
            // whatever the user answered before closing.
            var succesful = await OpenWizardDialog(stepItems);

            var viewModel = (QuestionaireUserControlViewModel)surveyNavOption.Control.DataContext;
            var answerSet = viewModel.CompletedAnswerSet;
            // A partially answered set is returned even when the dialog was dismissed. A completed
            // dialog returns the answer set as it is, which may be null. Only a dismissed dialog
            // with no partial answers is reported as cancelled.
            var isPartialyAnswered = answerSet is not null && answerSet.IsPartiallyAnswered;
            if (succesful || isPartialyAnswered)
            {
                return SurveyResult.FromAnswerSet(answerSet);
            }
            else
            {
                return SurveyResult.FromCancelled();
            }
        }

        /// <summary>
        /// Holds the survey request on the navigation option so that LoadSurvey can read it when
        /// the step's command runs.
        /// </summary>
        private class SurveyToShow
        {
            public SurveyEntryPoint EntryPoint { get; set; }
            public string SurveyId { get; set; }
        }

        /// <summary>
        /// The cast in OpenSurveyInnerAsync and LoadSurvey depends on this: the control's
        /// DataContext must be the resolved questionnaire view model, and AdditionalData must be
        /// the SurveyToShow.
        /// </summary>
        private NavigationOption CreateSurveyNavigationOption(SurveyToShow survey)
        {
            var control = _wizardStepViewController.GetWizardStepUserControl(WizardStepType.InStepQuestionnaire);
            var viewModel = _unityContainer.Resolve<QuestionaireUserControlViewModel>();
            var option = new NavigationOption();
            control.DataContext = viewModel;
            option.Control = control;
            option.Command = Command.FromMethod<NavigationOption>(LoadSurvey);
            option.AdditionalData = survey;
            return option;
        }

        /// <summary>
        /// Both casts throw if the option was not built by CreateSurveyNavigationOption.
        /// </summary>
        private void LoadSurvey(NavigationOption nxtStep)
        {
            var viewModel = (IQuestionnaireUserControlViewModel)nxtStep.Control.DataContext;
            var surveyToShow = (SurveyToShow)nxtStep.AdditionalData;
            // A null SurveyId means every survey for the entry point. Otherwise only the named
            // survey is loaded.
            if (surveyToShow.SurveyId == null)
            {
                viewModel.LoadSurveys(surveyToShow.EntryPoint);
                return;
            }
            viewModel.LoadSurvey(surveyToShow.EntryPoint, surveyToShow.SurveyId);
        }
    }
}
