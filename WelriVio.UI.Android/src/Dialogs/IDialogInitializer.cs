namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// Implemented by dialogs that support centralized reinitilization.
    /// </summary>
    public interface IInitializableDialog
    {
        /// <summary>
        /// Lets the initializer recognise which dialog it is configuring.
        /// </summary>
        int DialogId { get; }
    }

    /// <summary>
    /// Configures dialogs again whenever a new activity appears.
    /// </summary>
    public interface IDialogInitializer
    {
        /// <summary>
        /// This method is called every time a new activity appears and allows you to redefine how to configure your dialogs.
        /// </summary>
        /// <param name="dialog">
        /// The dialog to configure.
        /// </param>
        void InitializeDialog(IInitializableDialog dialog);
    }
}
