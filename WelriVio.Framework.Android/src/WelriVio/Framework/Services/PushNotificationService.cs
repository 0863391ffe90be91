using Firebase.Iid;
using WelriVio.Utility;

namespace WelriVio.Framework.Services
{
    /// <summary>
    /// Push notifications through Firebase: the device's Firebase token is the push handle; a
    /// received push asks for a sync, which brings the data it announces.
    /// </summary>
    public class PushNotificationService : PushNotificationServiceBase
    {
        public PushNotificationService(ITouchApp app, ILogger logger) : base(app, logger)
        {
        }

        public override string GetPushHandle()
        {
            return FirebaseInstanceId.Instance.Token;
        }

        public void PushNotificationReceived()
        {
            if (Resolver.TryResolve(out ISyncController syncController))
                syncController.RequestSync();
        }
    }
}
