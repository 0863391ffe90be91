// Stand-in for Microsoft.Xaml.Interactions.Core.InvokeCommandAction (XAML Behaviors SDK, not served): runs a command with the event's argument.
using System.Windows.Input;
using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactions.Core
{
    public sealed class InvokeCommandAction : DependencyObject, IAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Unlike the SDK action, this one has no CommandParameter or InputConverter.
        /// </summary>
        public object Execute(object sender, object parameter)
        {
            var command = Command;
            if (command == null || !command.CanExecute(parameter))
            {
                return false;
            }
            command.Execute(parameter);
            return true;
        }
    }
}
