/*
 * Carries one object code, set once at construction and read-only to subscribers after that.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Events.EventArguments
{
    public class ObjectChangedEventArgs : EventArgs
    {
        public ObjectChangedEventArgs(String objectMchCode)
        {
            this.ObjectMchCode = objectMchCode;
        }

        public String ObjectMchCode { get; private set; }
    }
}
