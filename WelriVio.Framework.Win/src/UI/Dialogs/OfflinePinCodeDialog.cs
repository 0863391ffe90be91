/*
 * Builds a content dialog with the message above a password box and awaits it; the box's text is
 * returned only when the primary (OK) button closed it.
 */
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace WelriVio.Framework.UI.Dialogs
{
    /// <summary>
    /// PIN entry for offline sign-in; gives the PIN entered, or null when the dialog is cancelled.
    /// </summary>
    public static class OfflinePinCodeDialog
    {
        public static async Task<string> ShowAsync(ITouchApp app, string message)
        {
            // The numeric PIN input scope asks for a number keypad on touch keyboards.
            var pinBox = new PasswordBox { InputScope = new InputScope { Names = { new InputScopeName(InputScopeNameValue.NumericPin) } } };
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = message ?? String.Empty, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(pinBox);

            var dialog = new ContentDialog
            {
                Content = panel,
                PrimaryButtonText = WelriVio.UI.Properties.Resources.Ok,
                SecondaryButtonText = WelriVio.UI.Properties.Resources.Cancel
            };

            // Cancel or any other way of closing gives null; OK with nothing typed gives an empty
            // string.
            return await dialog.ShowAsync() == ContentDialogResult.Primary ? pinBox.Password : null;
        }
    }
}
