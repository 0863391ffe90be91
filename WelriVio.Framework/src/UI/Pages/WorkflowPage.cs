/*
 * Runs a workflow defined in metadata. The optional entity record is loaded with the navigation
 * filter, the available steps are fetched and sorted by sequence, the init command runs, and the
 * step with the requested start sequence is shown. For each step that names a page, a child page
 * is created, loaded and shown as ContentPage. NextAsync and PreviousAsync run the current step's
 * command before moving, and NextAsync on the last step runs the finish command instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Framework.UI.Pages
{
    /// <summary>
    /// A workflow: its steps for the record the page was opened on, each step showing the page its
    /// navigation names. Next and Previous run the step's commands and move between the steps.
    /// </summary>
    public class WorkflowPage : PageBase
    {
        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly IPageCreator _pageCreator;
        private readonly ICommandExecutor _commandExecutor;
        /// <summary>
        /// Each pair holds a step's sequence number as key and its definition as value; the list is
        /// kept sorted by that key.
        /// </summary>
        private List<KeyValuePair<int, CpiWorkflowStep>> _steps = new List<KeyValuePair<int, CpiWorkflowStep>>();
        /// <summary>
        /// -1 means no step is shown yet, and CurrentStep is then null.
        /// </summary>
        private int _currentIndex = -1;
        private PageBase _contentPage;

        public PageData Data { get; }
        public CpiWorkflow CpiWorkflow { get; private set; }
        public IReadOnlyList<KeyValuePair<int, CpiWorkflowStep>> Steps => _steps;
        public CpiWorkflowStep CurrentStep => _currentIndex >= 0 && _currentIndex < _steps.Count ? _steps[_currentIndex].Value : null;

        public PageBase ContentPage
        {
            get => _contentPage;
            private set => SetProperty(ref _contentPage, value);
        }

        public WorkflowPage(IEventAggregator eventAggregator, IDialogService dialogService, IMetadata metadata, IDataHandler data, ILogger logger,
            IPageCreator pageCreator, ICommandExecutor commandExecutor)
            : base(eventAggregator, dialogService)
        {
            _metadata = metadata;
            _data = data;
            _pageCreator = pageCreator;
            _commandExecutor = commandExecutor;
            Logger = logger;
            Classification = PageClassification.Workflow;
            Data = new PageData(logger, metadata, data) { Page = this };
        }

        public override async Task<bool> LoadPageAsync(NavigationParameter parameter)
        {
            var navParam = parameter as MetadataPageNavParam;
            CpiWorkflow = _metadata.FindWorkflow(navParam?.ProjectionName, navParam?.WorkflowName);
            if (CpiWorkflow == null)
            {
                return false;
            }

            ProjectionName = navParam.ProjectionName;
            Name = CpiWorkflow.Name;
            Data.Filter = navParam.Filter;
            if (CpiWorkflow.Entity != null)
            {
                Data.DataSource = EntityDataSource.FromEntity(_metadata, ProjectionName, CpiWorkflow.Entity);
                var query = new EntityQuery(Data.DataSource);
                Data.Filter?.Apply(query);
                if (!await CheckExecuteResult(await Data.DefaultViewData.Record.LoadRecordAsync(query, false, false)))
                {
                    return false;
                }
            }

            // The workflow's own available steps are preferred. When that call returns null, every
            // defined step is numbered from 1 in definition order, so three steps get keys 1, 2
            // and 3. With no defined steps either, the list is empty.
            _steps = await new Workflow.Workflow(_data, Data.DefaultViewData, ProjectionName, CpiWorkflow).GetAvailableWorkflowSteps()
                     ?? CpiWorkflow.Steps?.Select((step, i) => new KeyValuePair<int, CpiWorkflowStep>(i + 1, step)).ToList()
                     ?? new List<KeyValuePair<int, CpiWorkflowStep>>();
            _steps = _steps.OrderBy(x => x.Key).ToList();

            if (CpiWorkflow.InitCommand != null && !await RunCommandAsync(CpiWorkflow.InitCommand))
            {
                return false;
            }

            // A start sequence not found among the steps falls back to the first step; with no
            // steps at all, ShowStepAsync returns false.
            var start = _steps.FindIndex(x => x.Key == navParam.WorkflowStartSequence);
            return await ShowStepAsync(start < 0 ? 0 : start);
        }

        public async Task<bool> NextAsync()
        {
            if (CurrentStep?.NextCommand != null && !await RunCommandAsync(CurrentStep.NextCommand))
            {
                return false;
            }

            if (_currentIndex + 1 >= _steps.Count)
            {
                // On the last step, the page stays where it is, and the result is the finish
                // command's result, or true when there is no finish command.
                return CpiWorkflow.FinishCommand == null || await RunCommandAsync(CpiWorkflow.FinishCommand);
            }

            return await ShowStepAsync(_currentIndex + 1);
        }

        public async Task<bool> PreviousAsync()
        {
            // Previous is refused on the first step before its command runs.
            if (_currentIndex <= 0 || (CurrentStep?.PreviousCommand != null && !await RunCommandAsync(CurrentStep.PreviousCommand)))
            {
                return false;
            }

            return await ShowStepAsync(_currentIndex - 1);
        }

        private async Task<bool> ShowStepAsync(int index)
        {
            if (index < 0 || index >= _steps.Count)
            {
                return false;
            }

            _currentIndex = index;
            var step = _steps[index].Value;
            Title = step.Label ?? CpiWorkflow.Name;
            var args = step.Args;
            // A step that names no page clears the content and still counts as shown.
            if (args?.Page == null && args?.PageName == null)
            {
                ContentPage = null;
                return true;
            }

            // Step filters are built from the workflow record only when that record has a remote
            // row; otherwise the navigation filter is passed on.
            var filter = args.Filters != null && Data.DefaultViewData.Record.GetRemoteRow() != null
                ? PageValues.FromRecordData(args.Filters, Data.DefaultViewData.Record)
                : Data.Filter;
            var navParam = new MetadataPageNavParam(args.Projection ?? ProjectionName, args.Page ?? args.PageName, filter);
            var page = _pageCreator.CreatePage(navParam);
            if (page == null)
            {
                return false;
            }

            // The child is marked as a sub page before it loads. It becomes ContentPage even when
            // its load fails, and that failure becomes the step's result.
            page.IsSubPage = true;
            var loaded = await page.LoadPageAsync(navParam);
            ContentPage = page;
            return loaded;
        }

        private async Task<bool> RunCommandAsync(CpiCommand command)
        {
            var result = await _commandExecutor.ExecuteAsync(ProjectionName, Data.DefaultViewData, command);
            // A command counts as run only when its result passes CheckExecuteResult and was not
            // cancelled, so a cancelled command stops the move.
            return await CheckExecuteResult(result) && !result.Is(ExecuteResult.Cancel);
        }
    }
}
