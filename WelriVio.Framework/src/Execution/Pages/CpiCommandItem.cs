/*
 * Turns one metadata command into a command item. The constructor fixes the label, icon, text and
 * image display and action-bar priority from the command. OnUpdateStates asks the executor for the
 * base visible and enabled states and then refreshes the interpolated label and emphasis colour.
 * OnExecuteAsync runs the command on the item's current ViewData. GetSelectAttributes reports
 * which record attributes the command needs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Commands;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Controls;
using WelriVio.UI.Icons;
using WelriVio.Utility;

namespace WelriVio.Framework.Execution.Pages
{
    /// <summary>
    /// A button for one metadata command: its label, icon, visibility, enabled state and colour
    /// follow the bound view's record, and executing it runs the command through the executor.
    /// </summary>
    public class CpiCommandItem : FwCommandItem
    {
        private readonly ICommandExecutor _commandExecutor;
        private readonly IExpressionRunner _expressionRunner;

        public CpiCommand Command { get; }

        /// <summary>
        /// Keeps the item shown when the executor reports it visible but disabled.
        /// </summary>
        public bool VisibleWhenDisabled { get; set; }

        public CpiCommandItem(ICommandExecutor commandExecutor, IExpressionRunner expressionRunner, string projectionName, CpiCommand command)
        {
            _commandExecutor = commandExecutor;
            _expressionRunner = expressionRunner;
            ProjectionName = projectionName;
            Command = command;
            BindingName = command?.Binding?.BindName;
            Text = command?.Label;
            if (command?.Icon != null)
            {
                Icon = IconUtils.Load(command.Icon);
            }

            // Without a style, the base class's ShowImage and ShowText stay as they are. The image
            // shows only if an icon actually loaded, so TextOnly or a missing icon hides it.
            if (command?.Style != null)
            {
                ShowImage = command.Style != CpiFieldStyle.TextOnly && Icon != null;
                ShowText = command.Style != CpiFieldStyle.IconOnly;
            }

            // Any priority other than IfRoom, including when the command is null, keeps the item
            // off the action bar.
            ShowAsAction = command?.ShowAsAction == CpiCommandPriority.IfRoom ? CommandPriority.IfRoom : CommandPriority.Never;
        }

        protected override void OnUpdateStates(ViewData viewData, bool isUpdating)
        {
            if (Command == null || _commandExecutor == null)
            {
                return;
            }

            _commandExecutor.GetStates(ProjectionName, viewData, Command, viewData?.CommandsEnabledOnEmpty ?? false, out var isVisible, out var isEnabled);
            // Example: if the executor says visible but disabled, the item stays shown only when
            // VisibleWhenDisabled is set or an update is running. During an update it is shown but
            // disabled by the next line.
            IsVisible = isVisible && (isEnabled || VisibleWhenDisabled || isUpdating);
            IsEnabled = isEnabled && !isUpdating;

            // Only labels containing a ${ placeholder are interpolated against the view data;
            // other labels keep the constructor's text.
            if (viewData != null && Command.Label != null && Command.Label.Contains("${"))
            {
                Text = _expressionRunner.InterpolateString(Command.Label, viewData);
            }

            // OfflineEmphasis takes precedence over Emphasis when set. Without view data, the
            // previous colour stays.
            var emphasis = Command.OfflineEmphasis ?? Command.Emphasis;
            if (emphasis != null && viewData != null)
            {
                EmphasisColor = UmaColor.FromEmphasis(_expressionRunner.GetEmphasis(emphasis, viewData));
            }
        }

        protected override async Task OnExecuteAsync()
        {
            // Until ViewData is set, executing does nothing.
            if (Command != null && _commandExecutor != null && ViewData != null)
            {
                await _commandExecutor.ExecuteAsync(ProjectionName, ViewData, Command);
            }
        }

        /// <summary>
        /// Adds to the caller's collection without clearing it, so several items can gather their
        /// attributes into one collection.
        /// </summary>
        public override void GetSelectAttributes(ICollection<string> attributes)
        {
            if (Command?.SelectAttributes != null)
            {
                foreach (var attribute in Command.SelectAttributes)
                {
                    attributes.Add(attribute);
                }
            }
        }
    }
}
