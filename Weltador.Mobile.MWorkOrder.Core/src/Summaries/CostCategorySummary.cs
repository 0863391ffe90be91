using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Main summary about cost category.
    /// </summary>
    [Summary]
    public class CostCategorySummary : SummaryBase<CostCategorySummary>
    {
        JtCostCategoryRow _costCategory;
        /// <summary>
        /// Cost Category.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public JtCostCategoryRow CostCategory
        {
            get { return _costCategory; }
            set
            {
                // Assigning the same row again raises no notification.
                if (_costCategory != value)
                {
                    _costCategory = value;
                    OnPropertyChanged(() => CostCategory);
                }
            }
        }

        /// <summary>
        /// Default CostCategorySummary Constructor.
        /// </summary>
        /// <param name="costCategory"></param>
        public CostCategorySummary(JtCostCategoryRow costCategory)
        {
            CostCategory = costCategory;
        }


        /// <summary>
        /// Sets the default layout.
        /// </summary>
        /// <param name="builder">The summary layout builder.</param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // The default card stacks description above sales part number on two rows.
            builder.AddRow(Path((CostCategorySummary x) =>
                x.CostCategory.Description));

            builder.AddRow(Path((CostCategorySummary x) =>
                x.CostCategory.SalesPartNo));
        }

        /// <summary>
        /// Sets the layout of the lookup field.
        /// </summary>
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // The lookup field puts description and sales part number side by side on a single
            // row, unlike the two-row default layout.
            builder.AddRow(
                Path((CostCategorySummary x) => x.CostCategory.Description),
                Path((CostCategorySummary x) => x.CostCategory.SalesPartNo)
                );
        }
    }
}
