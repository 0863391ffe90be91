/*
 * Edits and lists time reports for the work order of the current work task, with FormData holding
 * the report being edited and ListData the existing reports. Selecting a list item loads that
 * report into the form, or a blank one when nothing is selected. Navigating in reloads the list
 * and then applies the current selection, while non-state instance changes reload the list and
 * start a new report.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Navigation;
using Prism.Events;
using Windows.UI.Xaml.Navigation;
using ListData = Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions.TimeReportListData;
using FormData = Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions.TimeReportFormData;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class TimeReportViewModel : FormWithListViewModel<FormData, ListData, TimeReportSummary>,
        ITimeReportViewModel, IActionNavigationAware
    {
        public TimeReportViewModel(FormData formData,
            ListData listData, IWorkTaskContext workTaskContext, IEventAggregator eventAggregator)
            : base(formData, listData, workTaskContext, eventAggregator)
        {
            // Gives the list a reference to the form it feeds.
            ListData.RelatedFormData = FormData;
        }

        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);

            // A state change gets no reload; only other changes refresh the list and start a
            // blank report.
            if (e.ChangeType != ExecutionInstanceChangeType.State)
            {
                await ListData.LoadAsync(MobileWorkOrderSeq);

                await FormData.LoadNewTaskTimeReportAsync(WorkTaskContext.WorkTask);
            }
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            await ListData.LoadAsync(MobileWorkOrderSeq);

            // Runs after the list has loaded, so SelectedItem is read from the refreshed list;
            // null leads to a new report.
            ListData_OnItemSelected(ListData.SelectedItem);
        }

        protected override async void ListData_OnItemSelected(TimeReportSummary item)
        {
            if (item == null)
            {
                // This path keys the new report by work order sequence, unlike the instance-change
                // path, which passes the whole WorkTask.
                await FormData.LoadNewTaskTimeReportAsync(WorkTaskContext.WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
            }
            else
            {
                // For example, a selected item whose clocking sequence is 42 loads clocking 42 of
                // the current work order.
                await FormData.LoadExistingTaskTimeReportAsync(WorkTaskContext.WorkTask.MobileWorkOrder.MobileWorkOrderSeq,
                    item.TaskClocking.ClockingSeq);
            }
        }

        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e,
            IDictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e,
            IDictionary<string, object> state)
        {
            OnNavigatedTo(e, state);
        }
    }
}
