/*
 * Publishes a changed object detail selection, reusing ObjectDetailChangedEventArgs for contract
 * and code.
 */
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events
{
    public class ObjectDetailSelectionChangedEvent : PubSubEvent<ObjectDetailChangedEventArgs>
    {
    }
}
