/*
 * Shows a password prompt until the user logs out, closes it, or enters a password that
 * app.ChangePassword accepts. After each rejected password the error is shown in a separate dialog
 * and a fresh prompt follows.
 */
using System;
using System.Threading.Tasks;
using WelriVio.Localization;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;

namespace WelriVio.Framework.UI.Dialogs
{
    /// <summary>
    /// Asks for the new password after it was changed on the server, or lets the user log out. A
    /// failed change shows the error and asks again.
    /// </summary>
    public static class ChangePasswordDialog
    {
        public static async Task<ChangePasswordDialogResult> ShowAsync(ITouchApp app, string message)
        {
            // A new box and dialog are built on every pass, so a retry never shows the rejected
            // password again.
            while (true)
            {
                var passwordBox = new PasswordBox();
                var panel = new StackPanel();
                panel.Children.Add(new TextBlock { Text = message ?? Strings.PasswordHasChanged, TextWrapping = Windows.UI.Xaml.TextWrapping.Wrap });
                panel.Children.Add(passwordBox);

                var dialog = new ContentDialog
                {
                    Content = panel,
                    PrimaryButtonText = Strings.Ok,
                    SecondaryButtonText = Strings.Logout
                };

                switch (await dialog.ShowAsync())
                {
                    case ContentDialogResult.Secondary:
                        return ChangePasswordDialogResult.Logout;
                    // Only a completed ChangePassword returns PasswordChanged; any exception shows
                    // its message and the break below restarts the loop.
                    case ContentDialogResult.Primary:
                        try
                        {
                            await app.ChangePassword(passwordBox.Password);
                            return ChangePasswordDialogResult.PasswordChanged;
                        }
                        catch (Exception exception)
                        {
                            await new MessageDialog(exception.Message).ShowAsync();
                        }
                        break;
                    default:
                        // Closing the dialog without pressing either button, for example with
                        // Escape, gives None and ends in Cancel.
                        return ChangePasswordDialogResult.Cancel;
                }
            }
        }
    }
}
