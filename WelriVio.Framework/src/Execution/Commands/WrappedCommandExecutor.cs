/*
 * Wraps another ICommandExecutor with an optional before delegate and an optional after delegate.
 * Instances come only from the two Create factories, and the shorter one leaves out the before
 * hook. Page and GetStates pass straight to the inner executor, so the hooks affect only
 * ExecuteAsync.
 */
using System.Threading.Tasks;
using WelriVio.AppData.Execution;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Pages;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.Execution.Commands
{
    /// <summary>
    /// A command executor that runs hooks before and after the inner executor: a before hook that
    /// gives a result runs in place of the command, and the after hook sees (and may replace) the result.
    /// </summary>
    public sealed class WrappedCommandExecutor : ICommandExecutor
    {
        private readonly ICommandExecutor _inner;
        private readonly BeforeCommandDelegate _before;
        private readonly AfterCommandDelegate _after;

        private WrappedCommandExecutor(ICommandExecutor inner, BeforeCommandDelegate before, AfterCommandDelegate after)
        {
            _inner = inner;
            _before = before;
            _after = after;
        }

        public static ICommandExecutor Create(ICommandExecutor inner, AfterCommandDelegate after) => new WrappedCommandExecutor(inner, null, after);

        public static ICommandExecutor Create(ICommandExecutor inner, BeforeCommandDelegate before, AfterCommandDelegate after) => new WrappedCommandExecutor(inner, before, after);

        public PageBase Page
        {
            get => _inner.Page;
            set => _inner.Page = value;
        }

        public async Task<ExecuteResult> ExecuteAsync(string projectionName, ViewData data, CpiCommand command, CommandOptions options = null)
        {
            ExecuteResult result = null;
            if (_before != null)
            {
                // A non-null result from the before hook skips the inner executor. A null result
                // lets the command run normally.
                result = await _before(data, command, options);
            }

            if (result == null)
            {
                result = await _inner.ExecuteAsync(projectionName, data, command, options);
            }

            // When set, the after hook runs on either path and receives whichever result was
            // produced. Its return value becomes the final result.
            return _after == null ? result : await _after(data, command, options, result);
        }

        public void GetStates(string projectionName, ViewData viewData, CpiCommand command, bool enabledOnEmpty, out bool isVisible, out bool isEnabled)
        {
            // The hooks play no part here, so visibility and enabled state are always the inner
            // executor's.
            _inner.GetStates(projectionName, viewData, command, enabledOnEmpty, out isVisible, out isEnabled);
        }
    }
}
