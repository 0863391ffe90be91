namespace WelriVio.UI.Services
{
    /// <summary>
    /// Destructive marks a confirmation for an irreversible action; YesNo and OkCancel name the
    /// buttons offered.
    /// </summary>
    public enum ConfirmationType
    {
        Normal = 0,
        Destructive,
        YesNo,
        OkCancel,
    }
}
