/*
 * Publishes changes to technical data approval, wrapped in a Boolean argument.
 */
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class TechnicalDataApprovalChangedEvent : PubSubEvent<TechnicalDataApprovalChangedEventArgs>
    {
    }
}
