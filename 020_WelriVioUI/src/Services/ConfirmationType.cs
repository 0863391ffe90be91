namespace WelriVio.UI.Services
{
    /// <summary>
    /// Destructive marks a confirmation for an irreversible action.
    /// </summary>
    public enum ConfirmationType
    {
        Normal = 0,
        Destructive,
    }
}
