/*
 * Shows the surveys linked to the current execution instance of a work task and opens one when
 * chosen. ListData is reloaded through the same entry point whenever the execution instance
 * changes and whenever the page or the action is navigated to; leaving the action does nothing.
 * OpenSurveyCommand passes the chosen SurveySummary to ListData, which does the opening.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class QuestionnaireViewModel : ExecutionInstanceViewModel, IQuestionnaireViewModel, IActionNavigationAware
    {
        public ICommand OpenSurveyCommand { get; private set; }

        public QuestionnaireViewModel(
            SurveysListData listData,
            IWorkTaskContext workTaskContext,
            IEventAggregator eventAggregator) : base(workTaskContext, eventAggregator)
        {
            ListData = listData;
            OpenSurveyCommand = Command.FromMethod<SurveySummary>(OpenSurvey);
        }

        /// <summary>
        /// Being async void, the caller regains control at the first await and cannot observe when
        /// or whether the load finishes, so each trigger starts its own load.
        /// </summary>
        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);

            // The entry point is keyed by the execution instance, task and work order sequences,
            // with workflow type AD.
            await ListData.LoadAsync(SurveyEntryPoint.ForExecutionInstance(
                ExecutionInstanceSeq,
                TaskSeq,
                MobileWorkOrderSeq,
                MobileWorkflowType.AD));
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            await ListData.LoadAsync(SurveyEntryPoint.ForExecutionInstance(
                ExecutionInstanceSeq,
                TaskSeq,
                MobileWorkOrderSeq,
                MobileWorkflowType.AD));
        }

        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e,
            IDictionary<string, object> state)
        {
        }

        public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e,
            IDictionary<string, object> state)
        {
            // Action navigation reuses the page handler so both paths load the list the same way.
            this.OnNavigatedTo(e, state);
        }

        public SurveysListData ListData { get; }

        private async void OpenSurvey(SurveySummary summary)
        {
            await ListData.OpenSurveyAsync(summary);
        }
    }
}
