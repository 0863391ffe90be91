/*
 * Turns incoming push messages into Android notifications. A remote-assistance payload is handed
 * to the dialog manager and may post a missed-call notification, and then processing stops. Any
 * other message becomes a notification if it has a notification payload or a "message" data entry.
 * Data messages that also carry a "command" are parsed into a command name and variables, which
 * travel as extras on the launch intent so that the tap brings the app forward with that command.
 * The push notification service is told about each notification shown, just before it is posted.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using WelriVio.Framework.RemoteAssistance;
using WelriVio.Localization;
using WelriVio.RemoteAssistance;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace WelriVio.Framework.Services
{
    [Service(Exported = true), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMessagingService : Firebase.Messaging.FirebaseMessagingService
    {
        // Every notification this service posts ends up on this channel; SetupNotificationChannel
        // creates it on demand.
        private const string NotificationChannelId = "WelriVio.WeltadorPushNotificationChannel";

        // The channel title is taken from the localized strings when the service instance is
        // created.
        private readonly string _notificationChannelTitle = Strings.PushNotifications;

        public override void OnMessageReceived(RemoteMessage message)
        {
            // A remote-assistance push carries its notification as JSON; it goes to the call
            // screens, and a call cancelled before it was answered is shown as a missed call.
            if (message.Data.TryGetValue("remote_assistance", out var remoteAssistanceJson))
            {
                // The StringEnumConverter lets enum fields in the payload be given by their names.
                var remoteAssistance = JsonConvert.DeserializeObject<RemoteAssistanceNotification>(remoteAssistanceJson, new StringEnumConverter());
                if (Resolver.TryResolve<IRemoteAssistanceDialogManager>(out var dialogManager))
                    dialogManager.HandlePushNotification(remoteAssistance);
                // The missed-call data is a dictionary keyed by name; an empty dictionary means
                // there is nothing to show. This check runs even when no dialog manager resolved.
                var missedCall = RemoteAssistanceNotifications.GetMissedCallNotification(remoteAssistance, this);
                if (missedCall.Count > 0 && GetSystemService(NotificationService) is NotificationManager manager)
                {
                    SetupNotificationChannel(manager);
                    manager.Notify((int)missedCall["NOTIFICATION_ID"], new NotificationCompat.Builder(this, NotificationChannelId)
                        .SetContentIntent((PendingIntent)missedCall["PENDING_INTENT"])
                        .SetContentTitle((string)missedCall["CONTENT_TITLE"])
                        .SetContentText((string)missedCall["CONTENT_TEXT"])
                        .SetSmallIcon(Resources.GetIdentifier("pushnotification_icon", "drawable", PackageName))
                        .SetAutoCancel(true)
                        .Build());
                }
                return;
            }

            // These flags and texts are filled by the two payload branches below, then read once
            // the notification is built.
            bool hasNotification = false;
            bool isBringToFrontNotification = false;
            string title = null;
            string messageStr = null;

            var commandName = string.Empty;
            Dictionary<string, string> commandVars = new();

            Resolver.TryResolve<IPushNotificationService>(out var returnedObj);

            // A notification payload takes precedence; the data entries are only read when it is
            // absent.
            var notification = message.GetNotification();
            if (notification != null)
            {
                // A body of exactly "1" is not shown. Any other body, null included, is shown with
                // its title.
                if (notification.Body != "1")
                {
                    hasNotification = true;
                    title = notification.Title;
                    messageStr = notification.Body;
                }
            }
            else if (message.Data.ContainsKey("message"))
            {
                hasNotification = true;

                // With a command, doubled backslashes are collapsed to single ones, and the title
                // comes from "message" while the body text stays null.
                if (message.Data.ContainsKey("command"))
                {
                    //Visualizers notifications
                    var command = message.Data["command"].Replace("\\\\", "\\");
                    title = message.Data["message"];

                    // The command is a JSON object body without braces. For example,
                    // "cmd_name":"Open","cmd_var_id":"5" gives commandName "Open" and
                    // commandVars["id"] = "5". A variable key keeps only its third
                    // underscore-separated part, so "cmd_var_a_b" yields "a", and a repeated name
                    // makes Add throw.
                    foreach (var vars in JObject.Parse("{" + command + "}"))
                    {
                        if (vars.Key.Equals("cmd_name"))
                        {
                            commandName = vars.Value.ToString();
                            isBringToFrontNotification = true;
                        }
                        else if (vars.Key.Contains("cmd_var"))
                        {
                            var varName = vars.Key.Split('_')[2];
                            commandVars.Add(varName, vars.Value.ToString());
                        }

                    }
                }
                else
                {
                    title = message.Data["message"];
                }
            }


            if (hasNotification)
            {
                var notificationManager = GetSystemService(NotificationService) as NotificationManager;
                var launchIntent = PackageManager.GetLaunchIntentForPackage(PackageName).SetPackage(null);              //Open the app on default launch activity

                // On Android 8.0 and later a channel with the builder's initial id is created. The
                // builder is moved onto NotificationChannelId further down, though.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    NotificationChannel channel = new NotificationChannel("AURENA_NATIVE", "Mobile App", NotificationImportance.Default)
                    {
                        Description = "Mobile App Notifications"
                    };

                    notificationManager.CreateNotificationChannel(channel);
                }

                if (isBringToFrontNotification)
                {
                    // Replaces the default launch intent with a bare one for the same launch
                    // activity; the command name and variables travel as extras with keys and
                    // values in matching order.
                    launchIntent = new Intent("android.intent.action.MAIN").SetComponent(launchIntent.Component);
                    launchIntent.PutExtra("cmdName", commandName);

                    IList<string> keys = new List<string>();
                    IList<string> values = new List<string>();
                    foreach (var pair in commandVars)
                    {
                        keys.Add(pair.Key);
                        values.Add(pair.Value);
                    }
                    launchIntent.PutStringArrayListExtra("cmd_vars", keys);
                    launchIntent.PutStringArrayListExtra("cmd_var_values", values);
                }
                else
                {
                    // Without a command, the default launch intent is marked as a launcher MAIN
                    // intent, so tapping resumes the app as the home-screen icon would.
                    launchIntent.SetAction("android.intent.action.MAIN");
                    launchIntent.AddCategory("android.intent.category.LAUNCHER");
                }
                
                // A random hash gives each notification its own id, so a new one does not replace
                // an earlier one unless the hash collides.
                int notificationId = System.Guid.NewGuid().GetHashCode(); //Unique id for this notification
                // Every pending intent uses request code 0, and Android matches pending intents
                // without comparing extras. CancelCurrent discards a matching earlier one, so the
                // new command extras take effect instead of stale ones.
                var pendingIntent = PendingIntent.GetActivity(this, 0, launchIntent, isBringToFrontNotification ? PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable : PendingIntentFlags.Immutable);

                var notificationBuilder = new NotificationCompat.Builder(this, "AURENA_NATIVE")
                    .SetContentIntent(pendingIntent)
                    .SetContentTitle(title)
                    .SetContentText(messageStr)
                    .SetSmallIcon(Resources.GetIdentifier("pushnotification_icon", "drawable", PackageName))
                    .SetDefaults(7)
                    .SetAutoCancel(true);

                // Channels exist only from Android 8.0; older versions get maximum priority on the
                // notification itself instead.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    SetupNotificationChannel(notificationManager);
                    notificationBuilder.SetChannelId(NotificationChannelId);
                }
                else
                {
                    notificationBuilder.SetPriority((int)NotificationPriority.Max);
                }
                    
                var builtNotification = notificationBuilder.Build();
                
                // The service is told before posting. If no notification manager was obtained,
                // nothing is posted, but the service has still been told.
                var service = returnedObj as PushNotificationService;
                service?.PushNotificationReceived();
                notificationManager?.Notify(notificationId, builtNotification);
            }
        }
        // Creating a channel whose id already exists does not recreate it, so this can run before
        // every post. A null manager is skipped.
        private void SetupNotificationChannel(NotificationManager notificationManager)
        {
            if (notificationManager is not null)
            {
                var messageNotificationChannel = new NotificationChannel(NotificationChannelId, _notificationChannelTitle, NotificationImportance.Max);
                messageNotificationChannel.EnableLights(true);
                notificationManager.CreateNotificationChannel(messageNotificationChannel);
            }
        }
    }
}
