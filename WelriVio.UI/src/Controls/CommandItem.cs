using System.Threading.Tasks;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Base class of command items.
    /// </summary>
    /// <seealso cref="ButtonData" />
    public abstract class CommandItem : ButtonData
    {
        /// <summary>
        /// The internal implementation of the command's execution.
        /// </summary>
        protected abstract Task OnExecuteAsync();

        /// <summary>
        /// Gets the is executing state.
        /// </summary>
        /// <value>
        /// The is executing state.
        /// </value>
        public UpdatingState IsExecuting { get; } = new UpdatingState();

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandItem"/> class.
        /// </summary>
        protected CommandItem()
        {
            var command = Command.FromAsyncMethod(ExecuteAsyncImpl);

            // Start disabled
            command.IsEnabled = false;

            Command = command;
        }

        private async Task ExecuteAsyncImpl()
        {
            // The updating scope is disposed even if OnExecuteAsync throws, so IsExecuting never
            // stays stuck on.
            using (IsExecuting.BeginUpdating())
            {
                await OnExecuteAsync();
            }
        }
    }
}
