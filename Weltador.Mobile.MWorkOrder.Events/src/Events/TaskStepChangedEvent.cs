/*
 * Publishes task step changes with TaskStepChangedEventArgs as the payload.
 */
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class TaskStepChangedEvent : PubSubEvent<TaskStepChangedEventArgs>
    {
    }
}
