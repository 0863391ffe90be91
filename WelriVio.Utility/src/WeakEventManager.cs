/*
 * Attaches a compiled forwarder of the event's own handler type to the named event. The forwarder
 * calls Subscription.Invoke, which reaches the real handler's method through a weak reference to
 * its target. Subscriptions are kept per source in g_subscriptions so that RemoveHandler can find
 * the forwarder to detach. It matches them by event name, method and target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace WelriVio.Utility
{
    /// <summary>
    /// Subscribes a handler to an object's event by name without the event keeping the handler's
    /// owner alive. Once the owner is collected, raising the event does nothing.
    /// </summary>
    public static class WeakEventManager
    {
        /// <summary>
        /// Keeps the handler as a method plus a weak target, not as a delegate, because a delegate
        /// would hold its target strongly.
        /// </summary>
        private sealed class Subscription
        {
            public string EventName;
            public WeakReference Target;
            public MethodInfo Method;
            public Delegate Forwarder;

            public void Invoke(object sender, object args)
            {
                object target = null;
                if (Target != null)
                {
                    target = Target.Target;
                    // The owner was collected, so the call is dropped; the forwarder stays on the
                    // event until RemoveHandler detaches it.
                    if (target == null)
                    {
                        return;
                    }
                }
                // A null Target means a static handler, which is invoked with no instance.
                Method.Invoke(target, new[] { sender, args });
            }
        }

        /// <summary>
        /// Keyed weakly by source, so a source's list goes away with the source. The forwarder
        /// holds its Subscription as a constant, so the source's event keeps it alive while
        /// attached.
        /// </summary>
        private static readonly ConditionalWeakTable<object, List<Subscription>> g_subscriptions = new ConditionalWeakTable<object, List<Subscription>>();

        public static void AddHandler<TSource, TEventArgs>(TSource source, string eventName, EventHandler<TEventArgs> handler)
        {
            Add(source, eventName, handler);
        }

        public static void RemoveHandler<TSource, TEventArgs>(TSource source, string eventName, EventHandler<TEventArgs> handler)
        {
            Remove(source, eventName, handler);
        }

        public static void AddHandler(object source, string eventName, EventHandler handler)
        {
            Add(source, eventName, handler);
        }

        public static void RemoveHandler(object source, string eventName, EventHandler handler)
        {
            Remove(source, eventName, handler);
        }

        private static void Add(object source, string eventName, Delegate handler)
        {
            var eventInfo = GetEvent(source, eventName);
            var subscription = new Subscription
            {
                EventName = eventName,
                Target = handler.Target == null ? null : new WeakReference(handler.Target),
                Method = handler.GetMethodInfo()
            };

            // Builds (sender, args) => subscription.Invoke(sender, args) with the event's own
            // parameter types, converting each to object. Only the first two parameters of the
            // handler type's Invoke are used.
            var parameters = eventInfo.EventHandlerType.GetRuntimeMethods().First(m => m.Name == "Invoke").GetParameters();
            var sender = Expression.Parameter(parameters[0].ParameterType);
            var args = Expression.Parameter(parameters[1].ParameterType);
            var call = Expression.Call(
                Expression.Constant(subscription),
                typeof(Subscription).GetRuntimeMethod(nameof(Subscription.Invoke), new[] { typeof(object), typeof(object) }),
                Expression.Convert(sender, typeof(object)),
                Expression.Convert(args, typeof(object)));
            subscription.Forwarder = Expression.Lambda(eventInfo.EventHandlerType, call, sender, args).Compile();

            // The event is subscribed before the record is stored; if AddEventHandler throws,
            // nothing is recorded.
            eventInfo.AddEventHandler(source, subscription.Forwarder);
            // The lock guards the List, which the table does not make thread-safe.
            lock (g_subscriptions)
            {
                g_subscriptions.GetOrCreateValue(source).Add(subscription);
            }
        }

        private static void Remove(object source, string eventName, Delegate handler)
        {
            Subscription subscription = null;
            lock (g_subscriptions)
            {
                if (g_subscriptions.TryGetValue(source, out var list))
                {
                    var method = handler.GetMethodInfo();
                    // For a static handler both targets are null and compare equal. With two
                    // identical subscriptions, each call removes only the first one.
                    subscription = list.Find(s => s.EventName == eventName && s.Method == method && s.Target?.Target == handler.Target);
                    list.Remove(subscription);
                }
            }

            if (subscription != null)
            {
                GetEvent(source, eventName).RemoveEventHandler(source, subscription.Forwarder);
            }
        }

        private static EventInfo GetEvent(object source, string eventName)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            var eventInfo = source.GetType().GetRuntimeEvent(eventName);
            if (eventInfo == null)
            {
                throw new ArgumentException(eventName + " is not an event of " + source.GetType().Name, nameof(eventName));
            }
            return eventInfo;
        }
    }
}
