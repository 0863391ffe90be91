/*
 * Shows a modal, indeterminate progress dialog and hands back a LoadingSession that controls it.
 * The session is created with OnLoadingFinished as its callback, and that callback dismisses the
 * fragment. The optional cancel button only asks the session to cancel. The fragment is retained
 * across configuration changes.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using WelriVio.UI.Services;

namespace WelriVio.UI.Dialogs
{
    using AndroidX.AppCompat.App;
    using Localization;

    public class ProgressDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public string Message { get; }
        public Boolean AllowCancel { get; }

        public LoadingSession LoadingSession { get; }

        /// <summary>
        /// Returns the session rather than the fragment, and the caller finishes the session to
        /// close the dialog.
        /// </summary>
        public static LoadingSession Show(AppCompatActivity activity, string message, bool allowCancel)
        {
            var dialogFragment = new ProgressDialogFragment(message, allowCancel);
            dialogFragment.Show(activity.SupportFragmentManager.BeginTransaction(), "PROGRESS");

            return dialogFragment.LoadingSession;
        }

        public ProgressDialogFragment(string message, bool allowCancel)
        {
            Message = message;
            AllowCancel = allowCancel;

            LoadingSession = new LoadingSession(OnLoadingFinished);
        }

        void OnLoadingFinished()
        {
            Dismiss();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            RetainInstance = true; // retain dialog instance's even during the orient change
            // Back presses and outside touches don't cancel the dialog; cancelling goes through
            // the session instead.
            Cancelable = false;
            base.OnCreate(savedInstanceState);
        }

        public override void OnDestroyView()
        {
            // Clearing the dismiss message keeps the teardown of the retained dialog's view from
            // dismissing the fragment during a configuration change.
            if (Dialog != null && RetainInstance)
                Dialog.SetDismissMessage(null);
            base.OnDestroyView();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = new ProgressDialog(Activity);
            dialog.SetTitle(Message);
            dialog.SetCanceledOnTouchOutside(false);
            dialog.Indeterminate = true;

            if (AllowCancel)
            {
                // A null handler is passed here because the click is wired up in OnResume, once
                // the dialog has created its buttons.
                dialog.SetButton(Convert.ToInt32(DialogButtonType.Negative), Strings.Cancel, (EventHandler<DialogClickEventArgs>)null);
            }
            
            return dialog;
        }


        public override void OnResume()
        {
            base.OnResume();
            // We use OnResume to set the listener, that listener that will be bound to dialog's events: 
            var cancelButton = ((Android.App.AlertDialog)Dialog).GetButton((int)DialogButtonType.Negative);
            cancelButton.Click += CancelButton_Click;
        }
        
        private void CancelButton_Click(object sender, EventArgs e)
        {
            LoadingSession.RequestCancel();
        }
    }

}
