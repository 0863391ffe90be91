// Stand-in for Prism.Events.PubSubEvent<TPayload> (Prism library, not served): publish a payload to its subscribers.
using System;

namespace Prism.Events
{
    /// <summary>
    /// Unlike Prism, this class has no Subscribe overloads taking keepSubscriberReferenceAlive or a
    /// filter.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Add(action, threadOption);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            Remove(subscriber);
        }

        public virtual void Publish(TPayload payload)
        {
            Raise(action => () => ((Action<TPayload>)action)(payload));
        }
    }
}
