using WelriVio.AppData.Expressions;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.Execution.Pages;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.UI.RelatedPages
{
    /// <summary>
    /// An entry of a page's related pages: a command that takes the user to another page.
    /// </summary>
    public class RelatedPage : CpiCommandItem
    {
        public RelatedPage(ICommandExecutor commandExecutor, IExpressionRunner expressionRunner, string projectionName, CpiCommand command)
            : base(commandExecutor, expressionRunner, projectionName, command)
        {
        }
    }
}
