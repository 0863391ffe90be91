using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using WelriVio.AppData.Online;
using WelriVio.Framework;
using WelriVio.Framework.RemoteAssistance;
using WelriVio.Localization;
using WelriVio.Utility;
using Newtonsoft.Json;

namespace WelriVio.RemoteAssistance
{
    /// <summary>
    /// Builds the content for a missed-call notification and keeps a per-caller count of missed
    /// calls in app settings.
    /// </summary>
    public static class RemoteAssistanceNotifications
    {
        /// <summary>
        /// The activity the missed-call notification opens (RemoteAssistanceTabActivity). It lives in
        /// WelriVio.Framework.Android with its Contacts and Recents tabs, which this project cannot reference,
        /// so WelriVio.Framework.Android's RemoteAssistanceDialogManager sets it when it is created.
        /// </summary>
        public static Type TabActivityType { get; set; }

        /// <summary>
        /// A call request the caller cancelled before this device answered (VIDEO_REQUEST_CANCELLED
        /// with no session here) is a missed call.
        /// Returns an empty dictionary when the category is not that, the device is offline,
        /// either service cannot be resolved, or a session is active; callers must handle that
        /// case.
        /// </summary>
        public static Dictionary<string, object> GetMissedCallNotification(RemoteAssistanceNotification remoteAssistanceNotification, Context context)
        {
            var notification = new Dictionary<string, object>();
            if (Resolver.TryResolve<IOnlineDataHandler>(out var onlineDataHandler) &&
                remoteAssistanceNotification.NotificationCategory == RemoteAssistanceNotificationCategory.VideoRequestCancelled &&
                onlineDataHandler.IsOnline &&
                Resolver.TryResolve<IRemoteAssistanceService>(out var remoteAssistanceService) &&
                remoteAssistanceService?.Session == null)
            {
                var settings = AppDataSettings.Current;
                var mcJson = settings.Get("missed_calls");
                Dictionary<string, int> missedCalls;
                // A missing or empty "missed_calls" setting means no calls have been counted yet,
                // so counting starts fresh.
                if (String.IsNullOrEmpty(mcJson))
                    missedCalls = new Dictionary<string, int>();
                else
                    missedCalls = JsonConvert.DeserializeObject<Dictionary<string, int>>(mcJson);
                var identifier = remoteAssistanceNotification.FromUserInfo.FndUserId;
                string contentTitle;
                // A repeat caller gets a plural title with the count, e.g. a third missed call
                // stores 3 and formats it into Strings.MissedCalls.
                if (missedCalls.ContainsKey(identifier))
                {
                    missedCalls[identifier] = missedCalls[identifier] + 1;
                    contentTitle = String.Format(Strings.MissedCalls, missedCalls[identifier]);
                }
                else
                {
                    missedCalls.Add(identifier, 1);
                    contentTitle = Strings.MissedCall;
                }
                // The count is saved before the notification is built, so it is stored even if the
                // notification is never shown.
                var mcs = JsonConvert.SerializeObject(missedCalls);
                settings.Set("missed_calls", mcs);

                var extras = new global::Android.OS.Bundle();
                extras.PutString("notification_type", "remote_assistance");
                // The "remote_assistance" extra makes the tab activity open on the recents tab and
                // clear the counts.
                var intent = new Intent(context, TabActivityType ?? throw new InvalidOperationException(nameof(TabActivityType) + " is not set"));
                intent.PutExtras(extras);

                var pendingIntent = PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.Immutable);
                notification["PENDING_INTENT"] = pendingIntent;
                notification["CONTENT_TITLE"] = contentTitle;
                notification["CONTENT_TEXT"] = remoteAssistanceNotification.FromUserInfo.FndUserName;
                // Hashing the caller id makes each caller reuse one notification slot, so a new
                // missed call replaces the earlier one; the tab activity cancels by the same hash.
                notification["NOTIFICATION_ID"] = GetNotificationId(identifier);
            }
            return notification;
        }

        /// <summary>
        /// The missed-call notification id of a caller: a hash of the caller id that, unlike
        /// string.GetHashCode, is the same in every process, so it can be cancelled after a restart.
        /// </summary>
        public static int GetNotificationId(string identifier)
        {
            var id = 0;
            foreach (var c in identifier)
                id = unchecked(id * 31 + c);
            return id;
        }
    }
}
