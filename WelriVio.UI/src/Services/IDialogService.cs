using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.UI.Services
{
    /// <summary>
    /// Message boxes and questions to the user, shown by the platform.
    /// </summary>
    public interface IDialogService
    {
        Task Alert(string title, string message, bool persistAcrossAndroidActivities = false);

        /// <returns>true when the user confirmed.</returns>
        Task<bool> Confirm(string title, string message, string confirmButtonText, ConfirmationType confirmationType = ConfirmationType.Normal, bool persistAcrossAndroidActivities = false);

        /// <returns>The position of the button chosen.</returns>
        Task<int> ShowAsync(string title, string content, params string[] buttons);

        /// <returns>The position of the button chosen, or -1 when a cancellable dialog was dismissed.</returns>
        Task<int> ShowAsync(string title = null, string content = null, string[] buttons = null, bool cancellable = true);

        Task<CustomButtonsResult> CustomButtons(string title, string message, string positiveButtonText, string negativeButtonText = null, bool cancellable = true);

        Task ShowException(Exception exception, bool logException, string title, string message);

        /// <summary>
        /// Completes once no dialog is open.
        /// </summary>
        Task WaitForDialogsToClose(CancellationToken cancelToken);

        /// <summary>
        /// Shows a progress message until the returned session ends.
        /// </summary>
        LoadingSession ShowLoadingDialog(string message, bool modal = true);
    }
}
