/*
 * Carries a ScanCase as event data, storing the constructor's argument and returning it unchanged
 * through read-only P0.
 */
using System;

// ReSharper disable CheckNamespace
namespace DraveLix.Android
{
    public class DidInitializeScanCaseEventArgs : EventArgs
    {
        private ScanCase p0;

        public DidInitializeScanCaseEventArgs(ScanCase p0)
        {
            this.p0 = p0;
        }

        public ScanCase P0
        {
            get { return this.p0; }
        }
    }
}
