using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Android.OS;

namespace Weltador.Mobile.MWorkOrder.Utils
{
    public static class TaskExtensions
    {
        /// <summary>
        /// A task nobody awaits would swallow its failure: this rethrows it on the UI thread.
        /// </summary>
        public static void PropagateErrors(this Task task)
        {
            task.ContinueWith(t => new Handler(Looper.MainLooper).Post(() => ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw()),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
