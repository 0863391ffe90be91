using WelriVio.UI.Properties;
using WelriVio.UI.Services;
using System;
using System.Threading.Tasks;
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
            return msgDialog.ShowAsync().AsTask();
        }

        public async Task<bool> Confirm(string title, string message, string confirmButtonText, ConfirmationType confirmationType, bool persistAcrossAndroidActivities = false)
        {
            // Stays true if the dialog closes without either command firing.
            var result = true;

            var msgDialog = new MessageDialog(message ?? String.Empty, title ?? String.Empty);
            msgDialog.Commands.Add(new UICommand(confirmButtonText ?? Resources.Ok, cmd => result = true)
            );
            msgDialog.Commands.Add(new UICommand(Resources.Cancel, cmd => result = false));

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
    }
}
