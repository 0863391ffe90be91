/*
 * Builds a page's command bar from metadata command groups, then adds the page-level Create and
 * Delete commands. Load clears and rebuilds everything inside a deferred refresh. It looks up the
 * page's create command and passes its name to AddCommands. It also hands that command to the
 * Create item, then recomputes command states.
 */
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Commands;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Pages
{
    public class PageCommandBlock : CommandBlock
    {
        private readonly IMetadata _metadata;

        public PageCommandItem Create { get; }

        public PageCommandItem Delete { get; }

        public PageCommandBlock(UpdatingState parentUpdatingState, IMetadata metadata, ICommandExecutor commandExecutor, IExpressionRunner expressionRunner, 
                                Func<Task> onCreate, Func<Task> onDelete)
            : base(parentUpdatingState, metadata, commandExecutor, expressionRunner)
        {
            _metadata = metadata;

            Create = new PageCommandItem(commandExecutor, expressionRunner, PageCommand.Create, onCreate);
            Delete = new PageCommandItem(commandExecutor, expressionRunner, PageCommand.Delete, onDelete);
        }

        public void Load(IEnumerable<CpiCommandGroup> commandGroups, CpiCrudActions crudActions, bool isCommandPage, string projectionName, string pageName)
        {
            // The clear and the re-adds all happen inside this using block, so the refresh is held
            // until the whole rebuild has finished.
            using (CommandGroups.DeferRefresh())
            {
                CommandGroups.Clear();
                Commands.Clear();

                var createCommand = GetPageCreateCommand(projectionName, pageName, commandGroups);

                AddCommands(projectionName, commandGroups, false, isCommandPage, true, createCommand == null ? null : new[] { createCommand.Name });

                // When crudActions is null, both Create and Delete get a null CrudAction.
                Create.CrudAction = crudActions?.New;
                Create.CreateCommand = createCommand;
                Create.ProjectionName = projectionName;

                Delete.CrudAction = crudActions?.Delete;
                Delete.ProjectionName = projectionName;

                // Create and Delete are added after the metadata commands, so each Load puts them
                // back into the list it just cleared.
                AddCommand(Create);
                AddCommand(Delete);

                // Runs once every command, including Create and Delete, has its settings, and
                // before the deferred refresh ends.
                UpdateStates();
            }
        }

        /// <summary>
        /// Get the page's create command if it has one.
        /// </summary>
        /// <returns>The create command; <b>null</b> if not found.</returns>
        private CpiCommand? GetPageCreateCommand(string projectionName, string pageName, IEnumerable<CpiCommandGroup>? commandGroups)
        {
            var createCommandName = CommandExecutor.GetPageCreateCommandName(pageName);

            // Returns null unless some group lists the derived name, for example when there are no
            // groups or none of them contains it.
            if (commandGroups == null || !commandGroups.SelectMany(x => x.CommandNames).Any(x => x == createCommandName))
                return null;

            var createCommand = _metadata.FindCommand(projectionName, createCommandName);

            // A command found with any Selection other than SingleRecord gives null, just like a
            // missing one.
            if (createCommand == null || createCommand.Selection != CpiCommandSelection.SingleRecord)
                return null;

            return createCommand;
        }
    }
}
