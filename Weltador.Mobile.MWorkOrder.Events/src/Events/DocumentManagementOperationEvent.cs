/*
 * Publishes a document status together with the row id it applies to; both values are fixed at
 * construction and cannot be changed by subscribers.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class DocumentManagementOperationEvent : PubSubEvent<DocManOperationEventArgs>
    { }

    public class DocManOperationEventArgs : EventArgs
    {
        public DocumentStatus Status { get; private set; }

        public long RowId { get; private set; }

        public DocManOperationEventArgs(DocumentStatus status, long rowId)
        {
            Status = status;
            RowId = rowId;
        }
    }
}
