/*
 * Turns a list item click into a command call. When the attached event fires, Execute takes the
 * clicked item from the event arguments and passes it to the bound Command, but only after
 * CanExecute approves it.
 */
using System.Windows.Input;
using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Behaviors
{
    public class ItemClickAction : DependencyObject, IAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ItemClickAction), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object Execute(object sender, object parameter)
        {
            if (Command != null)
            {
                // If the parameter is not an ItemClickEventArgs, item is null and the command is
                // still asked about and run with null.
                var item = (parameter as ItemClickEventArgs)?.ClickedItem;
                if (Command.CanExecute(item))
                {
                    Command.Execute(item);
                }
            }

            // Always returns null.
            return null;
        }
    }
}
