using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.UI.Summaries;

namespace WelriVio.Framework.UI
{
  public partial class UiController
  {
    /// <summary>
    /// Shows the summary designer for the given layout variants; true when the user saved them.
    /// The platform controllers show it; without one nothing is designed.
    /// </summary>
    protected virtual Task<bool> ShowSummaryDefDesigner(IEnumerable<SummaryDef> summaryDefVariants, IEnumerable<object> exampleItems)
    {
      return Task.FromResult(false);
    }
  }
}
