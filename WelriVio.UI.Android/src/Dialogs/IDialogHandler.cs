using System;
using System.Threading.Tasks;
using Android.OS;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;

namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// This class allows for querying and displaying dialogs independently of activities. All methods can safely be called even when
    /// the activity is not displayed.
    /// </summary>
    public interface IDialogHandler : IDialogService, IDialogInitializer
    {
        /// <summary>
        /// Display a dialog that returns a result.
        /// </summary>
        /// <typeparam name="T">The type of the result.</typeparam>
        /// <typeparam name="TDialog">The type of the dialog.</typeparam>
        /// <param name="tag">A unique tag. You can use this to determine which result to return.</param>
        /// <param name="dialogInitializer">An action to initialize the dialog instance before it is displayed.</param>
        /// <param name="persistAcrossActivities">
        /// If true the dialog will be re-created with the last initializer in <see cref="IDialogInitializer.InitializeDialog"/> whenever
        /// a new activity is created and brought back to the foreground.
        /// </param>
        /// <returns>A task which completes with the dialog result or with cancel if it is dismissed.</returns>
        Task<T> ShowDialogForResult<T, TDialog>(string tag, Action<TDialog> dialogInitializer, bool persistAcrossActivities = false) where TDialog : UmaResultDialog<T>, new();

        /// <summary>
        /// Display a dialog that returns a result.
        /// </summary>
        /// <typeparam name="T">The type of the result.</typeparam>
        /// <typeparam name="TDialog">The type of the dialog.</typeparam>
        /// <param name="tag">A unique tag. You can use this to determine which result to return.</param>
        /// <param name="onDismissAction">The action to fire after the dialog has been dismissed.</param>
        /// <param name="dialogInitializer">An action to initialize the dialog instance before it is displayed.</param>
        /// <param name="persistAcrossActivities">
        ///   If true the dialog will be re-created with the last initializer in <see cref="IDialogInitializer.InitializeDialog"/> whenever
        ///   a new activity is created and brought back to the foreground.
        /// </param>
        void ShowDialog<T, TDialog>(string tag, Action<T> onDismissAction, Action<TDialog> dialogInitializer = null, bool persistAcrossActivities = false) where TDialog : UmaResultDialog<T>, new();

    }

    /// <summary>
    /// Gives access to the dialog handler a host exposes.
    /// </summary>
    public interface IDialogHandlerHost
    {
        /// <summary>
        /// The dialog handler of the host.
        /// </summary>
        IDialogHandler DialogHandler { get; }
    }
}
