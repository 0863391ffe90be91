namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    using Weltador.Mobile.MWorkOrder.Core.Interfaces;
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Data.Interfaces;
    using Weltador.Mobile.MWorkOrder.Data.Models;
    using Weltador.Mobile.MWorkOrder.Data.Services;
    using Weltador.Mobile.MWorkOrder.Data.Utility;
    using Weltador.Mobile.MWorkOrder.Events.Events;
    using Weltador.Mobile.MWorkOrder.Localisation.Properties;
    using WelriVio.Data;
    using WelriVio.Database;
    using WelriVio.Framework;
    using WelriVio.Framework.Data;
    using WelriVio.Framework.Parameters;
    using WelriVio.Framework.Profiles;
    using WelriVio.Framework.Security;
    using WelriVio.Services;
    using WelriVio.Services.Comm.TouchApps;
    using IDocumentSyncService = WelriVio.Services.Attachments.Documents.IDocumentSyncService;
    using WelriVio.Services.Sync;
    using WelriVio.UI.Model;
    using WelriVio.Utility;
    using Unity;
    using Unity.Lifetime;
    using Prism.Events;
    using System;
    using System.Reflection;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a base implementation of the mWorkOrder application
    /// </summary>
    public abstract class MWOApplicationBase : TouchApp, IMWOApplication, IFailedTransitionHandler, IUserLocationUpdater
    {
        public const string AppName = "mWorkOrder";
        public const string PackageName = "mWorkOrder";

        private readonly ILogger _logger;
        private readonly ILoggerManager _loggerManager;
        private readonly IAppDatabaseController _db;
        private IPriorities _priorities;
        private IExecutionInstanceFilter _eiFilter;
        private IPictureSyncService _pictureSyncService;

        /// <summary>
        /// Gets the mWorkOrder application settings
        /// </summary>
        public IAppParameters MobileAppParameters { get; private set; }

        /// <summary>
        /// Gets the value indicating whether the device received data via push notification
        /// </summary>
        public bool DidRecievePushData { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MWOApplicationBase"/> class.
        /// </summary>
        /// <param name="container">the root container</param>
        /// <param name="db">the application database</param>
        /// <param name="logger">the logger</param>
        protected MWOApplicationBase(IUnityContainer container, IAppDatabaseController db, ILogger logger, ILoggerManager loggerManager, ISettings appSettings)
            : base(container, db, logger, appSettings)
        {
            _logger = logger;
            _loggerManager = loggerManager;
            _db = db;
            base.DebugBuild = false;
        }

        /// <summary>
        /// Used for registration of services with IoC that require a session
        /// </summary>
        /// <param name="sessionContainer"></param>
        protected override void OnRegisterSessionDependencies(IUnityContainer sessionContainer)
        {
            base.OnRegisterSessionDependencies(sessionContainer);

            sessionContainer.RegisterInstance<ILocalProfile>(new LocalProfile(_db));

            sessionContainer
                .RegisterType<ISyncDataHandler, SyncDataHandler>(new ContainerControlledLifetimeManager());

            if (Comms != null)
            {
                var dataHandler = sessionContainer.Resolve<ISyncDataHandler>();
                // The comms provider and sync service exist only when Comms was set before the
                // session started; without it the session has no SyncService and later lookups of
                // it find nothing.
                var commsProvider = new SyncCommsProvider(Comms, _logger);
                var svc = new SyncService(_logger, dataHandler, commsProvider);

                // The service is registered by concrete type, so UpdateAppParamValues resolves
                // SyncService rather than an interface; registering under another type would leave
                // sync interval, upload type and location tracking unset.
                sessionContainer.RegisterInstance(svc);
                // Sync is switched on only after registration, so the service is resolvable before
                // it can start work.
                svc.IsSyncEnabled = true;
                sessionContainer.RegisterInstance(Comms);
            }

            // The handler runs on the UI thread because the notifications it raises may touch the
            // user interface.
            sessionContainer.Resolve<IEventAggregator>().GetEvent<DataSyncChangesEvent>().Subscribe(WorkTaskSyncEvent, ThreadOption.UIThread);
        }

        /// <summary>
        /// Used for registration of services with IoC after the app is initialized.
        /// Note that multiple user sessions may share the same container (typically within process)
        /// </summary>
        /// <param name="initializedContainer"></param>
        protected override void OnRegisterInitializedDependencies(IUnityContainer initializedContainer)
        {
            base.OnRegisterInitializedDependencies(initializedContainer);

            // One AppParameters instance is shared, and User is built from that same instance so
            // both read the same parameter values.
            var appMonitor = new AppParameters(_db);
            initializedContainer.RegisterInstance<IAppParameters>(appMonitor);

            var user = new User(_db, appMonitor);
            initializedContainer.RegisterInstance<IUser>(user);

            var appPerms = new Permissions(_db);
            initializedContainer.RegisterInstance<IPermissions>(appPerms);

            var mWOperms = new AppPermissions(appPerms, user);
            initializedContainer.RegisterInstance<IAppPermissions>(mWOperms);

            // The roaming profile is created with null as its second argument.
            var profile = new RoamingProfile(_db, null);
            initializedContainer.RegisterInstance<IRoamingProfile>(profile);

            // This application object itself serves as the sync controller, failed-transition
            // handler and location updater for everything resolved from this container.
            initializedContainer.RegisterInstance<WelriVio.Framework.ISyncController>(this);
            initializedContainer.RegisterInstance<IAppsDataContextProvider>(_db);

            initializedContainer.RegisterInstance<IMetaModel>(_db.GetMetaModel());
            initializedContainer.RegisterInstance<IUiMetaModel>(UiMetaModelUtils.CreateUiMetaModel(_db.GetMetaModel(), _logger));
            initializedContainer.RegisterInstance<IFailedTransitionHandler>(this);
            initializedContainer.RegisterInstance<IUserLocationUpdater>(this);

            // The data handler is a single instance per container, while the handlers below are
            // transient and get a new instance on every resolve; the survey handler, lookup
            // service, priorities and filter are single instances.
            initializedContainer.RegisterType<IDataHandler, DataHandler>(new ContainerControlledLifetimeManager());

            initializedContainer.RegisterType<IUpdateHandler, MWOUpdateHandler>(new TransientLifetimeManager());
            initializedContainer.RegisterType<IExecutionInstanceHandler, ExecutionInstanceHandler>(new TransientLifetimeManager());
            initializedContainer.RegisterType<IObjectHandler, ObjectHandler>(new TransientLifetimeManager());
            initializedContainer.RegisterType<IHistoricalTasksHandler, HistoricalTaskHandler>(new TransientLifetimeManager());
            initializedContainer.RegisterType<IPoReceiptUpdateHandler, PoReceiptUpdateHandler>(new TransientLifetimeManager());
            initializedContainer.RegisterType<IMeasurementsHandler, MeasurementHandler>(new TransientLifetimeManager());
            initializedContainer.RegisterType<IStockMoveHandler, StockMoveHandler>(new TransientLifetimeManager());
            initializedContainer.RegisterType<ITaskStepsHandler, TaskStepsHandler>(new TransientLifetimeManager());
            initializedContainer.RegisterType<ISurveyHandler, SurveyHandler>(new ContainerControlledLifetimeManager());

            initializedContainer.RegisterType<IAppLookupService, AppLookupService>(new ContainerControlledLifetimeManager());

            initializedContainer.RegisterType<IPriorities, Priorities>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IExecutionInstanceFilter, ExecutionInstanceFilter>(new ContainerControlledLifetimeManager());

            // These services are resolved once here and then registered as instances, so every
            // later resolve of the interface returns this same object.
            var woMon = initializedContainer.Resolve<WorkOrderMonitor>();
            initializedContainer.RegisterInstance<IWorkOrderMonitor>(woMon);

            var fileCleanup = initializedContainer.Resolve<FileCleanupService>();
            initializedContainer.RegisterInstance<IFileCleanupService>(fileCleanup);

            var pictureSyncSvc = initializedContainer.Resolve<PictureSyncService>();
            initializedContainer.RegisterInstance<IPictureSyncService>(pictureSyncSvc);

            var docSyncSvc = initializedContainer.Resolve<DocumentSyncService>();
            initializedContainer.RegisterInstance<IDocumentSyncService>(docSyncSvc);
        }

        /// <summary>
        /// Perform operations needed when the current session has just been initialized
        /// </summary>
        protected override void OnSessionInitialized()
        {
            base.OnSessionInitialized();

            // False means the parameters are read as already loaded; only a finished sync that
            // changed them passes true.
            UpdateAppParamValues(false);

            if (_eiFilter == null)
            {
                // The filter is looked up once and cached; if the lookup fails the field stays
                // null and the next session start tries again.
                this.CurrentSession.TryResolve(out _eiFilter);
            }

            _eiFilter?.Refresh();
        }

        /// <summary>
        /// Perform operations needed when the current session has ended
        /// </summary>
        protected override void OnSessionEnded()
        {
            base.OnSessionEnded();

            if (_loggerManager != null)
            {
                // Once the session ends, logging drops to Fatal so only fatal messages are written
                // until a new session applies the configured level.
                _loggerManager.LoggingLevel = MessageType.Fatal;
            }
        }

        /// <summary>
        /// Handle the synchronization event
        /// </summary>
        /// <param name="syncService">The sync service</param>
        /// <param name="e">The event arguments</param>
        protected override void OnSyncEvent(SyncService syncService, SyncEventArgs e)
        {
            base.OnSyncEvent(syncService, e);

            if (e.EventType == SyncEventType.Finished)
            {
                // Picture sync runs after every finished sync, whether or not data changed.
                if (_pictureSyncService == null)
                    Resolver.TryResolve(out _pictureSyncService);

                _pictureSyncService?.Sync(null);

                //If parameters changed, need to reload and handle any new specific values
                if (e.SyncChangeSet.HasChanges<AppParameter>() || e.SyncChangeSet.HasChanges<AppUserInfo>())
                {
                    // Both parameter and user info changes trigger a reload, since tracking and
                    // logging settings depend on both.
                    UpdateAppParamValues(true);

                    if (_priorities == null)
                    {
                        // Priorities are cached like the filter and refreshed only after a change
                        // to parameters or user info.
                        this.CurrentSession.TryResolve(out _priorities);
                    }

                    _priorities?.Refresh();
                }
            }
        }

        /// <summary>
        /// Get some demo data to pre-populate the database with for running the demo app
        /// </summary>
        /// <returns></returns>
        protected override async Task<string> GetDemoData()
        {
            string demoData = null;

            await Task.Run(() =>
            {
                var assembly = typeof(AppsDataContext).GetTypeInfo().Assembly;

                // The resource name is the assembly name followed by ".demodata.xml"; renaming the
                // assembly or the file breaks the lookup.
                using (var reader = new System.IO.StreamReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".demodata.xml")))
                {
                    demoData = reader.ReadToEnd();
                }
            });

            return demoData;
        }

        /// <summary>
        /// Refreshes application values using the app monitor
        /// </summary>
        /// <param name="reload">determines whether parameters should be reloaded from db before reading them</param>
        /// <remarks><see cref="IAppParameters"/> is registered with <see cref="MWOApplicationBase.OnRegisterInitializedDependencies(IUnityContainer)"/></remarks>
        private void UpdateAppParamValues(bool reload)
        {
            var session = this.CurrentSession;

            // Nothing is applied until the session is initialized and exposes both parameters and
            // user, so an early call is a silent no-op.
            if (session == null || !session.IsInitialized || 
                !session.TryResolve(out IAppParameters appParams) ||
                !session.TryResolve(out IUser appUser))
            {
                return; // No session or no parameters available
            }

            //Reload parameters if necessary
            if (reload)
            {
                try
                {
                    // A failed reload is logged as temporary and the old values are still applied
                    // below.
                    appParams.ReloadParameters();
                    appUser.ReloadUserInfo();
                }
                catch (Exception ex)
                {
                    _logger.HandleException(ExceptionType.Temporary, ex);
                }
            }

            this.MobileAppParameters = appParams;

            //Set comms max chunk size using params value
            if (this.Comms != null)
            {
                this.Comms.MaxDataChunkSizeKb = appParams.GetMaxDataChunkSizeKb();
            }

            //Set sync Upload Type
            session.TryResolve(out SyncService syncService);

            if (syncService != null)
            {
                syncService.UploadType = appParams.GetSyncUploadType();
                // Interval and upload type are set only when the session has a sync service, which
                // requires Comms at session registration.
                syncService.SyncInterval = appParams.SyncInterval; // Set new sync value
            }

            //Set other settings
            if (_loggerManager != null)
            {
                _loggerManager.LoggingLevel = appParams.ClientLoggingLevel;
                // The check relies on the enum ordering: levels whose value is at most Debug turn
                // database tracing on.
                _db.TraceFlag = (int)_loggerManager.LoggingLevel <= (int)MessageType.Debug; // enable db traces only for Debug or Verbose
            }

            // Enable location tracking only if service is available AND the user has opted-in
            bool enableLocationTracking = syncService != null && appUser.GpsTrackingEnabled && appParams.GetEnableBackgroundLocationTracking();

            // Set tracking interval only if resultant value is positive, otherwise disable it
            TimeSpan? trackingInterval = null;
            if (enableLocationTracking)
            {
                trackingInterval = appParams.GetGpsTrackingInterval();
                // A zero or negative interval counts as disabled, e.g. an interval of 0 seconds
                // passes null and stops tracking.
                if (trackingInterval.HasValue && trackingInterval.Value <= TimeSpan.Zero)
                {
                    trackingInterval = null; // Disable
                }
            }

            // Start (inside) or stop (outside) background location tracking
            SetupGpsTracking(session, trackingInterval);
        }

        /// <summary>
        /// Configures/terminates the application services such that the device runs in the background
        /// to detect user location changes
        /// </summary>
        /// <param name="session">current session</param>
        /// <param name="trackingInterval">time between successive location samples, null if disabled</param>
        protected virtual void SetupGpsTracking(Session session, TimeSpan? trackingInterval)
        {

        }

        /// <summary>
        /// Notify application focused
        /// </summary>
        /// <param name="receivedData">The value indicating whether data was received</param>
        public void NotifyApplicationFocused(bool receivedData)
        {
            OnApplicationFocused(receivedData);
        }

        /// <summary>
        /// Handle application focus event
        /// </summary>
        /// <param name="receivedData">The value indicating whether data can be expected</param>
        protected virtual void OnApplicationFocused(bool receivedData)
        {
            // A sync is requested on every focus, whether or not push data was received.
            RequestSync();

            // With a live session the user is told data is being fetched and the flag is cleared;
            // without one the flag keeps the value so it can be acted on later.
            if (CurrentSession != null && !this.CurrentSession.HasEnded && receivedData)
            {
                if (Resolver.TryResolve(out IToastService toast))
                {
                    toast.Show(Resources.FetchingNewData);
                }

                this.DidRecievePushData = false;
            }
            else
            {
                this.DidRecievePushData = receivedData;
            }
        }

        /// <summary>
        /// Handle failed transition
        /// </summary>
        /// <param name="transition">The transition</param>
        /// <returns>The value to determine whether the handling was successful</returns>
        Task<bool> IFailedTransitionHandler.HandleFailedTransition(TransitionData transition)
        {
            return OnHandleFailedTransition(transition);
        }

        /// <summary>
        /// Handles failed transition
        /// </summary>
        /// <param name="transition">The transition</param>
        /// <returns>The value to determine whether the handling was successful</returns>
        protected virtual Task<bool> OnHandleFailedTransition(TransitionData transition)
        {
            // By default a failed transition is reported as not handled.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Auxiliary (and optional) method for handling of data sync events
        /// </summary>
        /// <param name="e"></param>
        /// <remarks><see cref="DataSyncChangesEvent"/> is subscribed with <see cref="MWOApplicationBase.OnRegisterSessionDependencies(IUnityContainer)"/></remarks>
        protected virtual void WorkTaskSyncEvent(DataSyncChangesEventArgs e)
        {
            // A new assigned task notifies on all platforms only on the first report; on Android
            // any new, assigned or pool task notifies on every report.
            if (e.HasNewAssignedWorkTasks && e.IsFirstReport)    //Different behaviour between Android and iOS here
            {
                OnNotifyNewWorkOrders(e);
            }
            else if (DeviceInfo.OperatingSystem == WelriVio.Utility.OperatingSystem.Android)
            {
                if (e.HasNewAssignedWorkTasks || e.HasNewWorkTasks || e.HasPoolTasks)
                {
                    OnNotifyNewWorkOrders(e);
                }
            }
        }

        /// <summary>
        /// Empty by default; platform subclasses show the notification.
        /// </summary>
        protected virtual void OnNotifyNewWorkOrders(DataSyncChangesEventArgs e)
        {

        }

        /// <summary>
        /// Allows the AppService to save the current location.
        /// </summary>
        /// <param name="info">the data to save</param>
        public void SaveCurrentLocation(string info)
        {
            this.OnSaveCurrentLocation(info);
        }

        /// <summary>
        /// Export the database to a visible location for support purposes
        /// </summary>
        public abstract Task ExportDatabase();

        /// <summary>
        /// Handle the SaveCurrentLocation event.
        /// </summary>
        /// <param name="info"></param>
        protected abstract void OnSaveCurrentLocation(string info);

        /// <summary>
        /// Gets the custom URI used by the OAuth authentication type to generate the callback for the authentication provider
        /// </summary>
        public override string RedirectUri
        {
            get { return "weltador-app.com.weltatro.mwo10://app"; }
        }

        protected override TouchAppsCommsBase CreateTouchAppsComms(bool? devScaffold)
        {
            // DevMode is off unless devScaffold is explicitly true; null counts as false.
            return new TouchAppsComms(_logger, "4.10")
            {
                DevMode = devScaffold ?? false
            };
        }
    }
}
