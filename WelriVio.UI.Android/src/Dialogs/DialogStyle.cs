namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// How a dialog fragment's window looks (the platform's dialog styles).
    /// </summary>
    public enum DialogStyle
    {
        Normal = 0,
        NoTitle = 1,
        NoFrame = 2,
        NoInput = 3,
    }
}
