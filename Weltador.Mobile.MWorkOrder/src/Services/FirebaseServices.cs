/*
 * Two Firebase services handle push traffic. One routes incoming messages, and the other hands
 * refreshed instance-id tokens to the app for push registration. Both reach the app through
 * Resolver and act only when it resolves to MWOApplication.
 */
using Android.App;
using Firebase.Messaging;
using Firebase.Iid;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Services
{
    [Service]
    [IntentFilter(new []{ "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseNotificationService : WelriVio.Framework.Services.FirebaseMessagingService
    {
        // Any exception from routing or requesting the sync is caught and dropped, so none leaves
        // this callback.
        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                // A remote-assistance push goes to the framework's service (call screens, missed
                // calls); any other push only triggers a sync, its content not read.
                if (message.Data.ContainsKey("remote_assistance"))
                    base.OnMessageReceived(message);
                else if (Resolver.Resolve<IMWOApplication>() is MWOApplication application) {
		            application.RequestSync(); // Background and Foreground without Notification
                }
            }
            catch (System.Exception)
            {
            }
        }
    }

    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseRegistrationService : FirebaseInstanceIdService
    {
        // The token is read from the instance-id singleton at refresh time. It is passed on only
        // when the resolved app is an MWOApplication.
        public override void OnTokenRefresh()
        {
            var token = FirebaseInstanceId.Instance.Token;
            if (Resolver.Resolve<IMWOApplication>() is MWOApplication application)
            {
                application.RegisterForPushNotifications(token);
            }
        }

    }
}
