using Android.OS;
using AndroidX.AppCompat.App;

namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// A dialog whose constructor has to be parameterless, but which still wants otherwise to be initialized in a unique manner.
    /// </summary>
    public abstract class InitializableDialog : AppCompatDialogFragment, IInitializableDialog
    {
        // A special argument that can be used to give a unique identification token to an initializable dialog
        const string ArgumentDialogId = "DIALOG_INSTANCE_ID";

        // The counter that generates unique identification tokens for initializable dialogs.
        static int _dialogIdSequence = 0;

        // The unique ID of the dialog, usually the instance ID of the dialog when it was first created.
        public int DialogId
        {
            get
            {
                // Arguments survive fragment recreation, so the ID stays the same once it has been
                // assigned.
                var id = Arguments?.GetInt(ArgumentDialogId, -1) ?? -1;
                if (id < 0)
                {
                    // Set a dialog ID argument if we don't already have one.
                    id = ++_dialogIdSequence;
                    var arguments = Arguments ?? new Bundle();
                    arguments.PutInt(ArgumentDialogId, id);
                    Arguments = arguments;
                }
                return id;
            }
        }
    }
}
