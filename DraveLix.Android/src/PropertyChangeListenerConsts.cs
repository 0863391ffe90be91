// ReSharper disable CheckNamespace
// ReSharper disable InconsistentNaming
namespace DraveLix.Android
{
    /// <summary>
    /// Bound to the same Java class as PropertyChangeListener, so it reaches the same constants
    /// under an older type name.
    /// </summary>
    [global::Android.Runtime.Register("com/evsanix/barcodepicker/PropertyChangeListener", DoNotGenerateAcw=true)]
    [global::System.Obsolete("Use the 'PropertyChangeListener' type. This type will be removed in a future release.")]
    public abstract class PropertyChangeListenerConsts : PropertyChangeListener
    {
        /// <summary>
        /// With this constructor private, no type outside this class can derive from it, leaving
        /// only the inherited constants usable.
        /// </summary>
        private PropertyChangeListenerConsts ()
            : base ()
        {
        }
    }
}
