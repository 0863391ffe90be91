using System;
using System.Threading.Tasks;
using WelriVio.UI;
using WelriVio.Utility;
using Prism.Events;
using Windows.UI.Popups;

namespace WelriVio.Framework.UI.Observables
{
    /// <summary>
    /// Represents an editing view model which extends the EditAwareViewModel class, and provides an additional IsSaving property to indicate whether the view model is saving changes.
    /// </summary>
    public class EditingViewModel : EditAwareViewModel
    {
        #region Fields

        private bool _isSaving;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Gets the SaveCommand that saves changes asynchronously.
        /// </summary>
        /// <value>The command that saves changes asynchronously.</value>
        public Command SaveCommand { get; private set; }
        /// <summary>
        /// Gets the CancelCommand that cancels changes asynchronously.
        /// </summary>
        /// <value>The command that cancels changes asynchronously.</value>
        public Command CancelCommand { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a saving is in progress.
        /// </summary>
        /// <value><c>true</c> if saving; otherwise, <c>false</c>.</value>
        public bool IsSaving
        {
            get { return _isSaving; }
            private set
            {
                // Notifications fire only on a real change, and OnIsSavingChanged runs after
                // OnPropertyChanged so command state refreshes once the new value is visible.
                if (_isSaving != value)
                {
                    _isSaving = value;
                    OnPropertyChanged();
                    OnIsSavingChanged();
                }
            }
        }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EditingViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">An <see cref="IEventAggregator"/> instance.</param>
        public EditingViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            // Both commands are disabled while a save or cancel runs and when there is nothing to
            // save. This guard only holds if CanExecuteChanged is raised whenever IsSaving or
            // HasChanges changes.
            SaveCommand = Command.FromAsyncMethod(SaveChangesAsync, () => !IsSaving && HasChanges);
            CancelCommand = Command.FromAsyncMethod(CancelChangesAsync, () => !IsSaving && HasChanges);
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Called when the value of the <see cref="EditAwareViewModel.HasChanges"/> property has changed.
        /// </summary>
        protected override void OnHasChangesChanged()
        {
            base.OnHasChangesChanged();
            SaveCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Asynchronously saves changes.
        /// </summary>
        /// <returns>A <see cref="Task{TResult}"/> that can be awaited and returns a value indicating whether the changes were saved.</returns>
        public async Task<bool> SaveChangesAsync()
        {
            // Direct callers get the same guard as the command. A second call while one is running
            // throws instead of overlapping.
            if (!HasChanges || IsSaving)
                throw new InvalidOperationException();

            IsSaving = true;

            // Validation failures never throw here. ValidateAsync logs them, shows a dialog and
            // returns false, so persisting is skipped.
            bool success = await ValidateAsync();
            if (success)
            {
                //Attempt to save local changes
                Exception exception = null;

                try
                {
                    await OnSaveChangesAsync();
                }
                catch (Exception ex)
                {
                    exception = ex;
                    Logger?.HandleException(Utility.ExceptionType.Handled, ex);
                }

                if (exception != null)
                {
                    success = false;

                    string message = Properties.Resources.FailedToSaveChanges;
                    // Database errors with a specific type pass their own message to the user.
                    // Generic ones and all other exceptions show the fixed failure text.
                    if (exception is Database.DbException dbException && dbException.ExceptionType != Database.DbExceptionType.Unknown)
                        message = exception.Message;

                    // IsSaving stays true until the dialog closes, so the commands stay disabled
                    // while the user reads the error.
                    await new MessageDialog(message).ShowAsync();
                }
            }

            // No finally block wraps this method. If ShowAsync throws, IsSaving stays true and
            // both commands remain disabled.
            IsSaving = false;

            return success;
        }

        /// <summary>
        /// Called when local changes are being saved.
        /// </summary>
        /// <returns>A <see cref="Task"/> that can be awaited.</returns>
        protected virtual async Task OnSaveChangesAsync()
        {
            // Overrides put the actual persistence here. Any exception they throw is caught by
            // SaveChangesAsync.
            await Task.Yield();
        }

        /// <summary>
        /// Called when the value of the <see cref="EditingViewModel.IsSaving"/> property has changed.
        /// </summary>
        protected virtual void OnIsSavingChanged()
        {
            SaveCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Asynchronously validates changes.
        /// </summary>
        /// <returns>A <see cref="Task{TResult}"/> that can be awaited and returns a value indicating whether the validation is successful.</returns>
        protected async Task<bool> ValidateAsync()
        {
            bool valid = false;
            Exception exception = null;

            try
            {
                valid = await OnValidateAsync();
            }
            catch (Exception ex)
            {
                exception = ex;
                Logger?.HandleException(Utility.ExceptionType.Handled, ex);
            }

            if (exception != null)
            {
                await new MessageDialog(Properties.Resources.FailedToValidateChanges).ShowAsync();
                // A throwing validator always counts as invalid, whatever it returned before.
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Asynchronously validates changes.
        /// </summary>
        /// <returns>A <see cref="Task{TResult}"/> that can be awaited and returns a value indicating whether the validation is successful.</returns>
        protected virtual async Task<bool> OnValidateAsync()
        {
            // Lets subclasses keep validation synchronous by overriding OnValidate. Asynchronous
            // overrides replace this method instead.
            return await Task.FromResult(OnValidate());
        }

        /// <summary>
        /// Validates changes.
        /// </summary>
        /// <returns><c>true</c> if the validation is successful; otherwise, <c>false</c>.</returns>
        protected virtual bool OnValidate()
        {
            return true;
        }

        /// <summary>
        /// Asynchronously cancels changes.
        /// </summary>
        /// <returns>A <see cref="Task"/> that can be awaited.</returns>
        protected async Task CancelChangesAsync()
        {
            if (!HasChanges || IsSaving)
                throw new InvalidOperationException();

            IsSaving = true;

            //Attempt to cancel local changes
            Exception exception = null;

            try
            {
                await OnCancelChangesAsync();
            }
            catch (Exception ex)
            {
                exception = ex;
                Logger?.HandleException(Utility.ExceptionType.Handled, ex);
            }

            if (exception != null)
            {
                // Unlike a save, a failed cancel has no caller-visible result. The user only sees
                // this dialog.
                await new MessageDialog(Properties.Resources.FailedToCancelChanges).ShowAsync();
            }

            IsSaving = false;
        }

        /// <summary>
        /// Asynchronously cancels changes.
        /// </summary>
        protected virtual Task OnCancelChangesAsync()
        {
            OnCancelChanges();
            // Runs OnCancelChanges synchronously and returns a completed task. Exceptions from
            // OnCancelChanges are thrown before any task exists, and CancelChangesAsync still
            // catches them because it awaits this call inside try.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Cancels changes.
        /// </summary>
        protected virtual void OnCancelChanges()
        {
        }

        #endregion // Methods
    }
}
