/*
 * Calls an async callback repeatedly at a configurable interval while enabled. Changing IsEnabled
 * or Interval rebuilds the inner timer under a lock and times the next tick from the last one, so
 * a change does not restart the full wait; disabling or disposing cancels the timer. Each inner
 * timer waits, awaits the callback, then waits a full period again, so its ticks never overlap.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.Utility;

namespace WelriVio.Services
{
    public sealed class Ticker : IDisposable
    {
        private delegate Task TimerCallback();

        private bool _isEnabled;
        private TimeSpan _interval;
        private readonly object _timerLock = new object();
        private readonly ILogger _logger;
        private readonly Func<Task> _onTick;
        private Timer _timer;
        private DateTime _lastTick;
        private bool _disposed;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnTimerChanged();
                }
            }
        }

        public TimeSpan Interval
        {
            get => _interval;
            set
            {
                if (_interval != value)
                {
                    _interval = value;
                    OnTimerChanged();
                }
            }
        }
        

        public Ticker(ILogger logger, Func<Task> onTick)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _onTick = onTick ?? throw new ArgumentNullException(nameof(onTick));
            // The interval defaults to one minute and the ticker starts disabled, so nothing runs
            // until IsEnabled is set.
            _interval = TimeSpan.FromSeconds(60);
        }

        
        private void OnTimerChanged()
        {
            lock (_timerLock)
            {
                if (IsEnabled && !_disposed)
                {
                    // Example: with a 60 s interval and a tick 20 s ago, the next wait is 40 s.
                    // Before any tick _lastTick is DateTime.MinValue, so the wait goes negative
                    // and is clamped to zero, and the first tick fires at once.
                    var timeSinceLastTick = DateTime.UtcNow.Subtract(_lastTick);
                    var dueTime = Interval.Subtract(timeSinceLastTick);
                    if (dueTime > Interval)
                        dueTime = Interval;
                    if (dueTime < TimeSpan.Zero)
                        dueTime = TimeSpan.Zero;
                    // Cancelling the old timer stops it from scheduling further waits once any
                    // callback it is running returns.
                    UsefulExtensions.SafeDispose(ref _timer);
                    _timer = new Timer(DoTick, dueTime, Interval);
                }
                else
                    UsefulExtensions.SafeDispose(ref _timer);
            }
        }

        private async Task DoTick()
        {
            try
            {
                _lastTick = DateTime.UtcNow;
                await _onTick();
            }
            catch (Exception ex)
            {
                _logger.HandleException(ExceptionType.Informational, ex);
            }
        }

        public void Dispose()
        {
            // After this, OnTimerChanged creates no timer, so enabling a disposed ticker does
            // nothing.
            _disposed = true;
            UsefulExtensions.SafeDispose(ref _timer);
        }
        

        /// <summary>
        /// Each timer is its own cancellation source, so disposing it cancels its pending delay.
        /// </summary>
        private sealed class Timer : CancellationTokenSource
        {
            private readonly TimerCallback _callback;
            private readonly TimeSpan _period;

            public Timer(TimerCallback callback, TimeSpan dueTime, TimeSpan period)
            {
                _callback = callback;
                _period = period;

                Start(dueTime);
            }

            private void Start(TimeSpan dueTime)
            {
                // The continuation runs only when the delay completes without cancellation, so a
                // cancelled delay never reaches the callback.
                if (!IsCancellationRequested)
                    Task.Delay(dueTime, Token).ContinueWith<Task>(DoTick, null, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
            }

            private async Task DoTick(Task delayTask, object state)
            {
                if (!IsCancellationRequested)
                {
                    try
                    {
                        await _callback();
                    }
                    finally
                    {
                        // Rescheduling in finally keeps the timer going even if the callback
                        // throws, and the period counts from the end of the callback.
                        Start(_period);
                    }
                }
            }

            protected override void Dispose(bool disposing)
            {
                // Cancel comes before base disposal because cancelling a disposed source throws.
                if(disposing)
                    Cancel();
                base.Dispose(disposing);
            }
        }
    }
}
