/*
 * Carries a settable Value and has no other members.
 */
namespace Mustache
{
    using System;

    public class ValueRequestEventArgs : EventArgs
    {
        public object Value { get; set; }
    }
}
