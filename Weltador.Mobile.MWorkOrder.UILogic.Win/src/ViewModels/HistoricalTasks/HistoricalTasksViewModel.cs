using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Lists.HistoricalTasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Forms;
using Windows.UI.Xaml.Navigation;
using Prism.Events;
using WelriVio.UI;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.HistoricalTasks
{
    public class HistoricalTasksViewModel : FormWithListViewModel<HistoricalTaskFormData, HistoricalTaskListData, HistoricalTaskSummary>, IHistoricalTasksViewModel
    {
        public HistoricalTasksViewModel(IEventAggregator eventAggregator, HistoricalTaskFormData formData, HistoricalTaskListData listData): base(formData, listData, eventAggregator)
        {
            // Links the list data to this view model's own form data instance.
            ListData.RelatedFormData = FormData;
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            LoadHistoricalTasks(NavigationParameter<HistoricalExecutionInstancesNavParam>.FromNavigationParameter(e.Parameter));
        }

        private async void LoadHistoricalTasks(HistoricalExecutionInstancesNavParam param)
        {
            await ListData.LoadData(param);
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            if(e.Uri?.ToString() != "app://external")
            { 
                // An internal departure calls LoadData with null, while an external one leaves the
                // current list untouched.
                LoadHistoricalTasks(null);
            }
        }

        protected override void OnItemSelected(HistoricalTaskSummary item)
        {
            base.OnItemSelected(item);
            SelectedItemChangedNavigation(item);
        }
        private async void SelectedItemChangedNavigation(HistoricalTaskSummary selectedItem)
        {          
            // A selection that has a task loads by execution-instance sequence, task sequence and
            // originating intention; a null selection, or one without a task, clears the form.
            if (selectedItem?.HistoricalTask != null)
                await FormData.LoadExecutionInstanceAsync(selectedItem.HistoricalTask.ExecutionInstanceSeq, selectedItem.HistoricalTask.TaskSeq, selectedItem.OriginatingIntention);
            else
                FormData.Clear();
        }
    }
}
