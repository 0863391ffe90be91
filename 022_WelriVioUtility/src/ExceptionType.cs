namespace WelriVio.Utility
{
    /// <summary>
    /// Unexpected is listed first, so it is the default value (0) of an ExceptionType field that
    /// was never set.
    /// </summary>
    public enum ExceptionType
    {
        Unexpected,
        Recoverable
    }
}
