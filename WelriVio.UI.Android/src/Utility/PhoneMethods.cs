namespace WelriVio.Utility
{
    /// <summary>
    /// How a phone number can be used: call, text message or either.
    /// </summary>
    public enum PhoneMethods
    {
        Dialer = 1,
        SMS = 2,
        Both = 3,
    }
}
