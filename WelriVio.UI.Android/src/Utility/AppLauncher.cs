/*
 * Builds intents for calls, text messages, e-mail, web links and map places, and starts each one
 * through the apps on the device. Launch adds NewTask when the context is not an activity.
 */
using System;
using System.Globalization;
using Android.Content;

namespace WelriVio.Utility
{
    /// <summary>
    /// Hands phone numbers, e-mail addresses, links and places to the device's apps.
    /// </summary>
    public static class AppLauncher
    {
        /// <summary>
        /// Link and Browser are handled alike, by the default case below.
        /// </summary>
        public enum CommMethod
        {
            Call,
            Sms,
            Email,
            Link,
            Browser,
        }

        public static void CommMethodLaunch(Context context, CommMethod commMethod, string commValue)
        {
            // An empty or null value starts nothing.
            if (string.IsNullOrEmpty(commValue))
                return;
            Intent intent;
            switch (commMethod)
            {
                case CommMethod.Call:
                    // ActionDial opens the dialer with the number filled in; the user still places
                    // the call.
                    intent = new Intent(Intent.ActionDial, global::Android.Net.Uri.Parse("tel:" + commValue));
                    break;
                case CommMethod.Sms:
                    intent = new Intent(Intent.ActionSendto, global::Android.Net.Uri.Parse("smsto:" + commValue));
                    break;
                case CommMethod.Email:
                    intent = new Intent(Intent.ActionSendto, global::Android.Net.Uri.Parse("mailto:" + commValue));
                    break;
                default:
                    intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(new UriBuilder(commValue).Uri.ToString()));
                    break;
            }
            Launch(context, intent);
        }

        /// <summary>
        /// Shows the place in the maps app, by coordinates when given, else by address.
        /// </summary>
        public static void OpenMap(Context context, string address, double? latitude = null, double? longitude = null)
        {
            string uri;
            // Coordinates take priority over the address. The invariant culture keeps '.' as the
            // decimal point, so 52.1 and 4.3 give "geo:52.1,4.3?q=52.1,4.3".
            if (latitude.HasValue && longitude.HasValue)
                uri = string.Format(CultureInfo.InvariantCulture, "geo:{0},{1}?q={0},{1}", latitude.Value, longitude.Value);
            else if (!string.IsNullOrEmpty(address))
                uri = "geo:0,0?q=" + global::Android.Net.Uri.Encode(address);
            else
                return;
            // With neither coordinates nor an address, the method has already returned.
            Launch(context, new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri)));
        }

        private static void Launch(Context context, Intent intent)
        {
            // Android needs NewTask to start an activity from a context that is not an activity.
            if (!(context is global::Android.App.Activity))
                intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }
    }
}
