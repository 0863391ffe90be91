/*
 * Tracks whether a screen has unsaved changes and whether a save is running. It turns the Save and
 * Cancel items of an action mode into SaveAsync and CancelAsync. Apart from OnEndEditing and the
 * menu callbacks it does not touch views: it raises ShowDialog, EndEditing, DialogDismissed and
 * GoBack for a host to handle. The host is expected to open the action mode with this object as
 * its callback while HasChanges is true. Subclasses supply the real work by overriding OnSaveAsync
 * and OnCancelAsync.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Views.InputMethods;
using ActionMode = AndroidX.AppCompat.View.ActionMode;
using WelriVio.UI.Properties;
using WelriVio.UI.Dialogs;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// The editing state of a screen: while it has changes its host shows a Save/Cancel action
    /// mode (this is the mode's callback); saving shows a progress dialog.
    /// </summary>
    public class EditableImplementation : Java.Lang.Object, ActionMode.ICallback
    {
        /// <summary>
        /// Menu ids for the two action items; OnPrepareActionMode and OnActionItemClicked find the
        /// items by them.
        /// </summary>
        private const int SaveItemId = 1;
        private const int CancelItemId = 2;
        private const string ProgressDialogTag = "EDITABLE_PROGRESS";

        private bool _hasChanges;
        private bool _isBusy;

        public event EventHandler HasChangesChanged;
        public event EventHandler IsBusyChanged;
        public event EventHandler<ShowDialogEventArgs> ShowDialog;
        public event EventHandler DialogDismissed;
        public event EventHandler EndEditing;
        public event EventHandler GoBack;

        public bool GoBackOnSave { get; set; }

        public bool GoBackOnCancel { get; set; }

        public ILogger Logger { get; set; }

        public bool HasChanges
        {
            get => _hasChanges;
            set
            {
                // Equal values return early, so HasChangesChanged only fires on a real change, and
                // hosts rebuild their action mode on that event.
                if (_hasChanges == value)
                    return;
                _hasChanges = value;
                HasChangesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            protected set
            {
                if (_isBusy == value)
                    return;
                _isBusy = value;
                IsBusyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Saves the changes; true when they were saved.
        /// </summary>
        public async Task<bool> SaveAsync()
        {
            // While a save is running, a second call returns false at once, so a double tap on
            // Save does not start two saves.
            if (IsBusy)
                return false;
            // EndEditing comes first so the host can commit the focused field, through
            // OnEndEditing, before OnSaveAsync reads the data.
            EndEditing?.Invoke(this, EventArgs.Empty);
            IsBusy = true;
            var progress = new ProgressDialogFragment(Resources.LoadingEllipsis, false);
            ShowDialog?.Invoke(this, new ShowDialogEventArgs(progress, ProgressDialogTag));
            bool saved;
            // An exception from OnSaveAsync is logged as handled and counted as a failed save, so
            // callers that discard the task never see it; the finally step ends the dialog's
            // loading and clears IsBusy on both paths.
            try
            {
                saved = await OnSaveAsync();
            }
            catch (Exception ex)
            {
                Logger?.HandleException(ExceptionType.Handled, ex);
                saved = false;
            }
            finally
            {
                progress.LoadingSession.LoadingFinished();
                IsBusy = false;
            }
            // HasChanges is cleared only on success and before DialogDismissed. A host that
            // updates its action mode on that event therefore closes it after a save, but keeps it
            // open with the changes after a failure.
            if (saved)
                HasChanges = false;
            DialogDismissed?.Invoke(this, EventArgs.Empty);
            if (saved && GoBackOnSave)
                GoBack?.Invoke(this, EventArgs.Empty);
            return saved;
        }

        /// <summary>
        /// Drops the changes.
        /// </summary>
        public async Task CancelAsync()
        {
            if (IsBusy)
                return;
            EndEditing?.Invoke(this, EventArgs.Empty);
            await OnCancelAsync();
            HasChanges = false;
            if (GoBackOnCancel)
                GoBack?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// By default a save does nothing and reports success.
        /// </summary>
        protected virtual Task<bool> OnSaveAsync()
        {
            return Task.FromResult(true);
        }

        protected virtual Task OnCancelAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the focus off the field being edited, so its value is committed, and hides the keyboard.
        /// </summary>
        public void OnEndEditing(Activity activity)
        {
            // With no focused view there is nothing to commit, and the keyboard is left as it is.
            var focused = activity.CurrentFocus;
            if (focused == null)
                return;
            focused.ClearFocus();
            // The keyboard is hidden through the window token of the view that had the focus.
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService);
            inputMethodManager?.HideSoftInputFromWindow(focused.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Called each time the host comes back to the foreground.
        /// </summary>
        public virtual void OnRestart(Activity activity)
        {
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            // Both items are shown as action buttons with their text, Save ordered before Cancel.
            menu.Add(0, SaveItemId, 0, Resources.Save).SetShowAsAction(ShowAsAction.Always | ShowAsAction.WithText);
            menu.Add(0, CancelItemId, 1, Resources.Cancel).SetShowAsAction(ShowAsAction.Always | ShowAsAction.WithText);
            return true;
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            // While a save runs, both items are disabled.
            menu.FindItem(SaveItemId)?.SetEnabled(!IsBusy);
            menu.FindItem(CancelItemId)?.SetEnabled(!IsBusy);
            return true;
        }

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                case SaveItemId:
                    // The task is discarded; SaveAsync catches save failures itself.
                    _ = SaveAsync();
                    return true;
                case CancelItemId:
                    _ = CancelAsync();
                    return true;
            }
            return false;
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
            // Closed with changes left and neither Save nor Cancel running (the back key): the changes are dropped, as Cancel.
            if (HasChanges && !IsBusy)
                _ = CancelAsync();
        }
    }
}
