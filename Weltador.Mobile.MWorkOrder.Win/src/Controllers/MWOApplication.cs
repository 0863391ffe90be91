/*
 * Runs the Windows work-order app's session lifecycle on top of MWOApplicationBase. It fills the
 * dependency container, picks the page to show as a session becomes ready, loses its data or ends,
 * and connects platform services such as push notifications, tile badges, toasts, GPS tracking and
 * local-folder files. Container setup is split in two: session dependencies, which also reset the
 * editing-group set and subscribe to its events, and initialized dependencies, which map the app's
 * controllers, popups and view models. Data counts as ready either when the session is already
 * initialized or when a sync stops; OnDataReady then sets up push once and roots navigation at
 * AppShell. Incoming push messages and resent failed transitions both lead to RequestSync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.Events;
using EnableEditingGroupEvent = WelriVio.Framework.UI.Observables.EnableEditingGroupEvent;
using DisableEditingGroupEvent = WelriVio.Framework.UI.Observables.DisableEditingGroupEvent;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Services;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.Framework.UI.Pages;
using WelriVio.Services.Sync;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Unity;
using Unity.Lifetime;
using Prism.Events;
using Windows.Networking.PushNotifications;
using Windows.ApplicationModel.Core;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Notifications;
using Windows.Storage;
using Weltador.Mobile.MWorkOrder.Core.ExecutionStates;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Utility;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.HistoricalTasks;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.NewWorkOrder;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.StockDetails;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TechnicalData;
using Weltador.Mobile.MWorkOrder.Core.Reporting;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ReportControls;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.WoActions;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.PoReceipts;
using Weltador.Mobile.MWorkOrder.Win.Services;
using Weltador.Mobile.MWorkOrder.Win.Views;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Win.Controllers
{
    public class MWOApplication : MWOApplicationBase
    {
        private readonly INavigationService _navigationService;
        private readonly ILogger _logger;
        private readonly IAppDatabaseController _db;
        /// <summary>
        /// Stays null until a push channel has been created and registered; OnDataReady checks for
        /// null to decide whether push setup still has to run.
        /// </summary>
        private PushNotificationChannel _pushChannel;

        /// <summary>
        /// Holds each group named by a DisableEditingGroupEvent until an EnableEditingGroupEvent
        /// removes it. A null group is stored as the empty string, so null and "" count as one
        /// group. Because this is a set, two Disable events for the same group leave one entry, and
        /// a single Enable clears it.
        /// </summary>
        private readonly HashSet<string> _editingGroups = new HashSet<string>();

        /// <summary>
        /// True while at least one group is held. For example, after Disable for "A" and "B" and
        /// then Enable for "A", the count is 1 and this stays true. It becomes false after Enable
        /// for "B", or when the set is reset while session dependencies are registered.
        /// </summary>
        public bool IsInEditMode => _editingGroups.Count > 0;

        public MWOApplication(IUnityContainer container, INavigationService navigationService,
            IAppDatabaseController db, ILogger logger, ILoggerManager loggerManager, ISettings appSettings)
            : base(container, db, logger, loggerManager, appSettings)
        {
            _logger = logger;
            _db = db;
            _navigationService = navigationService;
            // No lifetime manager is given, so Unity builds a new DialogService each time
            // IDialogService is resolved.
            container.RegisterType<IDialogService, DialogService>();
        }

        protected override void OnRegisterSessionDependencies(IUnityContainer sessionContainer)
        {
            base.OnRegisterSessionDependencies(sessionContainer);

            // Without this reset, groups disabled during an earlier session would keep
            // IsInEditMode true in the new one.
            _editingGroups.Clear();

            // The two events come from the aggregator resolved out of this session's container, so
            // each new session subscribes again on the aggregator it resolves.
            var eventAggregator = sessionContainer.Resolve<IEventAggregator>();

            var enableEditingGroupEvent = eventAggregator.GetEvent<EnableEditingGroupEvent>();
            enableEditingGroupEvent.Subscribe(OnEnableEditingGroupNavigationEvent);

            var disableEditingGroupEvent = eventAggregator.GetEvent<DisableEditingGroupEvent>();
            disableEditingGroupEvent.Subscribe(OnDisableEditingGroupNavigationEvent);
        }

        protected override void OnRegisterInitializedDependencies(IUnityContainer initializedContainer)
        {
            // These two handlers are registered before the base call, and every other mapping here
            // is added after it. With Unity, a later default registration for the same interface
            // replaces an earlier one, so this position decides which mapping wins if the base
            // maps the same interfaces.
            initializedContainer.RegisterType<IPictureHandler, AppPictureHandler>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IDocumentHandler, AppDocumentHandler>(new ContainerControlledLifetimeManager());

            base.OnRegisterInitializedDependencies(initializedContainer);

            initializedContainer.RegisterType<IAppNavigationService, AppNavigationService>(new ContainerControlledLifetimeManager());
            // Five interfaces map to AppUIController, each through its own container-controlled
            // registration, so resolving any of them yields an AppUIController kept for the life
            // of this container.
            initializedContainer.RegisterType<IUiController, AppUIController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IDetailController, AppUIController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<ISummaryDefController, AppUIController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<ILookupService, AppUIController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IFormController, AppUIController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IExecutionInstanceViewController, ExecutionInstanceViewController>(new ContainerControlledLifetimeManager());
            
            initializedContainer.RegisterType<IObjectViewController, ObjectViewController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IStockViewController, StockViewController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IInventoryViewController, InventoryViewController>(new ContainerControlledLifetimeManager());

            initializedContainer.RegisterType<IWizardStepViewController, WizardStepViewController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IAppFeatureController, AppFeatureController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IWizardController, WizardController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IExecutionState, ExecutionStates>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IWorkTaskContext, WorkTaskContextBase>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IMaterialPopup, MaterialPopup>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IMeasurementPopup, MeasurementPopup>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IMeasurementNotePopup, MeasurementNotePopup>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IParentChildPopup, ParentChildPopup>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<Core.Services.IToastService, ToastService>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IInventoryStockPopup, InventoryStockPopup>(new ContainerControlledLifetimeManager());

            // Registrations without a lifetime manager, like this one, give a new instance on
            // every resolve. The ContainerControlledLifetimeManager ones are created once and
            // reused for as long as the initialized container lives.
            initializedContainer.RegisterType<IExecutionInstanceListViewModel, ExecutionInstanceListViewModel>();
            initializedContainer.RegisterType<IActionSelectionViewModel, ExecutionInstanceDetailActionSelectionViewModel>();
            initializedContainer.RegisterType<IExpensesViewModel, ExpensesViewModel>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<ITimeReportViewModel, TimeReportViewModel>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IPicturesViewModel, PicturesViewModel>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IJournalViewModel, JournalViewModel>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IDocumentManagementViewModel, DocumentManagementViewModel>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IQuestionnaireViewModel, QuestionnaireViewModel>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IMaterialsViewModel, MaterialsViewModel>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<IPurchaseRequestViewModel, PurchaseRequestViewModel>(new ContainerControlledLifetimeManager());

            initializedContainer.RegisterType<ITwoFieldGroupingControlViewModel, TwoFieldGroupingControlViewModel>();
            initializedContainer.RegisterType<IRecentExecutionInstanceViewModel, RecentExecutionInstanceViewModel>();

            initializedContainer.RegisterType<IAppFeatureListViewModel, AppFeatureListViewModel>();

            initializedContainer.RegisterType<IWorkOrderByStateViewModel, WorkOrderByStateViewModel>();
            initializedContainer.RegisterType<IQuickLinksViewModel, QuickLinksViewModel>();

            initializedContainer.RegisterType<ITaskReturnViewModel, TaskReturnViewModel>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<ILinkedTaskViewModel, LinkedTaskViewModel>(new ContainerControlledLifetimeManager());

            initializedContainer.RegisterType<ITechnicalDataAlpha, TechnicalAlphaViewModel>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<ITechnicalDataNumeric, TechnicalNumericViewModel>(new ContainerControlledLifetimeManager());

            initializedContainer.RegisterType<IExecutionInstanceContactUserControlViewModel, ContactUserControlViewModel>();
            initializedContainer.RegisterType<IExecutionInstanceObjectUserControlViewModel, ObjectUserControlViewModel>();
            initializedContainer.RegisterType<IExecutionInstanceReportInUserControlViewModel, ReportInUserControlViewModel>();
            initializedContainer.RegisterType<IExecutionInstancePlanningUserControlViewModel, PlanningUserControlViewModel>();
            initializedContainer.RegisterType<IExecutionInstanceDetailUserControlViewModel, DetailUserControlViewModel>();

            initializedContainer.RegisterType<INewWoPictureFormData, NewWoPictureFormData>();

            initializedContainer.RegisterType<IObjectDetailViewModel, ObjectDetailViewModel>();
            initializedContainer.RegisterType<IObjectStructureDetailViewModel, ObjectStructureDetailViewModel>();
            initializedContainer.RegisterType<IObjectSparesViewModel, ObjectSparesViewModel>();
            initializedContainer.RegisterType<IObjectTypeDesignationViewModel, ObjectTypeDesignationViewModel>();
            initializedContainer.RegisterType<IObjectDetailActionSelectionViewModel, ObjectDetailActionSelectionViewModel>();
            initializedContainer.RegisterType<IObjectTechnicalDataViewModel, ObjectTechnicalDataViewModel>();
            initializedContainer.RegisterType<IObjectStructureViewModel, ObjectStructureViewModel>();
            initializedContainer.RegisterType<IObjectQuestionnaireViewModel, ObjectQuestionnaireViewModel>();

            initializedContainer.RegisterType<IMeasurementViewModel,MeasurementViewModel>();

            initializedContainer.RegisterType<IObjectListViewModel, ObjectListViewModel>();

            initializedContainer.RegisterType<IStockDetailUserControlViewModel, StockDetailUserControlViewModel>();
            initializedContainer.RegisterType<IStockDetailActionSelectionUserControlViewModel, StockDetailActionSelectionUserControlViewModel>();
            initializedContainer.RegisterType<IStockLocationsUserControlViewModel, StockLocationUserControlViewModel>();
            initializedContainer.RegisterType<IStockOrdersUserControlViewModel, StockOrdersUserControlViewModel>();

            initializedContainer.RegisterType<IStockMoveActionSelectionViewModel, StockMoveActionSelectionViewModel>();
            initializedContainer.RegisterType<IIncomingStockViewModel, IncomingStockViewModel>();
            initializedContainer.RegisterType<IIncomingTransportTasksViewModel, IncomingTransportTasksViewModel>();
            initializedContainer.RegisterType<IOutgoingStockViewModel, OutgoingStockViewModel>();
            initializedContainer.RegisterType<IAddTransportTaskViewModel, AddTransportTaskViewModel>();
            initializedContainer.RegisterType<IPlannedIncomingTasksViewModel, PlannedIncomingTasksUserControlViewModel>();
            initializedContainer.RegisterType<IUnplannedOutgoingStockViewModel, UnplannedOutgoingStockViewModel>();
            initializedContainer.RegisterType<IUnplannedIncomingStockViewModel, UnplannedIncomingStockViewModel>();

            initializedContainer.RegisterType<IPoReceiptViewModel,PoReceiptViewModel>();

            initializedContainer.RegisterType<IHistoricalTasksViewModel, HistoricalTasksViewModel>();

            initializedContainer.RegisterType<IWizardDialogService, WizardDialogService>(new ContainerControlledLifetimeManager());

            // The questionnaire control view models are chained through fluent RegisterType calls
            // and marked transient explicitly, so each question control resolves its own instance.
            initializedContainer.RegisterType<IQuestionnaireUserControlViewModel, QuestionaireUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<ICurrentQuestionUserControlViewModel, CurrentQuestionUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<IMultipleChoiceUserControlViewModel, MultipleChoiceUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<IAnsweredQuestionsUserControlViewModel, AnsweredQuestionsUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<IYesNoUserControlViewModel, YesNoUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<ILongTextUserControlViewModel, LongTextUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<ITextUserControlViewModel, TextUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<IDateTimeUserControlViewModel, DateTimeUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<IButtonUserControlViewModel, ButtonUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<IPictureUserControlViewModel, PictureUserControlViewModel>(new TransientLifetimeManager())
                .RegisterType<ISignatureUserControlViewModel, SignatureUserControlViewModel>(new TransientLifetimeManager());

            // The report handler and the report view and control view models are each kept as a
            // single instance in this container.
            initializedContainer.RegisterType<IReportHandler, AppReportHandler>(new ContainerControlledLifetimeManager())
                .RegisterType<IReportViewViewModel, ReportViewViewModel>(new ContainerControlledLifetimeManager())
                .RegisterType<IReportControlViewModel, ReportControlViewModel>(new ContainerControlledLifetimeManager());
        }

        protected override void OnSessionReady()
        {
            base.OnSessionReady();

            // An initialized session goes straight to the shell. Otherwise the sync monitor page
            // is shown, and OnSyncEvent moves on to the shell when the sync reports Stopped.
            if (CurrentSession.IsInitialized)
            {
                OnDataReady();
                return;
            }

            NavigateToSyncMonitor();
        }

        protected override void OnSessionUninitialized()
        {
            base.OnSessionUninitialized();

            // Tracking started through SetupGpsTracking is stopped, and then the sync monitor page
            // is shown while the session has no initialized data.
            AppGpsTrackingService.Stop();
            NavigateToSyncMonitor();
        }

        /// <summary>
        /// After a logout the user is back on the login page, not on the ended session's shell.
        /// </summary>
        protected override void OnSessionEnded()
        {
            base.OnSessionEnded();

            // Positions taken after logout would be saved into the next session's database.
            AppGpsTrackingService.Stop();
            _navigationService.NavigateToRoot(typeof(LoginPage), null);
        }

        /// <summary>
        /// Shared by OnSessionReady and OnSessionUninitialized. It uses a plain Navigate, whereas
        /// the shell and login paths use NavigateToRoot.
        /// </summary>
        private void NavigateToSyncMonitor()
        {
            _navigationService.Navigate(typeof(SyncMonitorPage), null);
        }

        protected override void OnSyncEvent(SyncService syncService, SyncEventArgs e)
        {
            base.OnSyncEvent(syncService, e);

            // Every Stopped event runs OnDataReady, not only the first one, so the app is rooted
            // at AppShell again each time a sync stops. Other event types only reach the base
            // handler.
            if (e.EventType == SyncEventType.Stopped)
            {
                OnDataReady();
            }
        }

        protected override void OnNotifyNewWorkOrders(DataSyncChangesEventArgs e)
        {
            // The toast text comes from the localised resources and the image from the app
            // package. The callback marshals navigation onto the main view's dispatcher at Normal
            // priority, so it does not depend on the thread it is invoked from.
            NotificationHelper.ShowNotification(Localisation.Properties.Resources.NewWorkOrdersAvailable, "ms-appx:///Assets/WorkOrdersToast.png", async () =>
            {
                // IAppNavigationService is resolved inside the dispatched action, when it runs.
                // The execution-instance list then opens filtered to WorkOrderFilter.Validated.
                await Windows.ApplicationModel.Core
                    .CoreApplication
                    .MainView
                    .CoreWindow
                    .Dispatcher
                    .RunAsync(CoreDispatcherPriority.Normal, 
                        () => ((IAppNavigationService)Resolve(typeof(IAppNavigationService)))
                            .NavigateToExecutionInstances(Data.NavParams.ExecutionInstancesNavParam.FromFilter(WorkOrderFilter.Validated))
                        );
            });
        }

        /// <summary>
        /// Removing a group that is not held has no effect, so an Enable without an earlier Disable
        /// leaves the set unchanged.
        /// </summary>
        private void OnEnableEditingGroupNavigationEvent(EnableEditingGroupEvent obj)
        {
            _editingGroups.Remove(obj.Group ?? string.Empty);
        }

        /// <summary>
        /// The null-to-empty mapping here must match the one in the Enable handler, so that a group
        /// disabled with a null name can be removed again.
        /// </summary>
        private void OnDisableEditingGroupNavigationEvent(DisableEditingGroupEvent obj)
        {
            _editingGroups.Add(obj.Group ?? string.Empty);
        }

        private void OnDataReady()
        {
            // Push setup and the badge clear run only while no channel is stored and Comms is set.
            // Because _pushChannel is assigned only after channel creation and registration
            // succeed, a failed attempt is tried again on the next call.
            if (_pushChannel == null 
                && Comms != null)
            {
                SetupPushNotifications();
                // Clears the count on the app tile's badge when push setup is started.
                BadgeUpdateManager.CreateBadgeUpdaterForApplication().Clear();
            }

            // Runs whether or not push setup was attempted, so the shell is shown every time data
            // becomes ready.
            _navigationService.NavigateToRoot(typeof(AppShell), null);
        }

        /// <summary>
        /// This runs as async void, so the try/catch is what keeps a failure in channel creation or
        /// registration from escaping. Errors are logged as recoverable, and the app carries on
        /// without a push channel.
        /// </summary>
        private async void SetupPushNotifications()
        {
            try
            {
                var channel = await PushNotificationChannelManager.CreatePushNotificationChannelForApplicationAsync();
                // The channel URI is passed to RegisterForPushNotifications before the handler is
                // attached and the channel is stored. If that call throws, neither of those steps
                // happens.
                RegisterForPushNotifications(channel.Uri);
                channel.PushNotificationReceived += OnPushNotificationReceived;
                _pushChannel = channel;
            }
            catch (Exception e)
            {
                _logger.HandleException(ExceptionType.Recoverable, e);
            }
        }

        /// <summary>
        /// Each incoming push requests a sync and, after about 1000 ms, clears the tile badge.
        /// </summary>
        private async void OnPushNotificationReceived(PushNotificationChannel sender, PushNotificationReceivedEventArgs args)
        {
            RequestSync();
            await Task.Delay(1000);
            BadgeUpdateManager.CreateBadgeUpdaterForApplication().Clear();
        }

        protected override async Task<string> GetDemoData()
        {
            // TryGetItemAsync returns null instead of throwing when demodata.xml is missing, and
            // the type check skips a folder with that name.
            var data = await ApplicationData.Current.LocalFolder.TryGetItemAsync("demodata.xml");
            if (data != null && data.IsOfType(StorageItemTypes.File))
            {
                // The stream and the reader are both disposed once the text has been read and
                // returned.
                using (var stream = await ((StorageFile)data).OpenStreamForReadAsync())
                using (var reader = new System.IO.StreamReader(stream))
                {
                    return await reader.ReadToEndAsync();
                }
            }

            // Without a local demodata.xml file, the base class's demo data is used.
            return await base.GetDemoData();
        }

        public async override Task ExportDatabase()
        {
            // The export runs on a thread-pool thread through Task.Run, so building the XML does
            // not block the calling thread.
            var data = await Task.Run(() => _db.ExportData());

            // ReplaceExisting overwrites any earlier database_export.xml in the local folder, so
            // only the latest export is kept.
            var file = await ApplicationData.Current.LocalFolder.CreateFileAsync("database_export.xml", CreationCollisionOption.ReplaceExisting);
            await Windows.Storage.FileIO.WriteTextAsync(file, data);
        }

        protected override void SetupGpsTracking(Session session, TimeSpan? trackingInterval)
        {
            // The interval is passed on as given, including null. Tracking is stopped again in
            // OnSessionUninitialized and OnSessionEnded.
            AppGpsTrackingService.Start(_logger, _db, trackingInterval);
        }

        protected override void OnSaveCurrentLocation(string info)
        {
            try
            {
                var geolocator = new Windows.Devices.Geolocation.Geolocator();
                if (geolocator.LocationStatus != Windows.Devices.Geolocation.PositionStatus.Disabled)
                {
                    _ = geolocator.LocationStatus;
                }
            }
            catch (Exception ex)
            {
                // Any exception from creating the geolocator or reading its status is logged at
                // Normal level and not rethrown. The null-conditional call skips logging when no
                // logger is set.
                _logger?.HandleException(ExceptionType.Normal, ex);
            }
        }

        /// <summary>
        /// Opens the transition editor for a failed transaction; true when it was saved for resend.
        /// A resent transaction goes at once: a sync is asked for, as the phone's sync monitor does
        /// when it comes back from the editor.
        /// </summary>
        protected override async Task<bool> OnHandleFailedTransition(WelriVio.Framework.Data.TransitionData transition)
        {
            // The editor dialog receives two meta models: the data model from the database
            // controller and the UI model resolved from the container at call time.
            var resent = await TransitionEditorDialog.HandleFailedTransition(transition, _db.GetMetaModel(), (WelriVio.UI.Model.IUiMetaModel)Resolve(typeof(WelriVio.UI.Model.IUiMetaModel)));
            if (resent)
                RequestSync();
            return resent;
        }

        protected override Task<ChangePasswordDialogResult> ShowChangePasswordDialogAsync(string message)
        {
            // The dialog is shown for this application instance with the given message, and its
            // task is returned without being awaited here.
            return ChangePasswordDialog.ShowAsync(this, message);
        }

        protected override bool CanRequestInitialization()
        {
            // Initialization may be requested only while Dialog.OpenDialogs is empty; a single
            // open dialog makes this false.
            return !Dialog.OpenDialogs.Any();
        }
    }
}
