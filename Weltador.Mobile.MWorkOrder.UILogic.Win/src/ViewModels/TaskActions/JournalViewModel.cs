/*
 * Shows the journal entries for the current task's execution instance. The list reloads, keyed by
 * the task and execution-instance sequence numbers, both when the execution instance changes and
 * when the page is navigated to. Action-navigation callbacks forward to the ordinary page
 * handlers.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Navigation;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
	public class JournalViewModel : ExecutionInstanceViewModel, IJournalViewModel
	{
		public JournalsListData ListData { get; }

		public JournalViewModel(
            JournalsListData listData,
            IWorkTaskContext workTaskContext,
            IEventAggregator eventAggregator): base (workTaskContext, eventAggregator)
        {
            ListData = listData;
        }

        /// <summary>
        /// Every change type reloads the journal, detail-only changes included, and the base
        /// handler runs before the sequence numbers are read.
        /// </summary>
        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
		{
            base.OnExecutionInstanceChanged(e);
            await ListData.LoadAsync(TaskSeq, ExecutionInstanceSeq);
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
		{
			base.OnNavigatedTo(e, state);
			await ListData.LoadAsync(TaskSeq, ExecutionInstanceSeq);
		}

        /// <summary>
        /// The action arguments are ignored, and only the page navigation arguments reach the base
        /// handler.
        /// </summary>
        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedTo(e, state);
        }
    }
}
