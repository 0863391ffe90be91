/*
 * Each step item, when executed, passes its own AssistantCommand to the one runner all four items
 * share. The assistant reports the step it is on through UpdateStepStates. Those flags are kept so
 * that UpdateStates can apply them again each time the base block refreshes its states. While
 * anything is updating, every step button stays disabled, but its visibility does not change.
 */
using System.Threading.Tasks;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Commands;
using WelriVio.Localization;
using WelriVio.Metadata;
using WelriVio.UI.Icons;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.Assistants
{
    /// <summary>
    /// The command bar of an assistant: the metadata commands of the assistant plus its Previous,
    /// Next, Finish and Cancel buttons, which step the assistant through its runner.
    /// </summary>
    public sealed class AssistantCommandBlock : CommandBlock
    {
        /// <summary>
        /// Null until the first UpdateStepStates call; while it is null, UpdateStates leaves the
        /// step buttons untouched.
        /// </summary>
        private (bool HasPrevious, bool HasNext, bool CanFinish)? _stepStates;

        public AssistantCommandItem Previous { get; }
        public AssistantCommandItem Next { get; }
        public AssistantCommandItem Finish { get; }
        public AssistantCommandItem Cancel { get; }

        public AssistantCommandBlock(UpdatingState parentUpdatingState, IMetadata metadata, ICommandExecutor commandExecutor, IExpressionRunner expressionRunner, IAssistantRunner runner)
            : base(parentUpdatingState, metadata, commandExecutor, expressionRunner)
        {
            // Previous and Next show only an icon, with null text, while Finish and Cancel show
            // localised text.
            Previous = new AssistantCommandItem(runner, AssistantCommand.Previous, null) { Icon = IconUtils.CaretLeft };
            Next = new AssistantCommandItem(runner, AssistantCommand.Next, null) { Icon = IconUtils.CaretRight };
            Finish = new AssistantCommandItem(runner, AssistantCommand.Finish, Strings.Done);
            Cancel = new AssistantCommandItem(runner, AssistantCommand.Cancel, Strings.Cancel);
        }

        /// <summary>
        /// Shows and enables the step buttons for the step the assistant is on; they are enabled
        /// again with these flags when an update that was running ends.
        /// </summary>
        public void UpdateStepStates(bool hasPrevious, bool hasNext, bool canFinish)
        {
            _stepStates = (hasPrevious, hasNext, canFinish);
            // For example, with hasNext true and an update running, Next is visible but disabled.
            // Finish and Cancel are always visible, and Finish is enabled only when canFinish is
            // true and nothing is updating.
            var isUpdating = UpdatingState.IsAnythingUpdating;
            Previous.SetState(hasPrevious, hasPrevious && !isUpdating);
            Next.SetState(hasNext, hasNext && !isUpdating);
            Finish.SetState(true, canFinish && !isUpdating);
            Cancel.SetState(true, !isUpdating);
        }

        protected override void UpdateStates()
        {
            // The base states are refreshed first, then the saved step flags are applied again
            // against the current updating state.
            base.UpdateStates();
            if (_stepStates is { } states)
            {
                UpdateStepStates(states.HasPrevious, states.HasNext, states.CanFinish);
            }
        }
    }

    public sealed class AssistantCommandItem : WelriVio.UI.Controls.CommandItem
    {
        private readonly IAssistantRunner _runner;

        public AssistantCommand AssistantCommand { get; }

        public AssistantCommandItem(IAssistantRunner runner, AssistantCommand command, string text)
        {
            _runner = runner;
            AssistantCommand = command;
            Text = text;
        }

        public void SetState(bool isVisible, bool isEnabled)
        {
            IsVisible = isVisible;
            IsEnabled = isEnabled;
        }

        protected override Task OnExecuteAsync() => _runner.ExecuteAsync(AssistantCommand);
    }
}
