using System;
using AndroidX.Fragment.App;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A dialog an editable screen asks its host to show.
    /// </summary>
    public class ShowDialogEventArgs : EventArgs
    {
        public ShowDialogEventArgs(DialogFragment dialog, string tag)
        {
            Dialog = dialog;
            Tag = tag;
        }

        public DialogFragment Dialog { get; }

        public string Tag { get; }
    }
}
