/*
 * Abstract common base that gives stock summaries one shared SummaryBase type argument.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using WelriVio.UI.Summaries;

    public abstract class StockSummaryBase : SummaryBase<StockSummaryBase>
    {
        protected StockSummaryBase()
        {
        }
    }
}
