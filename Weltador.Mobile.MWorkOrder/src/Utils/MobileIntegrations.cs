/*
 * Launches another installed Android app described by a MobileIntegrationRow. It first treats
 * AppId as an intent action, falls back to the launch intent of the package with that id, and then
 * passes the row's URL and the caller's parameters as string extras.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Android.App;
using Android.Content;
using Weltador.Mobile.MWorkOrder.Core.ExecutionStates;
using WelriVio.Utility;
using Microsoft.Practices.ObjectBuilder2;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Utils
{
    public static class MobileIntegrations
    {
        /// <summary>
        /// Start an APK
        /// </summary>
        /// <param name="integration">The integration definition</param>
        /// <param name="activity">The activity</param>
        /// <param name="parameters">The parameters</param>
        /// <returns>false if the apk is not available</returns>
        public static bool StartApk(this MobileIntegrationRow integration, Activity activity, IDictionary<string, object> parameters)
        {
            var intent = new Intent(integration.AppId);
            // A null result means no activity handles AppId as an action, so AppId is then tried
            // as a package name.
            if (intent.ResolveActivity(activity.PackageManager) == null)
            {
                intent = activity.PackageManager.GetLaunchIntentForPackage(integration.AppId);
            }
            // GetLaunchIntentForPackage gives null when no such package has a launch activity,
            // which ends here with an error dialog.
            if (intent == null)
            {
                CommonStateMethods.ShowErrorDialog(Resources.YouMustHaveTheAppInstalledOnYourDevice);
                return false;
            }
            if (integration.Url != null)
            {
                intent.PutExtra("URL", integration.Url);
            }
            // A null parameters dictionary is skipped, entries with null values are dropped, and
            // each value is sent as its ToString text under the converted key.
            parameters?.Where(p => p.Value != null).ForEach(p => intent.PutExtra(p.Key.ToUpperCaseUnderscore(), p.Value.ToString()));

            activity.StartActivity(intent);
            return true;
        }

    }
}
