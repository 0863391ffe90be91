/*
 * Carries a dialog fragment together with the tag used when showing it.
 */
using AndroidX.AppCompat.App;

namespace WelriVio.UI.Controls
{
    public struct DialogEventArgs
    {
        public AppCompatDialogFragment Dialog;
        public string Tag;
    }
}
