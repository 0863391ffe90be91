// Stand-in for Prism.Events.IEventAggregator (Prism library, not served): hands out one event instance per event type.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
