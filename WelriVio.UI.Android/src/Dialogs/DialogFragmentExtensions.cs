using Android.App;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace WelriVio.UI.Dialogs
{
    public static class DialogFragmentExtensions
    {
        /// <summary>
        /// Applies the style to the fragment's dialog.
        /// </summary>
        public static void SetupDialog(this DialogFragment fragment, Dialog dialog, DialogStyle style = DialogStyle.Normal)
        {
            fragment.SetupDialog(dialog, (int)style);
        }
    }
}
