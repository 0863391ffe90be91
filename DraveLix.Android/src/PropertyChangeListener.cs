// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace
namespace DraveLix.Android
{
    /// <summary>
    /// Event data holding two integers, set once in the constructor and exposed read-only through
    /// P0 and P1.
    /// </summary>
    public class PropertyChangeEventArgs: global::System.EventArgs
    {
        private int p0;
        private int p1;

        public PropertyChangeEventArgs(int p0, int p1)
        {
            this.p0 = p0;
            this.p1 = p1;
        }

        public int P0
        {
            get { return this.p0; }
        }

        public int P1
        {
            get { return this.p1; }
        }
    }

    /// <summary>
    /// Register binds this managed type to the named Java class. DoNotGenerateAcw=true stops the
    /// build from generating a Java callable wrapper for it.
    /// </summary>
    [global::Android.Runtime.Register("com/evsanix/barcodepicker/PropertyChangeListener", DoNotGenerateAcw=true)]
    public abstract class PropertyChangeListener : Java.Lang.Object
    {
        /// <summary>
        /// Each Register attribute ties its constant to the Java field of that name; the four
        /// values run 0 to 3 with no gaps.
        /// </summary>
        [global::Android.Runtime.Register("TORCH")]
        public const int Torch = 0;
        [global::Android.Runtime.Register("SWITCH_CAMERA")]
        public const int SwitchCamera = 1;
        [global::Android.Runtime.Register("RECOGNITION_MODE")]
        public const int RecognitionMode = 2;
        [global::Android.Runtime.Register("RELATIVE_ZOOM")]
        public const int RelativeZoom = 3;

        /// <summary>
        /// Being internal, this constructor lets only types in this assembly derive from the class.
        /// </summary>
        internal PropertyChangeListener()
        {
        }
    }
}
