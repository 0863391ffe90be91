/*
 * Extends the summary definition controller with building a named form over any given data context
 * object.
 */
using WelriVio.UI.Forms;
using WelriVio.UI.Summaries;

namespace WelriVio.Framework.UI
{
    public interface IUiController : ISummaryDefController
    {
        FormBuilder<T> CreateFormBuilder<T>(T dataContext, string formName);
    }
}
