/*
 * Signals that receipts were updated; its argument type carries no data.
 */
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class PoReceiptsUpdatedEvent : PubSubEvent<PoReceiptsUpdatedEventArgs>
    {
    }

    public class PoReceiptsUpdatedEventArgs : EventArgs
    {
    }
}
