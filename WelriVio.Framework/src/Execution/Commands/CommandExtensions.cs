/*
 * Runs a projection command only if the executor reports it as both visible and enabled, and turns
 * the outcome into a success flag.
 */
using System;
using System.Threading.Tasks;
using WelriVio.Framework.Data;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.Execution.Commands
{

    public static class CommandExtensions
    {
        public static async Task<bool> TryRunAsync(this CpiCommand command, string projectionName, ViewData viewData, ICommandExecutor commandExecutor, CommandOptions options = null)
        {
            if (viewData is null)
            {
                throw new ArgumentNullException(nameof(viewData));
            }

            if (commandExecutor is null)
            {
                throw new ArgumentNullException(nameof(commandExecutor));
            }

            // A null command counts as success, but only after both required arguments are
            // checked, so a null viewData or executor still throws.
            if (command is null)
            {
                return true;
            }

            commandExecutor.GetStates(projectionName, viewData, command, viewData.CommandsEnabledOnEmpty,
                    out bool isVisible, out bool isEnabled);

            // A hidden or disabled command is never executed and is reported as false.
            if (!isVisible || !isEnabled)
            {
                return false;
            }

            var result = await commandExecutor.ExecuteAsync(projectionName, viewData, command, options);
            return !result.Failed;
        }
    }

}
