/*
 * Publishes a picture's new document status with the row id it belongs to; both are fixed at
 * construction, the same shape as the document management arguments.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class PictureStatusChangedEvent : PubSubEvent<PictureStatusChangedEventArgs>
    { 
    }

    public class PictureStatusChangedEventArgs : EventArgs
    {
        public DocumentStatus Status { get; private set; }
        
        public long RowId { get; private set; }

        public PictureStatusChangedEventArgs(DocumentStatus status, long rowId)
        {
            Status = status;
            RowId = rowId;
        }
    }
}
