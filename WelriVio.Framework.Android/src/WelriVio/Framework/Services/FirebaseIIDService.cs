/*
 * When the messaging service reports a new token, looks up the push notification service and, only
 * if it resolves to the concrete PushNotificationService, awaits its Update; otherwise the new
 * token is ignored.
 */
using Android.App;
using Firebase.Messaging;

namespace WelriVio.Framework.Services
{
    [Service(Exported = true), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : Firebase.Messaging.FirebaseMessagingService
    {
        public override async void OnNewToken(string token)
        {
            Resolver.TryResolve<IPushNotificationService>(out var returnedObj);

            if (returnedObj is PushNotificationService pushNotificationService)
            {
                await pushNotificationService.Update();
            }
        }
    }
}
