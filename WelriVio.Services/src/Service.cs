/*
 * Base lifecycle for services. StartAsync and StopAsync flip an interlocked running flag, so only
 * the call that changes the state runs the OnStartAsync or OnStopAsync hook on a pool thread,
 * while repeated calls get an already completed task. Each start creates a fresh cancellation
 * source, and the matching stop cancels it. Disposal requests a stop without waiting for it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.Utility;

namespace WelriVio.Services
{
    public abstract class Service : IService, IDisposable
    {
        #region Fields
        
        private int _isDisposing;
        private int _isRunning;
        private CancellationTokenSource _serviceCts;

        #endregion
        
        #region Properties

        protected bool IsDisposing => _isDisposing > 0;


        public bool IsRunning => _isRunning > 0;


        /// <summary>
        /// Before the first start there is no source, so callers get an already cancelled token;
        /// after a stop they get that run's cancelled token.
        /// </summary>
        public CancellationToken ServiceCancelToken => _serviceCts?.Token ?? new CancellationToken(true);
        

        public ILogger Logger { get; }

        #endregion
        
        #region Constructors

        protected Service(ILogger logger)
        {
            Logger = logger;
        }
        
        #endregion
        
        #region Methods

        protected void LogException(Exception ex)
        {
            // Cancellations, including TaskCanceledException, are treated as normal shutdown and
            // not logged.
            if (!(ex is OperationCanceledException))
                Logger?.HandleException(ExceptionType.Normal, ex);
        }
        
        public Task StartAsync()
        {
            if (Interlocked.Exchange(ref _isRunning, 1) == 0)
            {
                _serviceCts = new CancellationTokenSource();
                return Task.Run(OnStartAsync);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// A subclass that overrides this without calling base skips OnStart.
        /// </summary>
        protected virtual Task OnStartAsync()
        {
            OnStart();
            return Task.FromResult(true);
        }

        protected virtual void OnStart()
        { }

        public Task StopAsync()
        {
            if (Interlocked.Exchange(ref _isRunning, 0) == 1)
            {
                _serviceCts.Cancel();
                return Task.Run(OnStopAsync);
            }

            return Task.FromResult(true);
        }

        protected virtual Task OnStopAsync()
        {
            OnStop();
            return Task.FromResult(true);
        }

        protected virtual void OnStop()
        { }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _isDisposing, 1) == 0)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // StopAsync's task is not awaited, so Dispose can return before OnStop has finished.
            if (disposing)
                StopAsync();
        }

        ~Service()
        {
            _isDisposing = 1;
            Dispose(false);
        }

        #endregion
    }
}
