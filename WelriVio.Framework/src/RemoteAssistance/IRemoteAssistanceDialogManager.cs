/*
 * Declares the single operation for handling a remote assistance push notification.
 */
namespace WelriVio.Framework.RemoteAssistance
{
    public interface IRemoteAssistanceDialogManager
    {
        void HandlePushNotification(RemoteAssistanceNotification notification);
    }
}
