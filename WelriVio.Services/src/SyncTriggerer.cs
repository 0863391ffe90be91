/*
 * Runs an async sync callback on a timer or on demand and never lets two runs overlap. Requests
 * that arrive during a run are counted and fold into one follow-up run once the current run ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.Utility;

namespace WelriVio.Services
{
    public sealed class SyncTriggerer : IDisposable
    {
        private const int Syncing = 1;
        private const int NotSyncing = 0;

        private readonly Ticker _ticker;
        private readonly ILogger _logger;
        private readonly Func<Task> _onSync;

        private int _isSyncing;
        private int _requestedSync;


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

        public bool IsSyncing => _isSyncing == Syncing;


        public SyncTriggerer(ILogger logger, Func<Task> onSync)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _onSync = onSync ?? throw new ArgumentNullException(nameof(onSync));

            _ticker = new Ticker(logger, DoSync);
        }
        
        public void TriggerNow()
        {
            Interlocked.Increment(ref _requestedSync);
            Task.Run(DoSync);
        }

        public async Task TriggerNowAsync()
        {
            Interlocked.Increment(ref _requestedSync);
            await Task.Run(DoSync);
        }

        private async Task DoSync()
        {
            // Only the caller that flips the flag from not syncing to syncing runs the callback;
            // others return at once, leaving their request counted.
            if (Interlocked.Exchange(ref _isSyncing, Syncing) == NotSyncing)
            {
                var requestedSyncStart = _requestedSync;
                try
                {
                    await _onSync();
                }
                catch (Exception ex)
                {
                    _logger.HandleException(ExceptionType.Informational, ex);
                }
                finally
                {
                    Interlocked.Exchange(ref _isSyncing, NotSyncing);
                }

                // The counter is reset and compared with its value at start. Example: a trigger
                // set it to 1 and two more arrived during the run, making 3; since 3 > 1, one more
                // run follows. Timer ticks do not increment it, so after a tick run only triggers
                // cause a rerun.
                if (Interlocked.Exchange(ref _requestedSync, 0) > requestedSyncStart)
                    await DoSync();
            }
        }
        
        public void Dispose()
        {
            _ticker.Dispose();
        }
    }
}
