using System;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Data;
using WelriVio.Framework.Data;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class TaskReturnViewModel : FormWithListViewModel<TaskReturnFormData, TaskReturnListData, ReturnSummary>, ITaskReturnViewModel
    {
        /// <summary>
        /// Used only to check, after a sync, whether the row behind the displayed return differs
        /// from what the form holds.
        /// </summary>
        readonly IDataHandler _data;
        public TaskReturnViewModel(TaskReturnFormData formData, TaskReturnListData listData, IDataHandler data, IWorkTaskContext workTaskContext, IEventAggregator eventAggregator) :
            base(formData, listData, workTaskContext, eventAggregator)
        {
            _data = data;
            ListData.RelatedFormData = FormData;
        }

        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);
            if (e.ChangeType != ExecutionInstanceChangeType.ExecutionInstance)
            {
                await ListData.LoadAsync(TaskSeq);
                // The list is reloaded first, then the form is reloaded from the current work
                // task.
                await FormData.ReloadAsync(WorkTaskContext.WorkTask);
            }
        }
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // Paired with the Unsubscribe in OnNavigatedFrom; UIThread delivery lets OnDataChanged
            // touch form and list data directly.
            EventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged, ThreadOption.UIThread);
            await ListData.LoadAsync(TaskSeq);
            // A null selection after loading leads to a new return in the form.
            ListData_OnItemSelected(ListData.SelectedItem);
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            // A nav pattern has not yet been established that satisfies this app 100%
            // This logic will ensure the DataChanged event is always unsubscribed when navigating from a work order view, 
            // while not performing the unsubscribe action when navigating to an external part. Without this check,
            // the event would unsubscribe after navigating away to an external process.
            if (e.Uri?.ToString() != "app://external")
            {
                EventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
            }
        }

        async void OnDataChanged(DataChangedEventArgs args)
        {
            // Three cheap checks run before the awaited row comparison: the cause must be "Sync",
            // a return must be loaded, and the change set must include that return's RowId. A
            // non-sync change or an empty form returns at once.
            if (args.Cause == "Sync"
                && FormData.Return != null
                && args.ChangeSet.HasChanges<MobileWorkOrderReturnsRow>(FormData.Return.RowId))
            {
                if (await _data.HasRowChanged(FormData.Return))
                {
                    // The form is refreshed before the list, mirroring the order in the
                    // execution-instance handler in reverse.
                    await FormData.ReloadAsync(WorkTaskContext.WorkTask);
                    await ListData.LoadAsync(TaskSeq);
                }
            }
        }

        protected async override void ListData_OnItemSelected(ReturnSummary item)
        {
            if (item == null)
            {
                await FormData.LoadNewReturn(WorkTaskContext.WorkTask);
            }
            else
            {
                // Within the work task, an existing return is identified by its line number alone.
                await FormData.LoadExistingReturnAsync(WorkTaskContext.WorkTask, item.Return.LineNo);
            }
        }

        #region IActionNavigationAware implementation

        /// <summary>
        /// Both action-navigation callbacks ignore the action arguments, so the subscribe and
        /// unsubscribe rules above apply unchanged.
        /// </summary>
        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedTo(e, state);
        }
        #endregion
    }
}
