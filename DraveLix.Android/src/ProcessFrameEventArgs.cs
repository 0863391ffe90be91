/*
 * Bundles a byte array, two integers and an IScanSession into read-only event data. Each
 * constructor argument is stored as given and read back through the matching P property.
 */
using System;

// ReSharper disable CheckNamespace
namespace DraveLix.Android
{
    public class ProcessFrameEventArgs : EventArgs
    {
        /// <summary>
        /// The array is held by reference, so any later change the caller makes to its contents
        /// shows through P0.
        /// </summary>
        private byte[] p0;
        private int p1;
        private int p2;
        private IScanSession p3;

        public ProcessFrameEventArgs(byte[] p0, int p1, int p2, IScanSession p3)
        {
            this.p0 = p0;
            this.p1 = p1;
            this.p2 = p2;
            this.p3 = p3;
        }

        public byte[] P0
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

        public IScanSession P3
        {
            get { return this.p3; }
        }
    }
}
