/*
 * Builds and runs the Android work-order application object. A static factory fills a Unity
 * container with logging, settings, database, navigation, dialog and barcode services, then
 * registers this class as a singleton and resolves it, so the constructor receives those instances
 * by injection. The base class drives the lifecycle callbacks. The overrides here register a
 * second set of UI services once the container is initialized, and pick the root screen as the
 * session changes state. An initialized session or a finished sync leads to the data-ready path,
 * an uninitialized session to the sync monitor, and an ended session to the login screen.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using Weltador.Mobile.MWorkOrder.Services;
using Weltador.Mobile.MWorkOrder.Utils;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Framework.Parameters;
using WelriVio.Framework.UI.Activities;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.Scanning.Android.Services;
using WelriVio.Services.Sync;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Model;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Unity;
using Unity.Lifetime;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;

namespace Weltador.Mobile.MWorkOrder
{
    public sealed class MWOApplication : MWOApplicationBase
    {
        /// <summary>
        /// Injected instances used by the overrides below: _db for export and the transition
        /// editor, _navigationService for every root navigation, and _activityService to find the
        /// current activity.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IAppDatabaseController _db;
        private readonly INavigationService _navigationService;
        private readonly IActivityService _activityService;

        /// <summary>
        /// Dependencies must be registered before Resolve, because Resolve builds MWOApplication
        /// through its constructor. Each constructor parameter type must therefore already be in
        /// the container; IUnityContainer itself is supplied by Unity.
        /// </summary>
        public static IMWOApplication Create(Android.App.Application application)
        {
            IUnityContainer container = new UnityContainer();

            OnRegisterApplicationDependencies(application, container);
            // With ContainerControlledLifetimeManager, later resolves of IMWOApplication from this
            // container return the same instance.
            container.RegisterType<IMWOApplication, MWOApplication>(new ContainerControlledLifetimeManager());

            return container.Resolve<IMWOApplication>();
        }

        public MWOApplication(IUnityContainer container, INavigationService navigationService, IAppDatabaseController db, ILogger logger,
            ILoggerManager loggerManager, ISettings appSettings, IActivityService activityService)
            : base(container, db, logger, loggerManager, appSettings)
        {
            _logger = logger;
            _db = db;
            _navigationService = navigationService;
            _activityService = activityService;
            // Assigns a static shared authenticator bound to this instance, so constructing
            // another application object replaces it.
            PlatformServices.OpenIdAuthenticator = new WelriVio.Framework.Services.OpenIdAuthenticator(this, logger, activityService);
        }

        private static void OnRegisterApplicationDependencies(Application application, IUnityContainer appContainer)
        {
            //Logging

            var folder = WelriVio.Utility.LoggerManager.Instance.GetDefaultLoggingFolder();
            var localLogger = RotatingFileLogger.Create(folder);
            // The handler is attached before the remaining registrations, so an unhandled
            // exception raised later in startup still reaches the rotating file log.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => localLogger.HandleUnhandledException(args);
            localLogger.Log("Application Started");

            // One file logger object is registered under both ILogger and ILoggerManager, so both
            // interfaces resolve to the same log.
            appContainer.RegisterInstance<ILogger>(localLogger);
            appContainer.RegisterInstance<ILoggerManager>(localLogger);

            IPerfLogger perfLogger = new LoggerPerfLogger(localLogger);
            appContainer.RegisterInstance(perfLogger);

            ISettings settings = AppDataSettings.Current;
            appContainer.RegisterInstance(settings);
            appContainer.RegisterInstance<WelriVio.Framework.App.AppRegistration>(new MWOAppRegistration());

            appContainer.RegisterType<ILocalStorage, Utils.LocalStorage>(new ContainerControlledLifetimeManager());

            // One controller instance is registered under three interfaces, so code using
            // IAppDatabaseController, IDatabaseController or IDataContextProvider shares the same
            // database state.
            IAppDatabaseController db = new AppDatabaseController(localLogger, new LocalisedStrings());
            appContainer.RegisterInstance(db);
            appContainer.RegisterInstance<IDatabaseController>(db);
            appContainer.RegisterInstance<IDataContextProvider>(db);

            // Created ahead of the services that take it as a constructor argument, namely the
            // assistant dialog service and the barcode service.
            IActivityService activityService = new ActivityService(application);
            appContainer.RegisterInstance(activityService);
            // RegisterType with ContainerControlledLifetimeManager builds the object on first
            // resolve and then reuses it, whereas the RegisterInstance entries above are built
            // right here.
            appContainer.RegisterType<IDialogService, WelriVio.UI.Dialogs.DialogService>(new ContainerControlledLifetimeManager());
            appContainer.RegisterType<WelriVio.UI.Services.IThemeService, WelriVio.UI.Services.ThemeService>(new ContainerControlledLifetimeManager());
            appContainer.RegisterType<WelriVio.UI.Services.IToastService, WelriVio.UI.Services.ToastService>(new ContainerControlledLifetimeManager());
            INavigationService navigationService = new NavigationService(application);
            appContainer.RegisterInstance<INavigationService>(navigationService);
            appContainer.RegisterType<WelriVio.UI.Navigation.ISystemNavigator, SystemNavigator>(new ContainerControlledLifetimeManager());
            appContainer.RegisterInstance<WelriVio.UI.Navigation.INavigator>(new Navigator(application));
            appContainer.RegisterInstance<WelriVio.Framework.UI.Assistants.IAssistantDialogService>(new WelriVio.Framework.UI.DynamicAssistants.AssistantDialogService(activityService));

            IBarcodeService barcodeService = new EvsanixBarcodeService(activityService);
            appContainer.RegisterInstance(barcodeService);
        }

        /// <summary>
        /// The picture and document handlers are registered before the base call and everything
        /// else after it, so moving a line across the base call changes what is registered while
        /// the base method runs.
        /// </summary>
        protected override void OnRegisterInitializedDependencies(IUnityContainer initializedContainer)
        {
            //Platform specific implementations for sharing pictures and documents
            initializedContainer.RegisterType<IPictureHandler, AppPictureHandler>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IDocumentHandler, AppDocumentHandler>(new ContainerControlledLifetimeManager());

            base.OnRegisterInitializedDependencies(initializedContainer);
            initializedContainer.RegisterType<WelriVio.Framework.RemoteAssistance.IRemoteAssistanceDialogManager, WelriVio.Framework.UI.RemoteAssistance.RemoteAssistanceDialogManager>(new ContainerControlledLifetimeManager());

            //Platform specific UI componenets
            initializedContainer.RegisterType<IAppNavigationService, AppNavigationService>(new ContainerControlledLifetimeManager());
            // AppUiController is registered under three interfaces, each with its own lifetime
            // manager, so each interface gets its own singleton instance rather than one shared
            // object.
            initializedContainer.RegisterType<WelriVio.Framework.UI.IUiController, AppUiController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IToastService, Services.ToastService>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<WelriVio.UI.Summaries.ISummaryDefController, AppUiController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<ILookupService, AppUiController>(new ContainerControlledLifetimeManager());
            // PerResolveLifetimeManager reuses one dialog within a single Resolve call graph and
            // creates a fresh one for the next resolve.
            initializedContainer.RegisterType<Core.Forms.TaskActions.IMeasurementNotePopup, Screens.Dialogs.MeasurementNoteDialog>(new PerResolveLifetimeManager());

            // Transient registrations give a new object on every resolve, so execution state is
            // never shared between callers.
            initializedContainer.RegisterType<IExecutionState, Core.ExecutionStates.ExecutionState>(
                new TransientLifetimeManager());
            initializedContainer.RegisterType<IWizardDialogService, WizardDialogService>(new TransientLifetimeManager());
            initializedContainer.RegisterType<Core.Forms.TaskActions.IMaterialPopup, Screens.WoActions.MaterialPopup>(new TransientLifetimeManager());

            //Initialize menus
            var menu = initializedContainer.Resolve<INavigationService>();

            // This is the navigation service instance registered at startup, so the menu set here
            // is the one every screen navigating through it sees.
            menu.AppNavigationMenu = new Controls.MWOMenu();
        }

        protected override void OnSessionReady()
        {
            base.OnSessionReady();

            // An uninitialized session goes to the sync monitor first. When that sync reports
            // SyncProcessEnded, OnSyncEvent calls OnDataReady, which moves on to the home or list
            // screen.
            if (CurrentSession.IsInitialized)
            {
                OnDataReady();
            }
            else
            {
                // First Time Load
                _navigationService.NavigateToRoot<SyncMonitor>();
            }
        }

        protected override void OnSessionUninitialized()
        {
            base.OnSessionUninitialized();
            // Sends the user back to the sync monitor as the new root, replacing whatever screen
            // stack was open.
            _navigationService.NavigateToRoot<SyncMonitor>();
        }

        protected override void OnSessionEnded()
        {
            base.OnSessionEnded();

            _navigationService.NavigateToRoot<MWOLogin>();
        }

        protected override void OnSyncEvent(SyncService syncService, SyncEventArgs e)
        {
            base.OnSyncEvent(syncService, e);

            // Only the end of the whole sync process triggers navigation; every other sync event
            // is handled by the base class alone.
            if (e.EventType == SyncEventType.SyncProcessEnded)
            {
                OnDataReady();
            }
        }

        /// <summary>
        /// The start screen defaults to TabbedHomeScreen when there is no session or no
        /// IAppParameters. Any other configured value opens ExecutionInstanceList. For example, a
        /// parameter that returns something other than TabbedHomeScreen leads to the list screen.
        /// </summary>
        private void OnDataReady()
        {
            MobileInitialScreen initialScreen = MobileInitialScreen.TabbedHomeScreen;
            if (CurrentSession != null && CurrentSession.TryResolve(out IAppParameters appParams))
            {
                initialScreen = appParams.GetMobileInitialScreen();
            }

            // Push registration is started before navigation, but it runs in the background, so it
            // does not delay showing the screen.
            SetupPushNotifications();
            
            if (initialScreen == MobileInitialScreen.TabbedHomeScreen)
            {
                _navigationService.NavigateToRoot<TabbedHomeScreen>();
            }
            else
            {
                _navigationService.NavigateToRoot<ExecutionInstanceList>();
            }
        }

        private void SetupPushNotifications()
        {
            // Runs on a thread-pool thread and is not awaited, so OnDataReady goes on to navigate
            // without waiting for the token.
            Task.Run(() =>
            {
                var token = Firebase.Iid.FirebaseInstanceId.Instance.Token;
                RegisterForPushNotifications(token);
            });
        }

        /// <summary>
        /// Location information passed to this override is discarded.
        /// </summary>
        protected override void OnSaveCurrentLocation(string info)
        {
        }

        /// <summary>
        /// The export runs on a background thread, and the XML text is then written to
        /// database_export.xml in the personal folder. File.WriteAllText replaces any earlier
        /// export.
        /// </summary>
        public override async Task ExportDatabase()
        {
            var data = await Task.Run(() => _db.ExportData());
            System.IO.File.WriteAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "database_export.xml"), data);
        }

        /// <summary>
        /// Returns true only when the transition editor activity finishes with Result.Ok. It throws
        /// if the foreground activity is not a UmaActivity, because the result-based launch needs
        /// one.
        /// </summary>
        protected override async Task<bool> OnHandleFailedTransition(TransitionData transition)
        {
            var metaModel = (IUiMetaModel)Resolve(typeof(IUiMetaModel));
            var currentActivity = _activityService.CurrentActivity as UmaActivity;
            if (currentActivity == null)
                throw new InvalidOperationException("Current activity must be a UmaActivity to open a DesignerDialog .");

            // Open transition editor.
            var stateActivityIntent = new Android.Content.Intent(currentActivity, typeof(TransitionEditorDialog));
            var eventArgs = await currentActivity.StartActivityForResultAsync(stateActivityIntent, transition, _db.GetMetaModel(), metaModel);

            return eventArgs.ResultCode == Android.App.Result.Ok;
        }

        protected override Task<ChangePasswordDialogResult> ShowChangePasswordDialogAsync(string message)
        {
            return ChangePasswordDialog.Show(this);
        }

        /// <summary>
        /// The flag drops notifications that arrive while a confirmation is already showing,
        /// instead of queueing them. It is cleared after the user answers, whichever answer was
        /// given.
        /// </summary>
        protected override async void OnNotifyNewWorkOrders(DataSyncChangesEventArgs e)
        {
            if (!_showingNewWorkOrdersAlert)
            {
                _showingNewWorkOrdersAlert = true;

                var dialogService= Resolve(typeof(IDialogService)) as WelriVio.UI.Services.IDialogService;
                if(await dialogService.Confirm(Resources.NewWorkAssignmentsAvailable, null, Resources.NewWorkAssignments))
                {
                    _navigationService.NavigateTo<ExecutionInstancesNavParam>(WelriVio.UI.Services.NavigationLocation.FromActivity<ExecutionInstanceList>(), 
                        ExecutionInstancesNavParam.FromFilter(WorkOrderFilter.AllMyWorkOrders));
                }
                _showingNewWorkOrdersAlert = false;
            }
        }

        /// <summary>
        /// Guard used by OnNotifyNewWorkOrders; it is true only while its confirmation dialog is
        /// open.
        /// </summary>
        private bool _showingNewWorkOrdersAlert = false;
    }

}
