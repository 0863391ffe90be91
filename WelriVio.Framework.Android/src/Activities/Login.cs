/*
 * Login screen driven by LoginFormData: the Connect and Deactivate controls take their text,
 * visibility and enabled state from the form's Proceed and Disconnect commands, and an About item
 * sits in the action bar. OnCreate calls Resolver.BuildUp so that Initialize injects services and
 * creates the form data unless it was restored. A progress dialog is shown while
 * FormData.CanInteract is false, and while it exists both buttons are disabled. OnResume hands
 * over to the app and finishes when a session already exists, and subclasses can change the icon,
 * name, About target and the developer and try-me options.
 */
namespace WelriVio.Framework.UI.Activities
{
    using System.Linq;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Util;
    using Android.Views;
    using AndroidX.Core.Content;
    using WelriVio.Framework.App;
    using WelriVio.Framework.Data;
    using WelriVio.Framework.Services;
    using WelriVio.Framework.UI.Fragments;
    using WelriVio.Localization;
    using WelriVio.UI.Controls;
    using WelriVio.UI.Forms;
    using WelriVio.UI.Helpers;
    using WelriVio.UI.Images;
    using WelriVio.UI.Navigation;
    using WelriVio.UI.Services;
    using WelriVio.Utility;
    using Unity;
    using Android.Widget;
    using Android.Graphics.Drawables;
    using Android.Graphics;

    [Activity]
    public class Login : FormActivity<LoginFormData>
    {
        /// <summary>
        /// Used on Connect to reset the stored location-permission state.
        /// </summary>
        public static readonly ISettings LocationPermissionSettings = AppDataSettings.Current;
        /// <summary>
        /// Bundle key holding FormData.CanInteract, written in OnSaveInstanceState and read in
        /// OnCreate.
        /// </summary>
        private const string LoadingDialogStateName = "LoadingDialog";
        private ITouchApp _touchApp;
        private ISystemNavigator _systemNavigator;
        private IDialogService _dialogService;
        private ProgressDialog _loadingDialog;
        private AppRegistration _appReg;
        private Button _proceedButton;
        private TextView _disconnectView;
        private ActionMenuItem _aboutMenuItem;

        public sealed override bool ShowNavigationMenu => false;

        /// <summary>
        /// Where About leads; null for the system's about screen.
        /// </summary>
        protected virtual WelriVio.UI.Services.NavigationLocation AboutNavigationLocation => null;

        /// <summary>
        /// A drawable resource id; when it is null the logo from the app registration is used
        /// instead.
        /// </summary>
        protected virtual int? AppIcon => null;

        /// <summary>
        /// When null, the registration's name is shown.
        /// </summary>
        protected virtual string AppName => null;

        /// <summary>
        /// Whether a session without a system id (a developer session) may be started.
        /// </summary>
        protected virtual bool AllowDevScaffold => true;

        /// <summary>
        /// Combined in Initialize with the form's flags to set IsTryMeVisible.
        /// </summary>
        protected virtual bool TryMeModeAvailable => true;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // A saved false means the form was busy when the state was saved, so the loading
            // dialog is shown again after recreation.
            if (bundle != null && !bundle.GetBoolean(LoadingDialogStateName))
            {
                _loadingDialog = ProgressDialog.Show(this, Strings.LoadingEllipsis, string.Empty, true);
            }

            // Must run before _appReg and FormData are read below, since Initialize sets both.
            Resolver.BuildUp(this);

            // Disable screenshots if setting has been changed.
            if (!AppDataSettings.Current.GetBoolean("IsScreenshotsEnabled", true))
            {
                // The secure flag blocks screenshots; the setting defaults to true, so this runs
                // only when it has been stored as false.
                Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            }

            SetContentView(Resource.Layout.Login);
            var appIcon = FindViewById<UmaImageView>(Resource.Id.header_icon);

            if (AppIcon.HasValue)
            {
                appIcon.SetBackgroundResource(AppIcon.Value);
            }
            else if (_appReg.AppLogo != null)
            {
                appIcon.Image = _appReg.AppLogo;
            }

            FindViewById<TextView>(Resource.Id.header_app_name).Text = AppName ?? _appReg.Name;
            FindViewById<TextView>(Resource.Id.header_app_version).Text = _appReg.DisplayVersion;
            var internalUse = FindViewById<LinearLayout>(Resource.Id.InternalUseLinearLayout);

            // The orange internal-use banner appears only in developer mode.
            if (FormData.DeveloperMode)
            {
                internalUse.Visibility = ViewStates.Visible;
                internalUse.SetBackgroundColor(UmaColors.WeltadorOrange.ToUIColor());
                FindViewById<UmaImageView>(Resource.Id.MaintenanceIcon).Image = WelriVio.UI.Icons.IconUtils.Maintenance.NewWithColor(UmaColors.White);
                FindViewById<TextView>(Resource.Id.InternalUseTextView).Text = Strings.ForInternalUseOnly;
            }
            else
            {
                internalUse.Visibility = ViewStates.Gone;
            }

            _proceedButton = FindViewById<Button>(Resource.Id.Proceed);
            _proceedButton.Text = Strings.Connect;
            _proceedButton.SetAutomationIdentifier(AutomationIdentifiers.LoginButton);
            _proceedButton.Visibility = ViewStates.Visible;
            _proceedButton.Enabled = true;
            _proceedButton.Click += ProceedButton_Click;
            _proceedButton.SetBackgroundColor(UmaColors.KeyCloakBlue.ToUIColor());
            _disconnectView = FindViewById<TextView>(Resource.Id.Disconnect);
            _disconnectView.Text = Strings.Deactivate;
            _disconnectView.Click += DisconnectView_Click;
            _disconnectView.SetAutomationIdentifier(AutomationIdentifiers.DeactivateButton);
            _aboutMenuItem = new ActionMenuItem(Strings.About)
            {
                ShowAsAction = ShowAsAction.IfRoom,
                Icon = ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_about),
                ShouldTint = true,
                TintColor = Resource.Color.WeltadorWhite,
                OnSelected = AboutMenuItem_OnSelected,
                AutomationIdentifier = AutomationIdentifiers.AboutButton,
            };
            AddActionMenuItem(_aboutMenuItem);
            // OnCanInteractChanged runs whenever the form's CanInteract value changes.
            RegisterOnDataChange<bool>(x => x.CanInteract, OnCanInteractChanged);
            // Syncs the buttons with the form's initial state before the first resume.
            UpdateButtonState();
        }

        /// <summary>
        /// Called by Unity during Resolver.BuildUp; the form data is created only when none was
        /// restored, so restored form state is kept.
        /// </summary>
        [InjectionMethod]
        public void Initialize(ITouchApp app, AppRegistration appReg, ILogger logger, ISettings appSettings, IDialogService dialogService, ISystemNavigator systemNavigator)
        {
            _touchApp = app;
            _appReg = appReg;
            _systemNavigator = systemNavigator;
            _dialogService = dialogService;
            if (!RestoredFormData)
            {
                FormData = new LoginFormData(app, logger, appSettings, dialogService);
            }
            // Try-me is shown only for a non-developer session, when the subclass allows it and
            // the form asks for it.
            FormData.IsTryMeVisible = !FormData.DevScaffold && TryMeModeAvailable && FormData.ShowTryMeButton;
        }

        protected override void OnResume()
        {
            base.OnResume();
            FormData.Disconnect.PropertyChanged += ButtonPropertyChanged;
            FormData.Proceed.PropertyChanged += ButtonPropertyChanged;
            UpdateButtonState();

            // An existing session means login is not needed, so the app is opened and this
            // activity closed.
            if (_touchApp.CurrentSession != null)
            {
                _touchApp.NavigateToApp();
                Finish();
            }
        }

        private void ButtonPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateButtonState();
        }

        /// <summary>
        /// Handlers are detached while paused; OnResume calls UpdateButtonState again to catch up
        /// on changes.
        /// </summary>
        protected override void OnPause()
        {
            FormData.Disconnect.PropertyChanged -= ButtonPropertyChanged;
            FormData.Proceed.PropertyChanged -= ButtonPropertyChanged;
            base.OnPause();
        }

        /// <summary>
        /// Dev-scaffold sessions are refused with an alert when the subclass disallows them;
        /// otherwise the branch depends on the button's current text, which UpdateButtonState
        /// copies from FormData.Proceed.Text.
        /// </summary>
        private async void ProceedButton_Click(object sender, System.EventArgs e)
        {
            if (!AllowDevScaffold && FormData.DevScaffold)
            {
                await _dialogService.Alert(Properties.Resources.SystemID, WelriVio.UI.Properties.Resources.FieldIsRequired);
                return;
            }

            if (_proceedButton.Text.Equals(Strings.Connect))
            {
                // On Connect the location permission is reset to not-yet-given before the
                // connection runs, and the root status is checked after it.
                LocationPermissionSettings.Set("IsLocationPermissionDenied", LocationPermission.LocationPermissionNotYetGiven.ToString());
                await FormData.Proceed.ExecuteAsync();
                await this.CheckAndLogRootStatus();
            }
            else
            {
                await FormData.Proceed.ExecuteAsync();
            }
        }

        private async void DisconnectView_Click(object sender, System.EventArgs e)
        {
            await FormData.Disconnect.ExecuteAsync();
            // Clearing the stored root status drops the Logged marker set by
            // CheckAndLogRootStatus.
            RootDetectionUtil.RootSettings.Set("RootStatus", null);
        }

        private void AboutMenuItem_OnSelected(MenuItem menuItem, IMenuItem platformMenuItem)
        {
            // Uses the subclass's About destination when one is given and a navigation service
            // resolves; otherwise falls back to the system About screen.
            if (AboutNavigationLocation != null && Resolver.TryResolve(out INavigationService navigationService))
            {
                navigationService.NavigateTo<NavigationParameter>(AboutNavigationLocation, null);
            }
            else
            {
                _systemNavigator.NavigateToAboutAsync();
            }
        }

        private void OnCanInteractChanged()
        {
            // Busy shows the loading dialog; once interactive with no session it is dismissed, but
            // only while the activity is still alive; with a session the dialog is left in place.
            if (!FormData.CanInteract)
            {
                _loadingDialog = ProgressDialog.Show(this, Strings.LoadingEllipsis, string.Empty, true);
            }
            else if (_touchApp.CurrentSession == null)
            {
                if (!IsFinishing && !IsDestroyed)
                {
                    _loadingDialog?.Dismiss();
                }

                _loadingDialog?.Dispose();
                _loadingDialog = null;
            }

            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            // Both controls stay disabled while a loading dialog exists, whatever the command
            // says.
            _disconnectView.Enabled = FormData.Disconnect.IsEnabled && _loadingDialog == null;
            _disconnectView.Visibility = FormData.Disconnect.IsVisible ? ViewStates.Visible : ViewStates.Gone;
            _disconnectView.Text = FormData.Disconnect.Text;

            _proceedButton.Enabled = FormData.Proceed.IsEnabled && _loadingDialog == null;
            _proceedButton.Visibility = FormData.Proceed.IsVisible ? ViewStates.Visible : ViewStates.Gone;
            _proceedButton.Text = FormData.Proceed.Text;

            // When Deactivate is fully hidden and disabled, branding profiles are reset and the
            // toolbar redrawn; this needs the theme service, an action bar and a window.
            if (!FormData.Disconnect.IsVisible && !FormData.Disconnect.IsEnabled && _disconnectView.Visibility != ViewStates.Visible &&
                Resolver.TryResolve<IThemeService>(out var themeService) && SupportActionBar != null && Window != null)
            {
                themeService.ResetProfiles();
                RefreshToolbarColors();
            }
        }

        /// <summary>
        /// Logs a rooted-device warning once: after logging, the stored status changes from Rooted
        /// to Logged, and nothing is logged when there is no account.
        /// </summary>
        private async Task CheckAndLogRootStatus()
        {
            var app = _touchApp?.Accounts?.FirstOrDefault();
            var rootStatus = RootDetectionUtil.RootSettings.Get("RootStatus");

            if (app != null)
            {
                if (rootStatus == RootDetectionUtil.RootStatus.Rooted.ToString())
                {
                    await _touchApp.AddClientLog(Strings.RootedMessage, MessageType.Warning.ToString());
                    RootDetectionUtil.RootSettings.Set("RootStatus", RootDetectionUtil.RootStatus.Logged.ToString());
                }
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Stores CanInteract so OnCreate can decide whether to reopen the loading dialog.
            outState.PutBoolean(LoadingDialogStateName, FormData.CanInteract);
            base.OnSaveInstanceState(outState);
        }
    }
}
