namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// The user on the other side of a remote assistance call.
    /// </summary>
    public class RemoteAssistanceUserInfo
    {
        public string FndUserId { get; set; }

        public string FndUserName { get; set; }
    }
}
