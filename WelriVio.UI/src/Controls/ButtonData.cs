using System.Threading.Tasks;
using WelriVio.UI.Images;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A class for initializing an <see cref="IButtonView"/>.
    /// </summary>
    public class ButtonData : ObservableBase
    {
        private bool _isVisible = true;
        private bool _isEnabled = true;
        private string _text;
        private bool _showImage = true;
        private UmaImage _icon;
        private bool _showText = true;
        private UmaColor? _emphasisColor;
        private CommandPriority _showAsAction;
        private Command _command;

        /// <summary>
        /// Gets a value indicating whether this <see cref="ButtonData"/> is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                var oldValue = _isVisible;
                // SetProperty already notifies on a change. This raises a second notification for
                // the same change.
                if (SetProperty(ref _isVisible, value) && oldValue != value)
                {
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this <see cref="ButtonData"/> is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                var oldValue = _isEnabled;
                // A null command means the new value is stored but no notification is raised.
                if (SetProperty(ref _isEnabled, value))
                {
                    if (_command != null)
                    {
                        _command.IsEnabled = _isEnabled;
                        // The notification is raised only after the command has been updated, so
                        // listeners see the two states matching.
                        if (oldValue != value)
                        {
                            OnPropertyChanged(nameof(IsEnabled));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the text for the button.
        /// </summary>
        /// <value>The text for the button.</value>
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// Gets or sets whether the icon should be shown.
        /// </summary>
        /// <value>True if the icon should be shown; otherwise, false.</value>
        public bool ShowImage
        {
            get => _showImage;
            set => SetProperty(ref _showImage, value);
        }

        /// <summary>
        /// Gets or sets the icon for the button.
        /// </summary>
        /// <value>The icon for the button.</value>
        public UmaImage Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        /// <summary>
        /// Gets or sets whether the text should be shown.
        /// </summary>
        /// <value>True if the text should be shown; otherwise, false.</value>
        public bool ShowText
        {
            get => _showText;
            set => SetProperty(ref _showText, value);
        }

        /// <summary>
        /// Gets or sets the emphasis color for the button.
        /// </summary>
        /// <value>The emphasis color, or null if the button has no emphasis.</value>
        public UmaColor? EmphasisColor
        {
            get => _emphasisColor;
            set => SetProperty(ref _emphasisColor, value);
        }

        /// <summary>
        /// Gets or sets whether the control that uses this data should give priority to this command over other available commands.
        /// </summary>
        /// <value>The command priority.</value>
        public CommandPriority ShowAsAction
        {
            get => _showAsAction;
            set => SetProperty(ref _showAsAction, value);
        }

        /// <summary>
        /// Gets the command for the button.
        /// </summary>
        /// <value>The command for the button.</value>
        public Command Command
        {
            get => _command;
            protected set
            {
                // Replacing the command takes the command's enabled state, and a null command
                // means disabled. Any previously set IsEnabled is overwritten.
                if (SetProperty(ref _command, value))
                {
                    _isEnabled = _command?.IsEnabled ?? false;
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonData"/> class from a method.
        /// </summary>
        /// <param name="executeMethod">The method to be executed.</param>
        public ButtonData(System.Action executeMethod)
        {
            // The constructors assign the backing field directly, so no notifications are raised
            // during construction. For the method-based constructors, _isEnabled keeps its default
            // of true.
            _command = Command.FromMethod(executeMethod);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonData"/> class from an async method.
        /// </summary>
        /// <param name="executeMethod">The method to be async executed.</param>
        public ButtonData(System.Func<Task> executeMethod)
        {
            _command = Command.FromAsyncMethod(executeMethod);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonData"/> class.
        /// </summary>
        /// <param name="command">The command to use for the button.</param>
        /// <exception cref="System.ArgumentNullException">command</exception>
        public ButtonData(Command command)
        {
            // The enabled state is copied from the supplied command instead of defaulting to true.
            _command = command ?? throw new System.ArgumentNullException(nameof(command));
            _isEnabled = command.IsEnabled;
        }

        /// <summary>
        /// Prevent the class from defaulting to instantiable.
        /// </summary>
        protected ButtonData()
        {
        }

        /// <summary>
        /// Executes the button's <see cref="Command"/>.
        /// </summary>
        /// <returns>The <see cref="Task"/> to execute the command.</returns>
        public async Task ExecuteAsync()
        {
            // Hidden or disabled buttons, or buttons with no command, do nothing here. The call
            // still completes normally.
            if (IsVisible && IsEnabled && _command != null)
            {
                await _command.AwaitableExecute(null);
            }
        }
    }
}
