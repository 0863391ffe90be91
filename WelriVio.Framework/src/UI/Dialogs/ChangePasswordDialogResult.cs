/*
 * Three outcomes of the change password dialog: logout, changed, or cancelled.
 */
namespace WelriVio.Framework.UI.Dialogs
{
    public enum ChangePasswordDialogResult
    {
        Logout,
        PasswordChanged,
        Cancel
    }
}
