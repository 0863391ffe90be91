/*
 * Defines the event data for a scan case state change, a ScanCase plus two integers. Also defines
 * the abstract Java-bound ScanCaseListener that exposes state-change reason codes as constants.
 * Neither type does more than store and return values.
 */
using System;

using Android.Runtime;

// ReSharper disable CheckNamespace
namespace DraveLix.Android
{
    public class DidChangeStateEventArgs : EventArgs
    {
        private ScanCase p0;
        private int p1;
        private int p2;

        /// <summary>
        /// Values are stored as given; nothing checks that P1 or P2 match the reason constants
        /// below.
        /// </summary>
        public DidChangeStateEventArgs(ScanCase p0, int p1, int p2)
        {
            this.p0 = p0;
            this.p1 = p1;
            this.p2 = p2;
        }

        public ScanCase P0
        {
            get { return this.p0; }
        }

        public int P1
        {
            get { return this.p1; }
        }

        public int P2
        {
            get { return this.p2; }
        }
    }

    [Register("com/evsanix/barcodepicker/ScanCaseListener", DoNotGenerateAcw=true)]
    public abstract class ScanCaseListener : Java.Lang.Object
    {
        /// <summary>
        /// Reason codes start at 1, unlike the PropertyChangeListener constants that start at 0, so
        /// 0 matches none of them.
        /// </summary>
        [Register("STATE_CHANGE_REASON_MANUAL")]
        public const int StateChangeReasonManual = 1;
        [Register("STATE_CHANGE_REASON_TIMEOUT")]
        public const int StateChangeReasonTimeout = 2;
        [Register("STATE_CHANGE_REASON_VOLUME_BUTTON")]
        public const int StateChangeReasonVolumeButton = 3;
        [Register("STATE_CHANGE_REASON_HARDWARE_BUTTON")]
        public const int StateChangeReasonHardwareButton = 4;

        /// <summary>
        /// Internal, so only types in this assembly, such as the ScanCaseListenerConsts alias, can
        /// derive from it.
        /// </summary>
        internal ScanCaseListener()
        {
        }
    }
}

// ReSharper restore CheckNamespace
