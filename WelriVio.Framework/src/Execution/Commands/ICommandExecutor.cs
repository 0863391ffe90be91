using WelriVio.AppData.Execution;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Pages;
using WelriVio.Metadata.Cpi;
using System.Threading.Tasks;

namespace WelriVio.Framework.Execution.Commands
{
    /// <summary>
    /// Command execution service
    /// </summary>
    public interface ICommandExecutor
    {
        /// <summary>
        /// Settable to register a page for execution
        /// </summary>
        PageBase Page { get; set; }

        /// <summary>
        /// Execute the given command task for the given view data
        /// </summary>
        /// <param name="projectionName">Projection name to execute on</param>
        /// <param name="data">View data reference</param>
        /// <param name="command">The command descriptor to use for execution</param>
        /// <param name="options">Command options</param>
        /// <returns>Async task</returns>
        Task<ExecuteResult> ExecuteAsync(string projectionName, ViewData data, CpiCommand command, CommandOptions options = null);

        /// <summary>
        /// Calculates states from the given view data and command descriptor
        /// </summary>
        /// <param name="projectionName">Projection name to use</param>
        /// <param name="viewData">View data reference</param>
        /// <param name="command">Command descriptor</param>
        /// <param name="enabledOnEmpty">Enabled when the given view is empty or zero-sized</param>
        /// <param name="isVisible">True when visible, otherwise false</param>
        /// <param name="isEnabled">True when enabled, otherwise false</param>
        void GetStates(string projectionName, ViewData viewData, CpiCommand command, bool enabledOnEmpty, out bool isVisible, out bool isEnabled);
    }
}
