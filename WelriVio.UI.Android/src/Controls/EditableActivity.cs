using System;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using WelriVio.Utility;
using WelriVio.UI.Services;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Helpers;

namespace WelriVio.UI.Controls
{
    /// <summary>An Android Activity that supports editing.</summary>
    /// <remarks>
    /// <para>
    /// A generic Activity that shows a save/cancel action mode while its
    /// contents have changes.
    /// </para>
    /// </remarks>
    public class EditableActivity : UmaActivity
    {

        public bool GoBackOnSave
        {
            // Reads fall back to false, but writes go to _editable directly, so the setters need a
            // non-null implementation.
            get => _editable?.GoBackOnSave ?? false;
            set
            {
                if (_editable?.GoBackOnSave != value)
                {
                    _editable.GoBackOnSave = value;
                }
            }
        }

  
        public bool GoBackOnCancel
        {
            get => _editable?.GoBackOnCancel ?? false;
            set
            {
                if (_editable?.GoBackOnCancel != value)
                {
                    _editable.GoBackOnCancel = value;
                }
            }
        }

        public EditableActivity() : this(new EditableImplementation())
        {
            
        }
        /// <summary>
        /// Subclasses can pass their own implementation; every event is wired here, so it must not
        /// be null.
        /// </summary>
        protected EditableActivity(EditableImplementation editable)
        {
            _editable = editable;

            _editable.HasChangesChanged += (sender, b) => OnHasChangesChanged();
            _editable.IsBusyChanged += (sender, args) => OnIsBusyChanged();
            _editable.ShowDialog += (sender, args) => args.Dialog.Show(SupportFragmentManager, args.Tag);
            // Editing ends by letting the implementation act on this activity.
            _editable.EndEditing += (sender, args) => _editable.OnEndEditing(this);
            _editable.GoBack += (sender, args) => OnGoBack();
            _editable.DialogDismissed += OnDialogDismissed;
        }


        /// <summary>Gets a value indicating whether the view model is busy.</summary>
        /// <remarks>
        /// <c>IsBusy</c> is <c>true</c> when the
        /// <c>EditableActivity</c> is doing some work and it doesn't make sense
        /// to do other things like change the current Activity.
        /// </remarks>
        public bool IsBusy
        {
            get { return _editable.IsBusy; }
        }

        /// <summary>If not null, used for logging.</summary>
        /// <remarks>
        /// <para>
        /// The Logger is used to log issues, for example dismissal of a dialog.
        /// </para>
        /// </remarks>
        public ILogger Logger
        {
            get { return _editable.Logger; }
            protected set { _editable.Logger = value; }
        }

        /// <summary>Gets or sets a flag indicating if contents have changed.</summary>
        /// <remarks>
        /// <para>
        /// Set HasChanges to true if the contents have changed, or it can be
        /// derived from the contents. Setting HasChanges to true enables the
        /// Save/Cancel action bar.
        /// </para>
        /// </remarks>
        public virtual bool HasChanges
        {
            get { return _editable.HasChanges; }
            protected set { _editable.HasChanges = value; }
        }

        protected virtual void OnHasChangesChanged()
        {
            if (HasChanges)
            {
                if (SupportActionBar == null)
                {
                    // With no action bar yet, the action mode is started later in OnStart.
                    _restartActionModeOnStart = true;
                }
                else
                {
                    // The implementation is the action mode callback, so it handles save and
                    // cancel.
                    _actionMode = StartSupportActionMode(_editable);
                }
            }
            else
            {
                _actionMode?.Finish();
                _actionMode = null;
            }

        }

        public override void OnBackPressed()
        {
            if (HasChanges)
            {
                // While there are changes, Back only closes the action mode and keeps the activity
                // open.
                _actionMode?.Finish();
                _actionMode = null;
                return;
            }
            base.OnBackPressed();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The flag is cleared once used, and the action mode starts only if changes remain.
            if (_restartActionModeOnStart)
            {
                _restartActionModeOnStart = false;
                if (HasChanges)
                {
                    _actionMode = StartSupportActionMode(_editable);
                }
            }
        }

        private AndroidX.AppCompat.View.ActionMode _actionMode;
        private bool _restartActionModeOnStart;
        private readonly EditableImplementation _editable;

        private void OnDialogDismissed(object sender, EventArgs args)
        {
            // A dialog closes the action mode, so it is started again if changes remain.
            if (HasChanges)
            {
                _actionMode = StartSupportActionMode(_editable);
            }
        }
        protected virtual void OnGoBack()
        {
            Finish();
        }

        protected virtual void OnIsBusyChanged()
        {
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, including the first one.
            _editable?.OnRestart(this);
        }
    }
}
