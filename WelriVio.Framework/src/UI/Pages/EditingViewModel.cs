/*
 * Base for pages that edit data. A subclass sets HasChanges, which enables SaveCommand and
 * CancelCommand and publishes an editing group event that locks the group's other screens;
 * clearing it unlocks them. While active, the model listens to that event and sets
 * IsEditingAllowed from messages that other screens of its group send. Save validates and then
 * runs the subclass's save hook, while cancel runs the cancel hook. Both set IsSaving for their
 * run, which disables the commands, and they log any exception from the hooks and show it when a
 * dialog service exists, instead of rethrowing it.
 */
using System;
using System.Threading.Tasks;
using WelriVio.UI;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Framework.UI.Pages
{
    /// <summary>
    /// Portable base of the metadata pages: tracks unsaved changes, locks the other screens of its
    /// editing group while it has them, and saves or cancels them through SaveCommand and CancelCommand.
    /// </summary>
    public abstract class EditingViewModel : ViewModelBase
    {
        /// <summary>
        /// Identifies this screen in group events, so it ignores its own lock and unlock messages.
        /// </summary>
        private readonly Guid _screenId = Guid.NewGuid();
        private bool _hasChanges;
        private bool _isSaving;
        private bool _isEditingAllowed = true;

        public IEventAggregator EventAggregator { get; }

        public Command SaveCommand { get; }

        public Command CancelCommand { get; }

        /// <summary>
        /// Each model starts in a group of its own, so no other screen is locked until pages are
        /// given the same group name.
        /// </summary>
        public string EditingGroup { get; set; } = Guid.NewGuid().ToString();

        public bool HasChanges
        {
            get => _hasChanges;
            protected set
            {
                if (SetProperty(ref _hasChanges, value))
                {
                    OnHasChangesChanged();
                }
            }
        }

        public bool IsSaving
        {
            get => _isSaving;
            private set
            {
                if (SetProperty(ref _isSaving, value))
                {
                    // Both commands depend on IsSaving, so they are queried again at each change
                    // of it.
                    SaveCommand.RaiseCanExecuteChanged();
                    CancelCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsEditingAllowed
        {
            get => _isEditingAllowed;
            private set => SetProperty(ref _isEditingAllowed, value);
        }

        private readonly IDialogService _dialogService;

        protected EditingViewModel(IEventAggregator eventAggregator, IDialogService dialogService)
        {
            EventAggregator = eventAggregator;
            _dialogService = dialogService;
            // Both commands can run only when there are changes and no save or cancel is in
            // progress.
            SaveCommand = Command.FromAsyncMethod(SaveChangesAsync, () => !IsSaving && HasChanges);
            CancelCommand = Command.FromAsyncMethod(CancelChangesAsync, () => !IsSaving && HasChanges);
        }

        protected virtual void OnHasChangesChanged()
        {
            SaveCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
            if (HasChanges)
            {
                DisableGroup();
            }
            else
            {
                EnableGroup();
            }
        }

        /// <summary>
        /// Locks the other screens of the editing group.
        /// </summary>
        protected void DisableGroup()
        {
            EventAggregator?.GetEvent<EditingGroupEvent>().Publish(new EditingGroupEventArgs(EditingGroup, _screenId, false));
        }

        /// <summary>
        /// Unlocks every screen of the editing group.
        /// </summary>
        protected void EnableGroup()
        {
            EventAggregator?.GetEvent<EditingGroupEvent>().Publish(new EditingGroupEventArgs(EditingGroup, _screenId, true));
        }

        private void OnEditingGroupChanged(EditingGroupEventArgs args)
        {
            // Only other screens of the same group react, and the latest message from any of them
            // sets IsEditingAllowed.
            if (args.Group == EditingGroup && args.ScreenId != _screenId)
            {
                IsEditingAllowed = args.Enabled;
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (EventAggregator != null)
            {
                if (IsActive)
                {
                    // Because it subscribes only while active, an inactive screen keeps the
                    // IsEditingAllowed value it had when it was deactivated.
                    EventAggregator.GetEvent<EditingGroupEvent>().Subscribe(OnEditingGroupChanged);
                }
                else
                {
                    EventAggregator.GetEvent<EditingGroupEvent>().Unsubscribe(OnEditingGroupChanged);
                }
            }
        }

        public async Task<bool> SaveChangesAsync()
        {
            // Calling save with no changes or during a save breaks the rule that the commands'
            // can-execute checks keep, so it throws.
            if (!HasChanges || IsSaving)
            {
                throw new InvalidOperationException();
            }

            IsSaving = true;
            try
            {
                // A failed validation returns false without saving; the finally block still resets
                // IsSaving.
                if (!await ValidateAsync())
                {
                    return false;
                }

                try
                {
                    // Returning true only means the hook did not throw; clearing HasChanges is
                    // left to the subclass.
                    await OnSaveChangesAsync();
                    return true;
                }
                catch (Exception ex)
                {
                    Logger?.HandleException(ExceptionType.Handled, ex);
                    await ShowErrorAsync(ex, Properties.Resources.FailedToSaveChanges);
                    return false;
                }
            }
            finally
            {
                IsSaving = false;
            }
        }

        protected virtual Task OnSaveChangesAsync() => Task.CompletedTask;

        protected async Task<bool> ValidateAsync()
        {
            try
            {
                return await OnValidateAsync();
            }
            catch (Exception ex)
            {
                Logger?.HandleException(ExceptionType.Handled, ex);
                await ShowErrorAsync(ex, Properties.Resources.FailedToValidateChanges);
                return false;
            }
        }

        /// <summary>
        /// By default, validation defers to the synchronous OnValidate, which accepts everything.
        /// </summary>
        protected virtual Task<bool> OnValidateAsync() => Task.FromResult(OnValidate());

        protected virtual bool OnValidate() => true;

        protected async Task CancelChangesAsync()
        {
            if (!HasChanges || IsSaving)
            {
                throw new InvalidOperationException();
            }

            IsSaving = true;
            try
            {
                // Errors from cancelling are shown but not rethrown. HasChanges is not changed
                // here; the hook decides whether it clears.
                await OnCancelChangesAsync();
            }
            catch (Exception ex)
            {
                Logger?.HandleException(ExceptionType.Handled, ex);
                await ShowErrorAsync(ex, Properties.Resources.FailedToCancelChanges);
            }
            finally
            {
                IsSaving = false;
            }
        }

        protected virtual Task OnCancelChangesAsync()
        {
            OnCancelChanges();
            return Task.CompletedTask;
        }

        protected virtual void OnCancelChanges()
        {
        }

        private Task ShowErrorAsync(Exception exception, string message)
        {
            // Without a dialog service, errors are only logged.
            return _dialogService == null ? Task.CompletedTask : _dialogService.ShowException(exception, false, null, message);
        }
    }

    public sealed class EditingGroupEvent : PubSubEvent<EditingGroupEventArgs>
    {
    }

    /// <summary>
    /// Enabled false locks the group's other screens and true unlocks them; ScreenId lets the
    /// sender skip its own message.
    /// </summary>
    public sealed class EditingGroupEventArgs
    {
        public string Group { get; }
        public Guid ScreenId { get; }
        public bool Enabled { get; }

        public EditingGroupEventArgs(string group, Guid screenId, bool enabled)
        {
            Group = group;
            ScreenId = screenId;
            Enabled = enabled;
        }
    }
}
