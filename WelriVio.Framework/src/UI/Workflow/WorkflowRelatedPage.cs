/*
 * A related-page command that, once the base command has run, opens the metadata page as a popup
 * on a given workflow and sequence for the current record.
 */
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Navigation;
using WelriVio.Framework.UI.Pages;
using WelriVio.Framework.UI.RelatedPages;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Navigation;
using System.Threading.Tasks;
using INavigator = WelriVio.UI.Navigation.INavigator;

namespace WelriVio.Framework.UI.Workflow
{
    public sealed class WorkflowRelatedPage : RelatedPage
    {
        private readonly INavigator _navigator;
        private readonly CpiWorkflow _workflow;
        private readonly CpiWorkflowStep _step;
        /// <summary>
        /// Sent with the workflow name in the navigation parameter; the step itself is only checked
        /// for null.
        /// </summary>
        private readonly int _sequence;

        public WorkflowRelatedPage(ICommandExecutor commandExecutor, IExpressionRunner expressionRunner, INavigator navigator, string projectionName, CpiCommand command,
            CpiWorkflow workflow, CpiWorkflowStep step, int sequence) :
            base(commandExecutor, expressionRunner, projectionName, command)
        {
            _workflow = workflow;
            _step = step;
            _sequence = sequence;
            _navigator = navigator;
            IsEnabled = true;
        }

        protected override async Task OnExecuteAsync()
        {
            // Navigation waits until the base execution finishes; if that throws, no navigation
            // happens.
            await base.OnExecuteAsync();
            await NavigateToWorkflowStep();
        }

        private async Task NavigateToWorkflowStep()
        {
            if (_step != null)
            {
                // The page values carry only the primary key of the default view data's record;
                // with no view data or record, FromPrimaryKey receives null.
                var pageValues = PageValues.FromPrimaryKey(PageData.DefaultViewData?.Record?.ToPrimaryKey());
                var pageParam = MetadataPageNavParam.FromWorkflow(ProjectionName, _workflow.Name, _sequence, pageValues);
                await _navigator.NavigateToAsync(FrameworkLocations.MetadataPage, pageParam, NavigationMode.Popup);
            }
        }
    }
}
