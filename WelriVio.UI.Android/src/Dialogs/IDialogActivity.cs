using Android.Views;
using WelriVio.Utility;
using WelriVio.UI.Services;

namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// Implement this interface in activities from which you want to show IUmaDialog instances.
    /// </summary>
    public interface IDialogActivity
    {

        /// <summary>
        /// This should be set to true if your activity prevents the dialogs from receiving back key input.
        /// </summary>
        bool NavigationBackHandled { get; }
    }
}
