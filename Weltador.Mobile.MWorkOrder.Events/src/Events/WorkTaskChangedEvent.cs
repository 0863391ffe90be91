/*
 * Publishes work task changes with WorkTaskChangedEventArgs as the payload.
 */
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class WorkTaskChangedEvent : PubSubEvent<WorkTaskChangedEventArgs>
    {
    }
}
