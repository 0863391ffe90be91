// Stand-in for Prism.Events.EventBase (Prism library, not served): the subscriber list behind every event.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// Context of the aggregator's creator, used for UIThread subscribers made where no context is current.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(x => x.Token == token);
            }
        }

        internal SubscriptionToken Add(Delegate action, ThreadOption threadOption)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // A UIThread subscriber is called back on the context it subscribed on.
            var context = threadOption == ThreadOption.UIThread ? SynchronizationContext.Current ?? SynchronizationContext : null;
            // Prism takes the aggregator's context for a UIThread subscriber and throws
            // InvalidOperationException when that context is null, while this stub first takes the
            // subscriber's current context, and with neither, Dispatch calls the subscriber at
            // once on the raising thread.
            var subscription = new Subscription(action, threadOption, context);
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        internal void Remove(Delegate action)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(x => x.Matches(action));
            }
        }

        internal void Raise(Func<Delegate, Action> bind)
        {
            var calls = new List<Tuple<Subscription, Action>>();
            lock (_subscriptions)
            {
                foreach (var subscription in _subscriptions)
                {
                    var action = subscription.GetAction();
                    if (action != null)
                    {
                        calls.Add(Tuple.Create(subscription, bind(action)));
                    }
                }

                // Subscribers whose target was collected are dropped.
                _subscriptions.RemoveAll(x => !x.IsAlive);
            }

            foreach (var call in calls)
            {
                call.Item1.Dispatch(call.Item2);
            }
        }

        private sealed class Subscription
        {
            private readonly WeakReference _target;
            private readonly Delegate _staticAction;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;
            private readonly ThreadOption _threadOption;
            private readonly SynchronizationContext _context;

            public Subscription(Delegate action, ThreadOption threadOption, SynchronizationContext context)
            {
                // As in the library by default, the subscriber is held weakly: once collected it hears nothing more.
                if (action.Target == null)
                {
                    _staticAction = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                }

                _method = action.Method;
                _delegateType = action.GetType();
                _threadOption = threadOption;
                _context = context;
            }

            public SubscriptionToken Token { get; } = new SubscriptionToken();

            public bool IsAlive => _staticAction != null || _target.IsAlive;

            public bool Matches(Delegate action)
            {
                return action != null && action.Method == _method && ReferenceEquals(action.Target, _target?.Target);
            }

            public Delegate GetAction()
            {
                if (_staticAction != null)
                {
                    return _staticAction;
                }

                var target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_delegateType, target);
            }

            public void Dispatch(Action call)
            {
                switch (_threadOption)
                {
                    case ThreadOption.BackgroundThread:
                        Task.Run(call);
                        break;
                    case ThreadOption.UIThread when _context != null:
                        _context.Post(_ => call(), null);
                        break;
                    default:
                        call();
                        break;
                }
            }
        }
    }
}
