using System.Linq;
using Android.App;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;

namespace WelriVio.UI.Helpers
{
    /// <summary>
    /// Runtime permissions of the app.
    /// </summary>
    public static class DevicePermissions
    {
        private const int PermissionsRequestCode = 4077;

        public static bool PermissionGranted(params string[] permissions)
        {
            return permissions.All(p => ContextCompat.CheckSelfPermission(Application.Context, p) == Permission.Granted);
        }

        /// <summary>
        /// Asks for the permissions not yet granted; true when all were granted already.
        /// </summary>
        public static bool TryGetMultiplePermissions(Activity activity, params string[] permissions)
        {
            var missing = permissions.Where(p => ContextCompat.CheckSelfPermission(activity, p) != Permission.Granted).ToArray();
            if (missing.Length == 0)
                return true;
            ActivityCompat.RequestPermissions(activity, missing, PermissionsRequestCode);
            return false;
        }
    }
}
