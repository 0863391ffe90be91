namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// The server's answer to an accepted call: what the callee needs to join the session.
    /// </summary>
    public class AcceptCallStructure
    {
        public string SessionToken { get; set; }

        public string UserToken { get; set; }

        public string ServerUrl { get; set; }

        public string ApiKey { get; set; }

        public string MediaAttachmentLu { get; set; }

        public string MediaAttachmentKeyRef { get; set; }
    }
}
