using Windows.UI.Xaml.Controls;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Observables;
using System.Threading.Tasks;
using System;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    /// <summary>
    /// Command that is used by the wizard.
    /// </summary>
    public class WizardCommand : ViewModelBase
    {
        /// <summary>
        /// Gets or sets the action for navigating the wizard.
        /// </summary>
        public Func<WizardCommandArgs, Task> Action
        {
            get { return this._action; }
            set
            {
                // Reassigning the same delegate raises no change notification.
                if (this._action != value)
                {
                    this._action = value;
                    this.OnPropertyChanged(() => this.Action);
                }
            }
        }
        private Func<WizardCommandArgs, Task> _action;

        private Symbol _symbol = Symbol.Accept;

        /// <summary>
        /// Gets or sets the icon for this wizard action.
        /// </summary>
        public Symbol Symbol
        {
            get { return this._symbol; }
            set
            {
                if (this._symbol != value)
                {
                    this._symbol = value;
                    this.OnPropertyChanged(() => this.Symbol);
                }
            }
        }

        private String _label = String.Empty;

        /// <summary>
        /// Gets or sets the text label for this wizard action.
        /// </summary>
        public String Label
        {
            get { return this._label; }
            set
            {
                if (this._label != value)
                {
                    this._label = value;
                    this.OnPropertyChanged(() => this.Label);
                }
            }
        }

        private WizardAction _wizardAction;

        /// <summary>
        /// Gets or sets the wizard action.
        /// </summary>
        public WizardAction WizardAction
        {
            get { return this._wizardAction; }
            set
            {
                if (this._wizardAction != value)
                {
                    this._wizardAction = value;
                    this.OnPropertyChanged(() => this.WizardAction);
                }
            }
        }

        private Boolean _isVisible = true;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public Boolean IsVisible
        {
            get { return this._isVisible; }
            set
            {
                if (this._isVisible != value)
                {
                    this._isVisible = value;
                    this.OnPropertyChanged(() => this.IsVisible);
                }
            }
        }

        /// <summary>
        /// Gets the actual enabled state of the command based on whether it is a wizard action and whether the action is CanExecute.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public Boolean ActualIsEnabled
        {
            get
            {
                // Both flags must be true, so either setter also raises a change for this
                // property.
                return this.IsEnabled && this.IsWizardActionEnabled;
            }
        }

        /// <summary>
        /// Defaults to true, so a new command is enabled until one of the two flags is cleared.
        /// </summary>
        private Boolean _isWizardActionEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether command (normal or wizard) can be executed as a wizard action.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsWizardActionEnabled
        {
            get { return this._isWizardActionEnabled; }
            set
            {
                if (this._isWizardActionEnabled != value)
                {
                    this._isWizardActionEnabled = value;
                    this.OnPropertyChanged(() => this.IsWizardActionEnabled);
                    // ActualIsEnabled has no setter of its own, so bindings to it refresh only
                    // through these extra notifications.
                    this.OnPropertyChanged(() => this.ActualIsEnabled);
                }
            }
        }

        private bool _isEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsEnabled
        {
            get { return this._isEnabled; }
            set
            {
                if (this._isEnabled != value)
                {
                    this._isEnabled = value;
                    this.OnPropertyChanged(() => this.IsEnabled);
                    // Keeps bindings to ActualIsEnabled in step with IsEnabled, as the setter of
                    // IsWizardActionEnabled does.
                    this.OnPropertyChanged(() => this.ActualIsEnabled);
                }
            }
        }

        object _tag;

        /// <summary>
        /// Gets or sets the user defined instance object tag.
        /// </summary>
        /// <value>The tag.</value>
        public object Tag
        {
            get { return this._tag; }
            set
            {
                // Compares by reference, so assigning an equal but distinct object still raises a
                // change.
                if (this._tag != value)
                {
                    this._tag = value;
                    this.OnPropertyChanged(() => this.Tag);
                }
            }
        }

        /// <summary>
        /// Creates a predefined Wizard Command from a wizard action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>a wizard command corresponding to the specified <paramref name="action"/>.</returns>
        public static WizardCommand FromWizardAction(WizardAction action)
        {
            // Only Previous, Next and Cancel have presets; Next is shown as Accept with the OK
            // label.
            var command = new WizardCommand();
            command.WizardAction = action;

            switch (action)
            {
                case WizardAction.Previous:
                    command.Symbol = Symbol.Previous;
                    command.Label = Resources.Previous;
                    break;
                case WizardAction.Next:
                    command.Symbol = Symbol.Accept;
                    command.Label = Resources.OK;
                    break;
                case WizardAction.Cancel:
                    command.Symbol = Symbol.Cancel;
                    command.Label = Resources.Cancel;
                    break;
                default:
                    // Any other action value is rejected, so the caller must check before passing
                    // one in.
                    throw new ArgumentException("Invalid wizard action specified", "action");
            }
            return command;
        }

        /// <summary>
        /// Only refreshes ActualIsEnabled; nothing shown here subscribes it to an event.
        /// </summary>
        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged(() => this.ActualIsEnabled);
        }
    }

    /// <summary>
    /// Passed to the Action delegate; SkipCancelText defaults to false.
    /// </summary>
    public class WizardCommandArgs
    {
        public WizardAction WizardAction { get; set; }

        public bool SkipCancelText { get; set; }

        public WizardCommand Command { get; set; }
    }
}
