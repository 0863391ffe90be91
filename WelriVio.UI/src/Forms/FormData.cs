using System.Threading.Tasks;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Forms
{
    /// <summary>
    /// The data behind a form screen: builds the form (OnSetupForm), validates it, and saves or
    /// cancels its changes. Subclasses say when there are changes by setting HasChanges.
    /// </summary>
    public abstract class FormData : ViewModelBase
    {
        private Form _form;
        private string _title;
        private bool _hasChanges;
        private bool _isSaving;
        private bool _canAddNew;
        private bool _reloadOnSave;

        public Form Form
        {
            get => _form;
            protected set => SetProperty(ref _form, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool HasChanges
        {
            get => _hasChanges;
            set => SetProperty(ref _hasChanges, value);
        }

        /// <summary>
        /// Whether a new record may be started from this form.
        /// </summary>
        public bool CanAddNew
        {
            get => _canAddNew;
            set => SetProperty(ref _canAddNew, value);
        }

        /// <summary>
        /// Whether the form starts over with a new record after saving.
        /// </summary>
        public bool ReloadOnSave
        {
            get => _reloadOnSave;
            set => SetProperty(ref _reloadOnSave, value);
        }

        /// <summary>
        /// True while SaveChangesAsync runs.
        /// </summary>
        public bool IsSaving
        {
            get => _isSaving;
            private set => SetProperty(ref _isSaving, value);
        }

        /// <summary>
        /// Builds the form.
        /// </summary>
        protected void SetupForm()
        {
            Form = OnSetupForm();
        }

        /// <summary>
        /// Makes the form; by default one without fields.
        /// </summary>
        protected virtual Form OnSetupForm()
        {
            return new Form();
        }

        /// <summary>
        /// Clears the form's validation and checks it again.
        /// </summary>
        /// <returns>true when the data may be saved.</returns>
        public async Task<bool> ValidateAsync()
        {
            Form?.ClearValidation();
            return OnValidate() && await OnValidateAsync();
        }

        /// <summary>
        /// By default every required field must have a value.
        /// </summary>
        protected virtual bool OnValidate()
        {
            return Form == null || Form.ValidateRequiredFields();
        }

        protected virtual Task<bool> OnValidateAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Validates and saves; afterwards there are no changes left.
        /// </summary>
        /// <returns>false when validation failed and nothing was saved.</returns>
        public async Task<bool> SaveChangesAsync()
        {
            if (!await ValidateAsync())
            {
                return false;
            }

            IsSaving = true;
            try
            {
                var saving = OnSaveChangesAsync();
                await saving;
                // A form whose save answers with its own checks (Task<bool>) has saved only on true.
                if (saving is Task<bool> saved && !saved.Result)
                {
                    return false;
                }
            }
            finally
            {
                IsSaving = false;
            }

            HasChanges = false;
            return true;
        }

        protected virtual Task OnSaveChangesAsync()
        {
            OnSaveChanges();
            return Task.CompletedTask;
        }

        protected virtual void OnSaveChanges()
        {
        }

        /// <summary>
        /// Drops the changes; afterwards there are none left.
        /// </summary>
        public async Task CancelChangesAsync()
        {
            await OnCancelChangesAsync();
            Form?.ClearValidation();
            HasChanges = false;
        }

        protected virtual Task OnCancelChangesAsync()
        {
            OnCancelChanges();
            return Task.CompletedTask;
        }

        protected virtual void OnCancelChanges()
        {
        }

        /// <summary>
        /// Empties the data shown.
        /// </summary>
        public virtual void Clear()
        {
        }
    }
}
