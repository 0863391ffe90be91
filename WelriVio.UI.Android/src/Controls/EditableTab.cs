/*
 * Connects an EditableImplementation to a tab fragment by turning its events into fragment
 * actions: starting or finishing the support action mode, locking the sibling tabs, showing
 * dialogs on the parent fragment manager, hiding the keyboard and finishing the activity. The
 * action mode is opened only while there are changes and the fragment is resumed. OnPause closes
 * it, and OnResume reopens it through UpdateActionMode.
 */
using AndroidX.AppCompat.App;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A tab with the Save/Cancel action mode of its EditableImplementation; while it has changes the
    /// other tabs cannot be chosen.
    /// </summary>
    public class EditableTab : UmaTabView
    {
        private readonly EditableImplementation _editable;
        private AndroidX.AppCompat.View.ActionMode _actionMode;

        public EditableTab() : this(new EditableImplementation())
        {
        }

        internal EditableTab(EditableImplementation editable)
        {
            _editable = editable;
            // Each HasChanges change opens or closes the action mode and, in a UmaTabActivity,
            // disables the tabs while changes exist; then the subclass hook runs.
            _editable.HasChangesChanged += (sender, args) =>
            {
                UpdateActionMode();
                if (base.Activity is UmaTabActivity tabActivity)
                    tabActivity.TabsEnabled = !_editable.HasChanges;
                OnHasChangesChanged();
            };
            _editable.DialogDismissed += (sender, args) => UpdateActionMode();
            _editable.ShowDialog += (sender, args) => args.Dialog.Show(ParentFragmentManager, args.Tag);
            // Skipped while the fragment has no activity, since OnEndEditing needs one.
            _editable.EndEditing += (sender, args) => { if (Activity != null) _editable.OnEndEditing(Activity); };
            _editable.GoBack += (sender, args) => OnGoBack();
        }

        public bool GoBackOnSave
        {
            get => _editable.GoBackOnSave;
            set => _editable.GoBackOnSave = value;
        }

        public bool GoBackOnCancel
        {
            get => _editable.GoBackOnCancel;
            set => _editable.GoBackOnCancel = value;
        }

        public virtual bool HasChanges
        {
            get => _editable.HasChanges;
            protected set => _editable.HasChanges = value;
        }

        public bool IsBusy => _editable.IsBusy;

        protected virtual void OnHasChangesChanged()
        {
        }

        protected virtual void OnGoBack()
        {
            Activity?.Finish();
        }

        private void UpdateActionMode()
        {
            // An existing mode is kept rather than started twice. If any condition fails (no
            // changes, not resumed, or a host that is not an AppCompatActivity), the mode is
            // finished instead.
            if (_editable.HasChanges && IsResumed && base.Activity is AppCompatActivity activity)
            {
                if (_actionMode == null)
                    _actionMode = activity.StartSupportActionMode(_editable);
            }
            else
            {
                _actionMode?.Finish();
                _actionMode = null;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            _editable.OnRestart(base.Activity);
            UpdateActionMode();
        }

        public override void OnPause()
        {
            _actionMode?.Finish();
            _actionMode = null;
            base.OnPause();
        }
    }
}
