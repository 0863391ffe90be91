namespace WelriVio.UI.Services
{
    /// <summary>
    /// The button chosen in a dialog shown with IDialogService.ShowAsync, by its position.
    /// </summary>
    public enum DialogResult
    {
        Button1 = 0,
        Button2,
        Button3,
    }
}
