/*
 * Base class for dialogs that report a typed result. OnDismissed marks the dialog as dismissing
 * and raises Dismissed, and retained instances skip the base dismissal handling until that has
 * happened.
 */
using System;

namespace WelriVio.UI.Dialogs
{
    public abstract class UmaResultDialog<T> : InitializableDialog
    {
        public event EventHandler<T> Dismissed
        {
            add
            {
                // Only one handler is kept, and further additions are ignored while one is
                // attached.
                if (_dismissed == null) { _dismissed += value; }
            }
            remove
            {
                if (_dismissed != null) { _dismissed -= value; }
            }
        }
        private EventHandler<T> _dismissed;

        protected bool Dismissing { get; set; }

        public bool Cancelled { get; protected set; }

        protected void OnDismissed(T value)
        {
            Dismissing = true;
            _dismissed?.Invoke(this, value);
        }

        public override void OnDismiss(Android.Content.IDialogInterface dialog)
        {
            if (!RetainInstance || Dismissing)
            {
                base.OnDismiss(dialog);
            }
        }

        public override void OnCancel(Android.Content.IDialogInterface dialog)
        {
            Cancelled = true;
            base.OnCancel(dialog);
        }
    }
}
