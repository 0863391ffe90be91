/*
 * Builds the Create or Delete button from the page's CRUD action, its create command and a
 * fallback callback. OnUpdateStates recomputes visibility and enabled state from the given view
 * data, and OnExecuteAsync later uses the item's own ViewData and ProjectionName.
 */
using System;
using System.Threading.Tasks;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Commands;
using WelriVio.Framework.UI.Pages;
using WelriVio.Localization;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.Execution.Commands
{
    /// <summary>
    /// The page's own Create or Delete button. It shows when the page's CRUD action allows it;
    /// Create runs the page's create command when it has one, else the page's own handler.
    /// </summary>
    public sealed class PageCommandItem : FwCommandItem
    {
        private readonly ICommandExecutor _commandExecutor;
        private readonly IExpressionRunner _expressionRunner;
        private readonly Func<Task> _onExecute;

        public PageCommand PageCommand { get; }
        public CpiCrudAction CrudAction { get; set; }
        public CpiCommand CreateCommand { get; set; }

        public PageCommandItem(ICommandExecutor commandExecutor, IExpressionRunner expressionRunner, PageCommand pageCommand, Func<Task> onExecute)
        {
            _commandExecutor = commandExecutor;
            _expressionRunner = expressionRunner;
            _onExecute = onExecute;
            PageCommand = pageCommand;
            // Any value other than Create gives the button the Delete label.
            Text = pageCommand == PageCommand.Create ? Strings.AddNew : Strings.Delete;
        }

        protected override void OnUpdateStates(ViewData viewData, bool isUpdating)
        {
            // Shown only when a CRUD action or a create command is set; a CRUD action must also
            // pass its OfflineEnabled expression, falling back to Enabled when that is null.
            var allowed = (CrudAction != null || CreateCommand != null) &&
                          (CrudAction == null || _expressionRunner.RunCheck(CrudAction.OfflineEnabled ?? CrudAction.Enabled, viewData, true));
            if (PageCommand == PageCommand.Delete)
            {
                // Delete also needs an existing, loaded record, so on a new record it is hidden.
                allowed = allowed && RecordData.HasLoadedExistingRecord(viewData?.Record);
            }

            IsVisible = allowed;
            // A visible button is still disabled while an update runs or the record has unsaved
            // changes; null view data or a null record count as no changes.
            IsEnabled = allowed && !isUpdating && !(viewData?.Record?.HasChanges ?? false);
        }

        protected override async Task OnExecuteAsync()
        {
            // Create uses the executor only when both the command and the executor exist. Delete,
            // or a Create without them, falls back to the callback, and nothing runs when that is
            // null too.
            if (PageCommand == PageCommand.Create && CreateCommand != null && _commandExecutor != null)
            {
                await _commandExecutor.ExecuteAsync(ProjectionName, ViewData, CreateCommand);
            }
            else if (_onExecute != null)
            {
                await _onExecute();
            }
        }
    }
}
