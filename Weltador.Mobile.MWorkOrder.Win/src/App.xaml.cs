/*
 * Startup and lifetime of the Windows app. The constructor creates the Unity container and local
 * settings, and hooks exception and binding-failure logging. OnLaunched initializes platform
 * services, awaits SetupLogging, builds the root frame inside an AppContainer, and then calls
 * Begin. Begin registers the loggers, database controller, settings and navigation service,
 * resolves IMWOApplication and shows the login page. Begin must run after SetupLogging and after
 * the frame is created, because it registers the loggers and wraps _rootFrame. Protocol
 * activations pass their URI to the OpenId authenticator, and RequestDeactivate removes accounts
 * before returning to login.
 */
using System;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Unity;
using Unity.Lifetime;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Win.Controllers;
using WelriVio.Data;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using WelriVio.Framework;
using WelriVio.Framework.Services;
using WelriVio.UI.Controls;
using System.Runtime.InteropServices.WindowsRuntime;
using WelriVio.UI.Diagnostics;
using WelriVio.Utility;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Popups;


namespace Weltador.Mobile.MWorkOrder.Win
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public sealed partial class App : Application, IDisposable
    {
        /// <summary>
        /// Name of the local settings container passed to ApplicationDataSettings.
        /// </summary>
        private const string UmaLocalSettingsContainerName = "Uma";

        /// <summary>
        /// Owned by the App and released in Dispose.
        /// </summary>
        private readonly IUnityContainer _container;
        private readonly ISettings _appSettings;

        /// <summary>
        /// One controller instance, registered in Begin under its own type, IDatabaseController and
        /// IDataContextProvider.
        /// </summary>
        private IAppDatabaseController _dbController;
        private IMWOApplication _app;

        private WelriVio.UI.Navigation.INavigationService _navigationService;
        private ILogger _logger;
        private ILoggerManager _loggerManager;
        private IPerfLogger _perfLogger;

        /// <summary>
        /// Created only when DevConfig.ShowDebugDisplay is set, in which case it becomes both
        /// _logger and _perfLogger.
        /// </summary>
        private DebugDisplay _debugDisplay;
        private Frame _rootFrame;
        private string _strVersion;


        /// <summary>
        /// Initializes the singleton instance of the <see cref="App"/> class.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            _container = new UnityContainer();
            _appSettings = new ApplicationDataSettings(UmaLocalSettingsContainerName);


            // Both handlers write through _logger, which is assigned only in SetupLogging during
            // OnLaunched.
            this.UnhandledException += App_UnhandledException;
            DebugSettings.BindingFailed += DebugSettings_BindingFailed;


            this.InitializeComponent();
            this.Suspending += OnSuspending;
            
        }


        protected override void OnActivated(IActivatedEventArgs args)
        {
            // Protocol activation carries the OpenId sign-in callback, and its full URI string
            // goes to HandlePostAuth.
            if (args.Kind == ActivationKind.Protocol)
            {
                var activation = args as ProtocolActivatedEventArgs;
                var callback = activation.Uri.ToString();
                var authenticator = PlatformServices.OpenIdAuthenticator as WindowsOpenId;
                // If the platform authenticator is not a WindowsOpenId, the callback is ignored.
                if (authenticator != null)
                    authenticator.HandlePostAuth(callback);
            }
        }

        private void Begin()
        {
            // Uses the loggers created by SetupLogging, so OnLaunched awaits that first.
            _dbController = new AppDatabaseController(_logger, new Localisation.LocalisedStrings());
            // Registering the same instance under several interfaces makes every resolution share
            // one controller.
            _container.RegisterInstance(_dbController);
            _container.RegisterInstance<IDatabaseController>(_dbController);
            _container.RegisterInstance<IDataContextProvider>(_dbController);
            _container.RegisterInstance(_logger);
            _container.RegisterInstance(_perfLogger);
            _container.RegisterInstance(_loggerManager);

            _container.RegisterInstance(_appSettings);
            _container.RegisterInstance<WelriVio.Framework.App.AppRegistration>(new MWOAppRegistration());
            // ContainerControlledLifetimeManager gives one LocalStorage per container.
            _container.RegisterType<ILocalStorage, LocalStorage>(new ContainerControlledLifetimeManager());

            // Wraps the frame created in OnLaunched, so navigation drives what the window shows.
            _navigationService = new WelriVio.UI.Navigation.NavigationService(_rootFrame);
            _container.RegisterInstance(_navigationService);
            // Registered as a per-container singleton, so later resolves, such as in
            // RequestDeactivate, return this same object.
            _container.RegisterType<IMWOApplication, MWOApplication>(new ContainerControlledLifetimeManager());

            // Resolved only after all its dependencies are registered above.
            _app = _container.Resolve<IMWOApplication>();
            Resolver.Handler = _app;
            _navigationService.Navigate(typeof(Views.LoginPage), null);
        }

        private async Task SetupLogging()
        {
            var folder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(
                "Logs", CreationCollisionOption.OpenIfExists);
                
            // The maximum size is 1024 * 1024 = 1,048,576; the other arguments are passed as
            // given.
            var RotatingLogger = RotatingFileDisplayLogger.Create(folder, "Log", 1024 * 1024, 10, 100);

            _loggerManager = LoggerManager.Instance;
            // Only the rotating file logger is added to the manager; the debug display is not.
            _loggerManager.AddLogger(RotatingLogger);
            // Performance logging does nothing unless the debug display replaces it below.
            _perfLogger = new NullPerfLogger();
            _logger = RotatingLogger;
            if (Weltador.Mobile.MWorkOrder.Data.DevConfig.ShowDebugDisplay)
            {
                // The display wraps the rotating logger, so messages sent to it are routed through
                // the display and the file logger it wraps.
                _debugDisplay = new DebugDisplay(RotatingLogger);
                _logger = _debugDisplay;
                _perfLogger = _debugDisplay;
            }

            var versionInfo = Windows.ApplicationModel.Package.Current.Id.Version;
            string name = $"{versionInfo.Major}.{versionInfo.Minor}.{versionInfo.Build}.{versionInfo.Revision}";
            _strVersion = name;
            _logger.Information($"Application Started: {name}");

        }
        
        private void ColorTitleBar()
        {
            // If the resource is not a SolidColorBrush, the title bar keeps its default colours.
            var brush = Application.Current.Resources["WeltadorPurpleBrush"] as Windows.UI.Xaml.Media.SolidColorBrush;
            if (brush != null)
            {
                Color windowsPurple = brush.Color;

                var appView = Windows.UI.ViewManagement.ApplicationView.GetForCurrentView();
                // All six background colours are set alike, so the bar and its caption buttons
                // match in the active, inactive, hover and pressed states.
                appView.TitleBar.BackgroundColor = windowsPurple;
                appView.TitleBar.InactiveBackgroundColor = windowsPurple;
                appView.TitleBar.ButtonBackgroundColor = windowsPurple;
                appView.TitleBar.ButtonHoverBackgroundColor = windowsPurple;
                appView.TitleBar.ButtonPressedBackgroundColor = windowsPurple;
                appView.TitleBar.ButtonInactiveBackgroundColor = windowsPurple;
            }
        }

        /// <summary>
        /// Invoked when the application is launched normally by the end user.  Other entry points
        /// will be used such as when the application is launched to open a specific file.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        protected override async void OnLaunched(LaunchActivatedEventArgs args)
        {
            // A relaunch while already running returns early, so services are not registered twice
            // and the login page is not shown again.
            if (args.PreviousExecutionState == ApplicationExecutionState.Running)
                return;

            // Clearing the override makes the app follow the system language list, whose first
            // entry then becomes the frame's Language.
            if(Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride != string.Empty)
                Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride = string.Empty;

            // A failure in PlatformServicesWin.Initialize is swallowed, and launch continues.
            try
            {
                PlatformServicesWin.Initialize();
            }
            catch (Exception)
            {
            }

            // Must finish before Begin, which registers the loggers created here.
            await SetupLogging();

            // Create a Frame to act as the navigation context and navigate to the first page
            if (Window.Current.Content == null)
            {
                // Holds the frame and, when enabled, the debug display layered above it.
                var container = new AppContainer();
                _rootFrame = new Frame { Language = Windows.Globalization.ApplicationLanguages.Languages[0] };
                _rootFrame.NavigationFailed += OnNavigationFailed;
                SystemNavigationManager.GetForCurrentView().AppViewBackButtonVisibility =
                    AppViewBackButtonVisibility.Visible;
                // Keeps the back button in step with the frame's history after each navigation.
                _rootFrame.Navigated += RootFrame_OnNavigated;

                container.Children.Add(_rootFrame);

                // The debug display overlays the frame when the development setting turns it on.
                if (_debugDisplay != null)
                    container.Children.Add(_debugDisplay);

                // Recomputes the visibility set above; a new frame has no history, so the button
                // collapses.
                SystemNavigationManager.GetForCurrentView().AppViewBackButtonVisibility =
                    _rootFrame.CanGoBack ? AppViewBackButtonVisibility.Visible : AppViewBackButtonVisibility.Collapsed;

                // Place the frame in the current Window
                Window.Current.Content = container;
            }

            // Runs even when the window already had content.
            Begin();

            Window.Current.Activate();
            // Runs after activation, once the current view exists.
            ColorTitleBar();
        }

        private void RootFrame_OnNavigated(object sender, NavigationEventArgs e)
        {
            // Shows the system back button only when the frame has a page to go back to.
            SystemNavigationManager.GetForCurrentView().AppViewBackButtonVisibility = ((Frame)sender).CanGoBack ? AppViewBackButtonVisibility.Visible : AppViewBackButtonVisibility.Collapsed;
        }

        /// <summary>
        /// Invoked when Navigation to a certain page fails
        /// </summary>
        /// <param name="sender">The Frame which failed navigation</param>
        /// <param name="e">Details about the navigation failure</param>
        private void OnNavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Turns a navigation failure into an exception that names the requested page type.
            throw new Exception("Failed to load Page " + e.SourcePageType.FullName);
        }

        /// <summary>
        /// Invoked when application execution is being suspended.  Application state is saved
        /// without knowing whether the application will be terminated or resumed with the contents
        /// of memory still intact.
        /// </summary>
        /// <param name="sender">The source of the suspend request.</param>
        /// <param name="e">Details about the suspend request.</param>
        void OnSuspending(object sender, SuspendingEventArgs e)
        {
            // The deferral is completed at once, so nothing is saved before suspension.
            var deferral = e.SuspendingOperation.GetDeferral();

            deferral.Complete();
        }

        void DebugSettings_BindingFailed(object sender, BindingFailedEventArgs e)
        {
            // Writes each XAML binding failure message to the error log.
            _logger.Error(e.Message);
        }

        void App_UnhandledException(object sender, Windows.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            _logger.HandleException(ExceptionType.Unhandled, e.Exception, true);
        }

        /// <summary>
        /// Shows a Yes/No dialog; only Yes removes the accounts and returns to the login page.
        /// </summary>
        private async Task RequestDeactivate()
        {
            var msg = new MessageDialog(Localisation.Properties.Resources.DoDeactivate, Localisation.Properties.Resources.Deactivate);

            var acceptCommand = new UICommand(Localisation.Properties.Resources.Yes);
            var cancelCommand = new UICommand(Localisation.Properties.Resources.No);

            msg.Commands.Add(acceptCommand);
            msg.Commands.Add(cancelCommand);

            var command = await msg.ShowAsync();

            // Passes a new random int as the login page's navigation parameter.
            Random randNum = new Random();

            if (command == acceptCommand)
            {
                // Returns the singleton registered in Begin, the same object as _app.
                var sessionController = (IMWOApplication)_container.Resolve(typeof(IMWOApplication));
                await DeactivateAccounts(sessionController);
                _navigationService.Navigate(typeof(Views.LoginPage), randNum.Next());
            }
        }

        /// <summary>
        /// Removes accounts one at a time. The first exception ends the loop and is swallowed, so
        /// later accounts remain, and the caller still navigates to login.
        /// </summary>
        private async Task DeactivateAccounts(IMWOApplication sessionController)
        {
            // While there are currently accounts need to remove each one
            try
            {
                foreach (var acc in sessionController.Accounts)
                {
                    await sessionController.RemoveAccount(acc);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            // Disposing the container ends the container-controlled singletons it created.
            _container.Dispose();
        }
    }
}
