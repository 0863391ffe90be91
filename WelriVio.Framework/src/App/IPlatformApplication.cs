using WelriVio.Framework.UI.Dialogs;
using System.Threading.Tasks;

namespace WelriVio.Framework.App
{
    /// <summary>
    /// Platform's implementation for application's features.
    /// </summary>
    public interface IPlatformApplication
    {
        /// <summary>
        /// Opens a ChangePassword window showing the given message.
        /// </summary>
        /// <param name="message">The message to show</param>
        /// <returns>The result of the change password operation.</returns>
        Task<ChangePasswordDialogResult> ShowChangePasswordDialogAsync(string message);

        /// <summary>
        /// Opens a GetPin window with the given message.
        /// </summary>
        /// <param name="message">The message to show</param>
        /// <param name="reenterPin">A boolean telling if a reenter pin is required or not</param>
        /// <returns>The entered pin code.</returns>
        Task<string> ShowGetPinCodeDialogAsync(string message, bool reenterPin = false);
    }
}
