/*
 * Signals an object change, carrying contract and code in ObjectDetailChangedEventArgs.
 */
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class ObjectChangedEvent : PubSubEvent<ObjectDetailChangedEventArgs>
    {
    }
}
