using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    using System.Threading.Tasks;
    using Data;
    using Data.Interfaces;
    using Data.NavParams;
    using Forms.TaskActions;
    using Summaries;
    using WelriVio.Framework.Data;
    using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
    using WelriVio.Framework.UI;
    using WelriVio.Framework.UI.Lists;
    using Prism.Events;

    /// <summary>
    /// Hash set of expense models in work order
    /// </summary>
    public class ExpensesListData : ListData<ExpenseSummary>
    {
        private readonly IDataHandler _data;
        private WorkTaskKey _wtKey;

        /// <summary>
        /// Gets or sets the RelatedFormData.
        /// </summary>
        public ExpensesFormData RelatedFormData { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpensesListData"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="uiController">
        /// The UiController instance, to access UI changes.
        /// </param>
        /// <param name="eventAggregator">
        /// The event aggregator.
        /// </param>
        public ExpensesListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _data = data;
        }

        /// <summary>
        /// Loads the related model and updates the UI
        /// </summary>
        /// <param name="wtKey">The active work task key.</param>
        /// <returns>Task</returns>
        public Task LoadAsync(WorkTaskKey wtKey)
        {
            _wtKey = wtKey;
            // The key is stored before the update runs because OnUpdateAsync reads it.
            return UpdateAsync();
        }

        /// <summary>
        /// Updates the UI
        /// </summary>
        /// <returns></returns>
        protected override async Task OnUpdateAsync()
        {
            long? previousRowId = null;
            // The open form's expense is preferred over the list selection, so an edit in progress
            // stays selected.
            if (RelatedFormData != null && RelatedFormData.TaskExpense != null)
            {
                previousRowId = RelatedFormData.TaskExpense.RowId;
            }
            else if (SelectedItem != null)
            {
                previousRowId = SelectedItem.Expense.RowId;
            }

            if (_wtKey != null)
            {
                var expenses = await _data.GetWorkOrderTaskExpensesAsync(_wtKey.TaskSeq);

                ExpenseSummary reselect = null;
                using (Items.DeferRefresh())
                {
                    Items.Clear();

                    foreach (var previousExpense in expenses)
                    {
                        // Each expense's category is fetched one at a time inside the deferred
                        // refresh, so the view does not redraw until every category has been
                        // loaded.
                        var category = await _data.GetCostCategoryAsync(previousExpense.Site, previousExpense.CostCategoryId);
                        var listExpense = new ExpenseSummary(previousExpense, category);
                        Items.Add(listExpense);
                        // A null previousRowId never equals a row id, so nothing is reselected
                        // when there was no prior expense.
                        if (previousExpense.RowId == previousRowId)
                        {
                            reselect = listExpense;
                        }
                    }
                }
                // The selection is set after the deferred refresh ends, so it points at an item
                // the view already shows; with no match it becomes null.
                SelectedItem = reselect;
            }
            else
            {
                // With no work task key the list is emptied and the selection is left unchanged.
                Items.Clear();
            }
        }

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        /// <param name="args">The arguments.</param>
        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);
            if (args.ChangeSet.HasChanges<MobileTaskExpensesRow>())
            {
                await UpdateAsync();
            }
        }

        /// <summary>
        /// Compares item using Created Date
        /// </summary>
        /// <param name="x">Expense Summary X</param>
        /// <param name="y">Expense Summary Y</param>
        /// <returns>The result of comparing the created dates</returns>
        protected override int OnSortItem(ExpenseSummary x, ExpenseSummary y) => Comparer<System.DateTime?>.Default.Compare(x.Expense.CreatedDate, y.Expense.CreatedDate);
    }
}
