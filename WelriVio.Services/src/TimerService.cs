/*
 * Service base that calls OnTickAsync, and by default OnTick, from its own Ticker every
 * TimerInterval. The ticker runs only while IsTimerEnabled is true, whether or not the service is
 * started, and is disposed with the service.
 */
using System;
using System.Threading.Tasks;
using WelriVio.Utility;

namespace WelriVio.Services
{
    public abstract class TimerService : Service
    {
        private readonly Ticker _ticker;

        
        public bool IsTimerEnabled
        {
            get => _ticker.IsEnabled;
            set => _ticker.IsEnabled = value;
        }
        
        public TimeSpan TimerInterval
        {
            get => _ticker.Interval;
            set => _ticker.Interval = value;
        }
        

        protected TimerService(ILogger logger) : base(logger)
        {
            _ticker = new Ticker(logger, DoTick);
        }

        private Task DoTick()
        {
            return OnTickAsync();
        }

        protected virtual Task OnTickAsync()
        {
            OnTick();
            return Task.FromResult(true);
        }

        protected virtual void OnTick()
        { }

        protected override void Dispose(bool disposing)
        {
            // The ticker is disposed before base disposal, so ticks stop before the service stop
            // is requested.
            if(disposing)
                _ticker.Dispose();
            base.Dispose(disposing);
        }
    }
}
