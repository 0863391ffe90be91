/*
 * Keeps a linked-task list in step with the current task. ListData is reloaded for TaskSeq both
 * when the execution instance changes and when the view is navigated to. Action-navigation
 * callbacks are routed to the ordinary navigation handlers.
 */
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Prism.Events;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class LinkedTaskViewModel : ExecutionInstanceViewModel, ILinkedTaskViewModel, INavigationAware, IActionNavigationAware
    {
        /**
         * Constructors
         */
        public LinkedTaskViewModel(LinkedTaskListData listData, IWorkTaskContext workTaskContext,
            IEventAggregator eventAggregator)
            :
            base(workTaskContext, eventAggregator)
        {

            ListData = listData;
        }

        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            // The base handler runs before the load, so anything it updates is in place first.
            base.OnExecutionInstanceChanged(e);
            await ListData.LoadDataAsync((long)TaskSeq);
        }

        /**
         * Properties
         */
        public LinkedTaskListData ListData { get; }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e,state);
            // This is the same reload as on an instance change, so returning to the view refreshes
            // the list.
            await ListData.LoadDataAsync((long)TaskSeq);
        }

        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae,NavigationEventArgs e, IDictionary<string, object> state)
        {
            // The action arguments are ignored, so this behaves exactly like plain navigation
            // away.
            OnNavigatedFrom(e,state);
        }

        public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            // This calls the override above, so action navigation also triggers the reload.
            OnNavigatedTo(e, state);
        }
    }
}
