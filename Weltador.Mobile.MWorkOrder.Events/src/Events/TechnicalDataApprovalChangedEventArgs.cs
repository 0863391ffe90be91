/*
 * Wraps the new approval flag; the public setter lets it change after construction too.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class TechnicalDataApprovalChangedEventArgs : EventArgs
    {
        public Boolean Approved { get; set; }

        public TechnicalDataApprovalChangedEventArgs(Boolean approved)
        {
            Approved = approved;
        }
    }
}
