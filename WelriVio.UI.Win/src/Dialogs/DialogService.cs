/*
 * Shows alerts, confirmations, option pickers and loading indicators through Windows dialogs, and
 * returns the user's choice as a Task. The message-box methods build a MessageDialog and replace a
 * null title or message with an empty string. Confirm and CustomButtons add commands whose
 * callbacks write into a local result, which is read after ShowAsync completes. ShowException and
 * the params ShowAsync overload route through Alert and the array ShowAsync, so the null handling
 * and command indexing of those methods carry over. Loading dialogs and the wait loop use
 * Controls.Dialog instead of MessageDialog.
 */
using WelriVio.UI.Properties;
using WelriVio.UI.Services;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.Utility;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Popups;

namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// Windows implementation of IDialogService built on MessageDialog; the
    /// persistAcrossAndroidActivities flags are accepted for the shared interface but never read
    /// here.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task Alert(string title, string message, bool persistAcrossAndroidActivities = false)
        {
            var msgDialog = new MessageDialog(message ?? String.Empty, title ?? String.Empty);
            // AsTask turns the WinRT async operation into a Task, and the chosen command is
            // discarded, so callers only learn that the dialog closed.
            return msgDialog.ShowAsync().AsTask();
        }

        public async Task<bool> Confirm(string title, string message, string confirmButtonText, ConfirmationType confirmationType, bool persistAcrossAndroidActivities = false)
        {
            // Stays false if the dialog closes without either command firing.
            var result = false;

            var msgDialog = new MessageDialog(message ?? String.Empty, title ?? String.Empty);
            // A null button text falls back to the localized Ok string, and the confirm command is
            // added before Cancel.
            msgDialog.Commands.Add(new UICommand(confirmButtonText ?? Properties.Resources.Ok, cmd => result = true)
            );
            msgDialog.Commands.Add(new UICommand(Properties.Resources.Cancel, cmd => result = false));

            await msgDialog.ShowAsync();
            return result;
        }

        public async Task<int> ShowAsync(string title, string message, string[] options, bool persistAcrossAndroidActivities = false)
        {
            var msgDialog = new MessageDialog(message ?? String.Empty, title ?? String.Empty);
            // Each command's Id is its index in options, so the caller gets back a position, not
            // the label text.
            for (int i = 0; i < options.Length; i++)
            {
                var option = options[i];
                msgDialog.Commands.Add(new UICommand(option, null, i));
            }

            var command = await msgDialog.ShowAsync();
            // Throws if no command carries an Id, for example when options is empty.
            return (int)command.Id;
        }

        public Task<int> ShowAsync(string title, string content, params string[] buttons)
        {
            // With no buttons the array is empty, so reading the command Id fails, as noted in the
            // other overload.
            return ShowAsync(title, content, buttons, false);
        }

        public async Task<CustomButtonsResult> CustomButtons(string title, string message, string positiveButtonText, string negativeButtonText = null, bool cancellable = true)
        {
            // Stays Neutral when the dialog is cancelled without either button.
            var result = CustomButtonsResult.Neutral;

            var msgDialog = new MessageDialog(message ?? String.Empty, title ?? String.Empty);
            msgDialog.Commands.Add(new UICommand(positiveButtonText, cmd => result = CustomButtonsResult.Positive));
            if (negativeButtonText != null)
            {
                msgDialog.Commands.Add(new UICommand(negativeButtonText, cmd => result = CustomButtonsResult.Negative));
            }

            await msgDialog.ShowAsync();
            return result;
        }

        public Task ShowException(Exception exception, bool logException, string title, string message)
        {
            if (logException)
            {
                // The null-conditional call skips logging when no logger is set, and the alert is
                // still shown.
                Logger.Current?.HandleException(ExceptionType.NonFatal, exception);
            }

            // The caller's message wins, otherwise the exception text is shown, and if both are
            // null Alert shows an empty message.
            return Alert(title, message ?? exception?.Message);
        }

        public async Task WaitForDialogsToClose(CancellationToken cancelToken)
        {
            // Polls every 100 ms. A cancelled token makes Task.Delay throw, so the loop ends with
            // an exception rather than returning normally.
            while (Controls.Dialog.OpenDialogs.Any())
            {
                await Task.Delay(100, cancelToken);
            }
        }

        public LoadingSession ShowLoadingDialog(string message, bool modal = true)
        {
            var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(new ProgressRing { IsActive = true });
            panel.Children.Add(new TextBlock { Text = message ?? String.Empty });

            var dialog = new Controls.Dialog { Content = panel, AllowDismiss = !modal };
            // The show task is not awaited, so the session is returned while the dialog is still
            // open. A non-modal dialog allows dismissal.
            _ = dialog.ShowAsync();
            // The returned session holds a callback that closes this dialog.
            return new LoadingSession(() => dialog.Close());
        }
    }
}
