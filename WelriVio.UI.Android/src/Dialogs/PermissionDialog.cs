/*
 * Asks Android for one runtime permission as soon as the fragment is created. It maps the answer
 * to a PermissionResult, reports it through OnDismissed and then dismisses itself.
 */
using WelriVio.UI.Services;
using Java.Lang;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.PM;

namespace WelriVio.UI.Dialogs
{
    public class PermissionDialog : UmaResultDialog<PermissionDialog.PermissionResult>
    {
        /// <summary>
        /// The permission request code we use everywhere
        /// </summary>
        const int PermissionRequestCode = 555;

        /// <summary>
        /// This must be set before OnCreate runs, because the request is sent there.
        /// </summary>
        public string RequestedPermission { get; set; }

        public enum PermissionResult
        {
            Accepted,
            Cancelled,
            Denied
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestPermissions(new[] { RequestedPermission }, PermissionRequestCode);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == PermissionRequestCode && permissions.Length == 1)
            {
                if (grantResults[0] != Permission.Granted)
                {
                    // After a refusal, a false rationale flag means Android won't show the prompt
                    // again, so this case maps to Denied. A refusal that can still be asked again
                    // maps to Cancelled.
                    if (!ShouldShowRequestPermissionRationale(permissions[0]))
                    {
                        OnDismissed(PermissionResult.Denied);
                    }
                    else
                    {
                        OnDismissed(PermissionResult.Cancelled);
                    }
                }
                else
                {
                    OnDismissed(PermissionResult.Accepted);
                }
                Dismiss();
            }
            else
            {
                // Any other request code or permission count is reported as Cancelled.
                OnDismissed(PermissionResult.Cancelled);
                Dismiss();
            }
        }
    }
}
