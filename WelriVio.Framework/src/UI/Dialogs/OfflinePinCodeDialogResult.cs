/*
 * Outcome of an offline pin code dialog: saved or failed.
 */
namespace WelriVio.Framework.UI.Dialogs
{
    public enum OfflinePinCodeDialogResult
    {
        Save,
        Failed
    }

}
