/*
 * Drives an expenses screen that pairs a list of expense summaries with one edit form for the
 * current work task. The list and form are reloaded when the task changes or the page is navigated
 * to. Whenever a selection is applied, the form loads either a blank new expense (nothing
 * selected) or the selected expense by its transaction id. Action-navigation callbacks forward to
 * the ordinary page navigation handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Navigation;
using Prism.Events;
using Windows.UI.Xaml.Navigation;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class ExpensesViewModel : FormWithListViewModel<ExpensesFormData, ExpensesListData, ExpenseSummary>, IExpensesViewModel, IActionNavigationAware
    {
        public ExpensesViewModel(ExpensesFormData formData, ExpensesListData listData, IWorkTaskContext workTaskContext, IEventAggregator eventAggregator) :
            base(formData, listData, workTaskContext, eventAggregator)
        {
            // Hands the list the same form instance this view model edits, so both work on one
            // shared form object.
            ListData.RelatedFormData = FormData;
        }

        /// <summary>
        /// The list loads before the form, and both are keyed on the current work task.
        /// </summary>
        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);

            // A details refresh skips reloading, so the current list and form stay as
            // they are.
            if (e.ChangeType != ExecutionInstanceChangeType.Details)
            {
                await ListData.LoadAsync(WorkTaskContext.WorkTask.ToKey());
                await FormData.ReloadAsync(WorkTaskContext.WorkTask);
            }

            if (WorkTaskContext.WorkTask != null)
            {
                // An existing selection is kept; only when nothing is selected is the first item
                // picked, which stays null for an empty list.
                if (ListData.SelectedItem == null)
                {
                    ListData.SelectedItem = ListData.Items.FirstOrDefault();
                }
            }
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            await ListData.LoadAsync(WorkTaskContext.WorkTask.ToKey());

            // Runs the current selection, possibly null, through the selection handler so the form
            // matches the freshly loaded list, giving a blank new expense when nothing is
            // selected.
            ListData_OnItemSelected(ListData.SelectedItem);
        }
        
        /// <summary>
        /// Both branches key the form by the work order's sequence number, and an existing expense
        /// is also identified by its transaction id.
        /// </summary>
        protected override async void ListData_OnItemSelected(ExpenseSummary item)
        {
            if (item == null)
            {
                await FormData.LoadNewExpense(WorkTaskContext.WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
            }
            else
            {
                await FormData.LoadExistingExpenseAsync(WorkTaskContext.WorkTask.MobileWorkOrder.MobileWorkOrderSeq, item.Expense.TransactionId);
            }
        }

        /// <summary>
        /// The action arguments are ignored, and only the page navigation arguments are passed on.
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
