// Stand-in for Microsoft.Xaml.Interactions.Core.InvokeCommandAction (XAML Behaviors SDK, not served): runs a command with the event's argument, passed through an optional converter.
using System.Windows.Input;
using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Microsoft.Xaml.Interactions.Core
{
    public sealed class InvokeCommandAction : DependencyObject, IAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public static readonly DependencyProperty InputConverterProperty =
            DependencyProperty.Register("InputConverter", typeof(IValueConverter), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public IValueConverter InputConverter
        {
            get => (IValueConverter)GetValue(InputConverterProperty);
            set => SetValue(InputConverterProperty, value);
        }

        public object Execute(object sender, object parameter)
        {
            var command = Command;
            if (command == null)
            {
                return false;
            }
            var value = InputConverter == null ? parameter : InputConverter.Convert(parameter, typeof(object), null, null);
            if (!command.CanExecute(value))
            {
                return false;
            }
            command.Execute(value);
            return true;
        }
    }
}
