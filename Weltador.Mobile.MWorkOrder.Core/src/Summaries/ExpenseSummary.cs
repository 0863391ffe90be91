/*
 * Wraps a posted task expense row and its cost category for display, raising a change notification
 * whenever either is replaced, and defines one four-row layout that reads the expense fields plus
 * the category description.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Shows information about an expense that has already been posted
    /// </summary>
    [Summary]
    public class ExpenseSummary : SummaryBase<ExpenseSummary>
    {
        private MobileTaskExpensesRow _expense;

        /// <summary>
        /// Information about the posted expense
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public MobileTaskExpensesRow Expense
        {
            get { return _expense; }
            set
            {
                // The notification is raised only when the new value differs from the current one
                // under !=, so reassigning the same row fires no event.
                if (_expense != value)
                {
                    _expense = value;
                    OnPropertyChanged(() => Expense);
                }
            }
        }

        private JtCostCategoryRow _costCategeory;

        [SummaryItem]
        public JtCostCategoryRow CostCategory
        {
            get { return _costCategeory; }
            set
            {
                if (_costCategeory != value)
                {
                    _costCategeory = value;
                    OnPropertyChanged(() => CostCategory);
                }
            }
        }

        /// <summary>
        /// Computed on each read and null when no cost category is set; it raises no change event
        /// of its own, since only the CostCategory setter notifies.
        /// </summary>
        public string CostCategoryDescription => CostCategory?.Description;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="expense"></param>
        /// <param name="costCategory"></param>
        public ExpenseSummary(MobileTaskExpensesRow expense, JtCostCategoryRow costCategory)
        {
            Expense = expense;
            CostCategory = costCategory;
        }

        /// <summary>
        /// Primary layout
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(
                Path(x => x.Expense.TransactionType),
                Path(x => x.Expense.CostAmount));

            // Binds to the derived description rather than the category row itself.
            builder.AddRow(
                Path(x => x.CostCategoryDescription));

            builder.AddRow(
                Path(x => x.Expense.CreatedDate));

            builder.AddRow(
                Path(x => x.Expense.ReportComment));
        }
    }
}
