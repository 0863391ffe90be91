/*
 * Identifies an object by contract and code, fixed at construction; it is the payload of both
 * ObjectChangedEvent and ObjectDetailSelectionChangedEvent.
 */
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using System;

namespace Weltador.Mobile.MWorkOrder.Events
{
    public class ObjectDetailChangedEventArgs : EventArgs
    {
        public string Contract { get; private set; }

        public string MchCode { get; private set; }

        public ObjectDetailChangedEventArgs(string contract, string mchCode)
        {
            Contract = contract;
            MchCode = mchCode;
        }
    }
}
