/*
 * Carries a work order number and a row number that together point at an operation; both are fixed
 * at construction.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Events.EventArguments
{
    public class OperationChangedEventArgs : EventArgs
    {
        public OperationChangedEventArgs(String woNo, Double pdaRowNo)
        {
            this.WoNo = woNo;
            this.PdaRowNo = pdaRowNo;
        }

        public String WoNo { get; private set; }

        public Double PdaRowNo { get; private set; }
    }
}
