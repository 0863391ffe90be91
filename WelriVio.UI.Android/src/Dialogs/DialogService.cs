/*
 * Shows alerts, confirmations, button choices, loading indicators and result dialogs on the
 * current activity, and turns each one into a Task. Every button dialog goes through
 * ShowButtonsAsync, which reports the chosen button as its position. The public methods then turn
 * that position into their own result. Fragment dialogs go through ShowDialog, which can store an
 * initializer under the dialog's id so InitializeDialog can apply it again later. Both paths keep
 * a count of open dialogs, and WaitForDialogsToClose polls that count.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using WelriVio.UI.Helpers;
using WelriVio.UI.Properties;
using WelriVio.UI.Services;
using WelriVio.Utility;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// Message boxes, questions and result dialogs shown over the current activity.
    /// </summary>
    public class DialogService : IDialogHandler
    {
        private readonly IActivityService _activityService;
        /// <summary>
        /// Initializers stored by dialog id for dialogs shown with persistAcrossActivities. An
        /// entry lives from ShowDialog until that dialog's Dismissed handler removes it.
        /// </summary>
        private readonly Dictionary<int, Action<IInitializableDialog>> _initializers = new Dictionary<int, Action<IInitializableDialog>>();
        /// <summary>
        /// Raised when a dialog is shown and lowered when it is dismissed. WaitForDialogsToClose
        /// waits for it to reach zero.
        /// </summary>
        private int _openDialogs;

        public DialogService(IActivityService activityService)
        {
            _activityService = activityService;
        }

        /// <summary>
        /// Falls back to the navigation helper's activity when no service was given or the service
        /// has no activity.
        /// </summary>
        private Activity CurrentActivity => _activityService?.CurrentActivity ?? NavigationHelper.CurrentActivity;

        public Task Alert(string title, string message, bool persistAcrossAndroidActivities = false)
        {
            return ShowButtonsAsync(title, message, false, Resources.Ok);
        }

        public Task Alert(string message)
        {
            return Alert(null, message);
        }

        public async Task<bool> Confirm(string title, string message, string confirmButtonText, ConfirmationType confirmationType = ConfirmationType.Normal, bool persistAcrossAndroidActivities = false)
        {
            string confirm, cancel;
            switch (confirmationType)
            {
                case ConfirmationType.YesNo:
                    confirm = confirmButtonText ?? Resources.Yes;
                    cancel = Resources.No;
                    break;
                case ConfirmationType.OkCancel:
                    confirm = confirmButtonText ?? Resources.Ok;
                    cancel = Resources.Cancel;
                    break;
                default:
                    confirm = confirmButtonText ?? Resources.Ok;
                    cancel = Resources.Cancel;
                    break;
            }
            // Only the first button counts as confirmation. Cancel gives 1 and dismissing gives
            // -1, so both return false.
            return await ShowButtonsAsync(title, message, true, confirm, cancel) == 0;
        }

        public Task<int> ShowAsync(string title, string content, params string[] buttons)
        {
            return ShowAsync(title, content, buttons, true);
        }

        public Task<int> ShowAsync(string title = null, string content = null, string[] buttons = null, bool cancellable = true)
        {
            return ShowButtonsAsync(title, content, cancellable, buttons ?? new[] { Resources.Ok });
        }

        public async Task<CustomButtonsResult> CustomButtons(string title, string message, string positiveButtonText, string negativeButtonText = null, bool cancellable = true)
        {
            // With no negative text only one button is shown, so the result is 0 or -1.
            var buttons = negativeButtonText == null ? new[] { positiveButtonText } : new[] { positiveButtonText, negativeButtonText };
            switch (await ShowButtonsAsync(title, message, cancellable, buttons))
            {
                case 0:
                    return CustomButtonsResult.Positive;
                case 1:
                    return CustomButtonsResult.Negative;
                // Reached on -1, when a cancellable dialog is dismissed without a button being
                // tapped.
                default:
                    return CustomButtonsResult.Neutral;
            }
        }

        public Task ShowException(Exception exception, bool logException, string title, string message)
        {
            if (logException)
                Logger.Current?.HandleException(ExceptionType.NonFatal, exception);
            // When no message is given, the exception's own message is shown.
            return Alert(title, message ?? exception?.Message);
        }

        public async Task WaitForDialogsToClose(CancellationToken cancelToken)
        {
            // Polls every 100 ms. Cancelling the token ends the wait with the cancellation
            // exception thrown by Task.Delay.
            while (_openDialogs > 0)
                await Task.Delay(100, cancelToken);
        }

        public LoadingSession ShowLoadingDialog(string message, bool modal = true)
        {
            // Only AppCompat activities get a progress fragment. Otherwise it returns a session
            // whose close action does nothing, so callers can treat both cases alike. The inverse
            // of modal is passed on to Show.
            return CurrentActivity is AppCompatActivity activity
                ? ProgressDialogFragment.Show(activity, message, !modal)
                : new LoadingSession(() => { });
        }

        public void InitializeDialog(IInitializableDialog dialog)
        {
            if (_initializers.TryGetValue(dialog.DialogId, out var initializer))
                initializer(dialog);
        }

        public Task<T> ShowDialogForResult<T, TDialog>(string tag, Action<TDialog> dialogInitializer, bool persistAcrossActivities = false) where TDialog : UmaResultDialog<T>, new()
        {
            var completion = new TaskCompletionSource<T>();
            ShowDialog<T, TDialog>(tag, value => completion.TrySetResult(value), dialogInitializer, persistAcrossActivities);
            return completion.Task;
        }

        public Task<T> ShowDialogForResult<T, TDialog>(string tag) where TDialog : UmaResultDialog<T>, new()
        {
            return ShowDialogForResult<T, TDialog>(tag, null);
        }

        public void ShowDialog<T, TDialog>(string tag, Action<T> onDismissAction, Action<TDialog> dialogInitializer = null, bool persistAcrossActivities = false) where TDialog : UmaResultDialog<T>, new()
        {
            RunOnUiThread(activity =>
            {
                var dialog = new TDialog();
                dialogInitializer?.Invoke(dialog);
                // The initializer is stored only when there is one to run again.
                if (persistAcrossActivities && dialogInitializer != null)
                    _initializers[dialog.DialogId] = d => dialogInitializer((TDialog)d);
                _openDialogs++;
                // Dismissal undoes both the count and the stored initializer before passing the
                // dialog's value to the caller.
                dialog.Dismissed += (sender, value) =>
                {
                    _openDialogs--;
                    _initializers.Remove(dialog.DialogId);
                    onDismissAction?.Invoke(value);
                };
                dialog.Show(((FragmentActivity)activity).SupportFragmentManager, tag);
            });
        }

        /// <summary>
        /// Shows a message with the buttons (none, or more than three, as a list of items, which
        /// may be empty); the result is the position of the button chosen, or
        /// -1 when a cancellable dialog was dismissed.
        /// </summary>
        private Task<int> ShowButtonsAsync(string title, string message, bool cancellable, params string[] buttons)
        {
            var completion = new TaskCompletionSource<int>();
            RunOnUiThread(activity =>
            {
                var builder = new AlertDialog.Builder(activity)
                    .SetTitle(title)
                    .SetMessage(message.FormatMessage())
                    .SetCancelable(cancellable);
                // One to three texts become the positive, negative and neutral buttons, in that
                // order. Zero or more than three texts become a list instead, where e.Which is the
                // tapped item's position, for example 4 for the fifth of five.
                if (buttons.Length > 0 && buttons.Length <= 3)
                {
                    builder.SetPositiveButton(buttons[0], (s, e) => completion.TrySetResult(0));
                    if (buttons.Length > 1)
                        builder.SetNegativeButton(buttons[1], (s, e) => completion.TrySetResult(1));
                    if (buttons.Length > 2)
                        builder.SetNeutralButton(buttons[2], (s, e) => completion.TrySetResult(2));
                }
                else
                {
                    builder.SetItems(buttons, (s, e) => completion.TrySetResult(e.Which));
                }
                _openDialogs++;
                var dialog = builder.Create();
                // Every close raises this event, including the close after a button tap. A tap has
                // already set the result, so TrySetResult(-1) changes nothing, and -1 is left only
                // when the dialog was cancelled.
                dialog.DismissEvent += (s, e) =>
                {
                    _openDialogs--;
                    completion.TrySetResult(-1);
                };
                dialog.Show();
            });
            return completion.Task;
        }

        private void RunOnUiThread(Action<Activity> action)
        {
            // Without an activity this throws at once. The non-async callers pass the exception
            // straight to their own caller, while Confirm and CustomButtons return it as a faulted
            // task.
            var activity = CurrentActivity ?? throw new InvalidOperationException("No activity to show the dialog on.");
            activity.RunOnUiThread(() => action(activity));
        }
    }
}
