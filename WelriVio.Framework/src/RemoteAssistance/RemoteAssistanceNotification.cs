namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// A remote assistance push message: who calls, about which session, and why.
    /// </summary>
    public class RemoteAssistanceNotification
    {
        public RemoteAssistanceNotificationCategory NotificationCategory { get; set; }

        public string RequestId { get; set; }

        public string SessionId { get; set; }

        public string SessionToken { get; set; }

        public RemoteAssistanceUserInfo FromUserInfo { get; set; }

        public RemoteAssistanceReasonCode? ReasonCode { get; set; }

        public string Message { get; set; }
    }
}
