namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// A remote-assistance call session: its ids and tokens, the video server's address and key,
    /// and the record the call's media is attached to.
    /// </summary>
    public class RemoteAssistanceSessionInfo
    {
        public RemoteAssistanceSessionInfo(string sessionId, string sessionToken, string requestId, string userToken, string serverUrl, string apiKey, string mediaAttachmentLu, string mediaAttachmentKeyRef)
        {
            SessionId = sessionId;
            SessionToken = sessionToken;
            RequestId = requestId;
            UserToken = userToken;
            ServerUrl = serverUrl;
            ApiKey = apiKey;
            MediaAttachmentLu = mediaAttachmentLu;
            MediaAttachmentKeyRef = mediaAttachmentKeyRef;
        }

        public string SessionId { get; }

        public string SessionToken { get; }

        public string RequestId { get; }

        public string UserToken { get; }

        public string ServerUrl { get; }

        public string ApiKey { get; }

        public string MediaAttachmentLu { get; }

        public string MediaAttachmentKeyRef { get; }
    }
}
