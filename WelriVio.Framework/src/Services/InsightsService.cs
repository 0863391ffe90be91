/*
 * Keeps at most one MsAppInsightsLogger registered with the logger manager. Its key comes from the
 * secondary-logging constant first, then the developer constant, then the APPLICATION_INSIGHTS_KEY
 * app parameter. The logger is built on start, rebuilt when that parameter changes, and removed on
 * stop. A key change replaces the logger rather than altering it. All changes go through one
 * locked method, because parameter events arrive on a background thread.
 */
using WelriVio.AppData.Model;
using WelriVio.MsAppInsights;
using WelriVio.Services;
using WelriVio.Services.Parameters;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Linq;
using WelriVio.Framework.App;

namespace WelriVio.Framework.Services
{
    /// <summary>
    /// Service to listen for changes to application parameters and recreate the remote logger (working around a bug
    /// in the .net client library that doesn't allow online detection to be enabled and disabled).
    /// </summary>
    sealed class InsightsService : EventWatcherService<AppParameterChangedEvent, AppParameterChangedEventArgs>
    {
        private const string DevApp_AppInsights_Key = "<DEV_APP_INSIGHTS_KEY>";
        private const string SecondaryLogging_AppInsights_Key = "<SECONDARY_LOGGING_INSIGHTS_KEY>";
        private readonly ILoggerManager _loggerManager;
        private readonly ITouchApp _touchApp;
        private readonly IDataContextProvider _db;
        private MsAppInsightsLogger _insightsLogger;
        /// <summary>
        /// Guards _insightsLogger so that start, stop and background parameter events cannot add
        /// two loggers or remove one twice.
        /// </summary>
        private readonly object _updateLock = new object();

        public InsightsService(ILoggerManager loggerManager, ILogger logger, IEventAggregator eventAggregator, ITouchApp touchApp, IDataContextProvider dataContextProvider) : base(logger, eventAggregator, ThreadOption.BackgroundThread)
        {
            _loggerManager = loggerManager;
            _touchApp = touchApp;
            _db = dataContextProvider;
        }

        protected override void OnStart()
        {
            base.OnStart();
            UpdateInsightsLogger();
        }

        protected override void OnStop()
        {
            // A null key always removes and disposes the current logger, whatever IsRunning
            // reports, and the second block then creates nothing.
            UpdateInsightsLogger(null);
            base.OnStop();
        }

        protected override void OnEvent(AppParameterChangedEventArgs args)
        {
            // Other parameter changes are ignored; the developer and secondary-logging modes are
            // re-read only on start or when this parameter changes.
            if (args.HasChanged("APPLICATION_INSIGHTS_KEY"))
            {
                UpdateInsightsLogger();
            }
        }

        private void UpdateInsightsLogger()
        {
            string insightKey = GetApplicationInsightsKey();
            UpdateInsightsLogger(insightKey);
        }

        private void UpdateInsightsLogger(string applicationInsightsKey)
        {
            lock (_updateLock)
            {
                // The logger is dropped when there is no key, the service is not running, or the
                // key differs. For example, "A" to "A" keeps the logger, while "A" to "B" removes
                // the A logger and the next block creates a B logger.
                if (applicationInsightsKey == null || !IsRunning || (_insightsLogger != null && _insightsLogger.InstrumentationKey != applicationInsightsKey))
                {
                    // The field is cleared before removal so the next block sees null and can
                    // create the replacement.
                    var oldLogger = _insightsLogger;
                    _insightsLogger = null;
                    if (oldLogger != null)
                    {
                        _loggerManager.RemoveLogger(oldLogger);
                        oldLogger.Dispose();
                    }
                }

                if (applicationInsightsKey != null && IsRunning && _insightsLogger == null)
                {
                    _insightsLogger = new MsAppInsightsLogger(applicationInsightsKey);

                    // With no account, Identify is skipped and the logger is added without
                    // identity.
                    var account = _touchApp.CurrentSession.Account;
                    if (account != null)
                    {
                        // isOnline is false in developer or secondary-logging mode, the same modes
                        // that pick a constant key.
                        bool isOnline = !_touchApp.DeveloperMode && !_touchApp.SecondaryLoggingEnabled;
                        _insightsLogger.Identify(account.ServiceUrl, account.SystemId, account.AppName, account.UserName, Convert.ToString(account.DeviceId), isOnline);
                    }

                    _loggerManager.AddLogger(_insightsLogger);
                }
            }
        }

        private string GetApplicationInsightsKey()
        {
            try
            {
                if (_touchApp != null && _touchApp.SecondaryLoggingEnabled)
                {
                    return SecondaryLogging_AppInsights_Key;
                }
                if (_touchApp != null && _touchApp.DeveloperMode)
                {
                    return DevApp_AppInsights_Key;
                }
                else
                {
                    // Takes the first matching parameter; no row or a null value yields null,
                    // which removes any existing logger.
                    return _db.CreateDataContext().AppParameters.FirstOrDefault(x => x.Parameter == "APPLICATION_INSIGHTS_KEY")?.Value;
                }
            }
            catch (Exception)
            {
                // Any failure, such as the data context throwing, also yields null, so no logger
                // is kept.
                return null;
            }
        }
    }
}
