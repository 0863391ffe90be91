/*
 * Base for services that react to changes in a transaction sync service's InitializeStatus.
 * Starting subscribes to InitializeStatusChanged and stopping unsubscribes. Each change reads the
 * current status, passes it through an overridable filter, and hands it to the abstract OnEvent on
 * the UI context, a pool thread or the raising thread, as the ThreadOption requires. Exceptions
 * from the filter or from OnEvent are logged rather than thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.Data.Sync;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Services.Transactions
{
    public abstract class InitializeStatusWatcher : Service
    {
        private readonly ThreadOption _threadOption;
        
        protected ITransactionSyncService Service { get; }
        protected SynchronizationContext UiContext { get; }


        protected InitializeStatusWatcher(ILogger logger, ITransactionSyncService service, ThreadOption threadOption) : base(logger)
        {
            if (service == null)
                throw new ArgumentNullException(nameof(service));

            _threadOption = threadOption;
            Service = service;
            // The context is captured at construction, so the UI option requires the object to be
            // built on a thread that has a synchronization context.
            UiContext = SynchronizationContext.Current;

            if (threadOption == ThreadOption.UIThread && UiContext == null)
                throw new ArgumentException($"Service must be created on the UI thread when threadOption is {nameof(ThreadOption.UIThread)}");
        }


        protected override void OnStart()
        {
            base.OnStart();

            Service.InitializeStatusChanged += Service_InitializeStatusChanged;
        }

        protected override void OnStop()
        {
            Service.InitializeStatusChanged -= Service_InitializeStatusChanged;

            base.OnStop();
        }

        private void Service_InitializeStatusChanged(object sender, EventArgs e)
        {
            // The status is read on the raising thread, so a later dispatch still gets the value
            // seen when the event fired.
            var args = Service.InitializeStatus;
            if (!MatchEvent(args))
                return;

            switch (_threadOption)
            {
                case ThreadOption.UIThread:
                    UiContext.Post(_ => FireEvent(args), null);
                    break;
                case ThreadOption.BackgroundThread:
                    Task.Run(() => FireEvent(args));
                    break;
                // Any other option, such as PublisherThread, runs OnEvent synchronously inside the
                // event raise.
                default:
                    FireEvent(args);
                    break;
            }
        }

        private bool MatchEvent(InitializeStatus status)
        {
            try
            {
                return OnMatchEventFilter(status);
            }
            catch (Exception ex)
            {
                LogException(ex);
                // A throwing filter counts as no match, so that change is skipped.
                return false;
            }
        }

        protected virtual bool OnMatchEventFilter(InitializeStatus status) => true;
        

        private void FireEvent(InitializeStatus status)
        {
            try
            {
                OnEvent(status);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        protected abstract void OnEvent(InitializeStatus status);
    }
}
