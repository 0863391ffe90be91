/*
 * Keeps an obsolete alias of ScanCaseListener bound to the same Java class, so its state-change
 * reason constants stay reachable under the old name.
 */
using Android.Runtime;

// ReSharper disable CheckNamespace
namespace DraveLix.Android
{
    [Register("com/evsanix/barcodepicker/ScanCaseListener", DoNotGenerateAcw=true)]
    [System.Obsolete("Use the 'ScanCaseListener' type. This type will be removed in a future release.")]
    public abstract class ScanCaseListenerConsts : ScanCaseListener
    {
        private ScanCaseListenerConsts()
        {
            
        }
    }
}
