/*
 * Base for services that react to one Prism PubSubEvent: starting the service subscribes the
 * abstract OnEvent handler, stopping unsubscribes it, and the payload reaches the subclass
 * unchanged. Delivery is on a background thread unless a constructor passes another ThreadOption.
 */
using System;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Services
{
    public abstract class EventWatcherService<TEventType, TEventArgsType> : Service 
        where TEventType : PubSubEvent<TEventArgsType>, new()
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ThreadOption _threadOption;

        protected EventWatcherService(ILogger logger, IEventAggregator eventAggregator) : this(logger, eventAggregator, ThreadOption.BackgroundThread)
        { }

        protected EventWatcherService(ILogger logger, IEventAggregator eventAggregator, ThreadOption threadOption) : base(logger)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _threadOption = threadOption;
        }
        
        protected abstract void OnEvent(TEventArgsType args);

        protected override void OnStart()
        {
            // Runs inside Service.StartAsync on a pool thread, so the subscription exists only
            // between a start and its matching stop.
            _eventAggregator.GetEvent<TEventType>().Subscribe(OnEvent, _threadOption);
        }

        protected override void OnStop()
        {
            _eventAggregator.GetEvent<TEventType>().Unsubscribe(OnEvent);
        }
    }
}
