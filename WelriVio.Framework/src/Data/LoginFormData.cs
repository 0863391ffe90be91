using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Framework.Properties;
using WelriVio.UI.Controls;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Model;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// The sign-in form: service URL, system, user and password. Connect activates a new account
    /// on the server and logs in to it; once an account is activated the same button logs in to it
    /// offline, and Deactivate removes it from the device.
    /// </summary>
    public class LoginFormData : FormData
    {
        private readonly ITouchApp _app;
        private readonly ILogger _logger;
        private readonly IDialogService _dialogService;
        private TextField _serviceUrlField;
        private TextField _systemIdField;
        private TextField _userNameField;
        private TextField _passwordField;
        private bool _canInteract = true;
        private bool _isTryMeVisible;
        private bool _isConnectVisible;
        private bool _isLoginVisible;

        public LoginFormData(ITouchApp app, ILogger logger, ISettings appSettings, IDialogService dialogService)
        {
            _app = app;
            _logger = logger;
            _dialogService = dialogService;
            Proceed = new ButtonData(ProceedAsync);
            Disconnect = new ButtonData(Deactivate) { Text = WelriVio.Localization.Strings.Deactivate };
            SetupForm();
            LoadAccount();
        }

        public event EventHandler PasswordEnteredChanged;

        public event EventHandler DevScaffoldEnabledChanged;

        public event EventHandler SystemIdEnteredChanged;

        public ButtonData Proceed { get; }

        public ButtonData Disconnect { get; }

        public string ServiceUrl => _serviceUrlField.Value as string;

        public string SystemId => _systemIdField.Value as string;

        public string UserName => _userNameField.Value as string;

        public string Password => _passwordField.Value as string;

        /// <summary>
        /// No system id means a development scaffold, as for <see cref="TouchAppAccount.DevScaffold"/>.
        /// </summary>
        public bool DevScaffold => string.IsNullOrEmpty(SystemId);

        public bool DeveloperMode => _app.DebugBuild;

        public bool ShowTryMeButton => Account == null;

        public bool IsConnected => Account?.IsActivated == true;

        public bool CanInteract
        {
            get => _canInteract;
            private set => SetProperty(ref _canInteract, value);
        }

        public bool IsTryMeVisible
        {
            get => _isTryMeVisible;
            set => SetProperty(ref _isTryMeVisible, value);
        }

        public bool IsConnectVisible
        {
            get => _isConnectVisible;
            set => SetProperty(ref _isConnectVisible, value);
        }

        public bool IsLoginVisible
        {
            get => _isLoginVisible;
            set => SetProperty(ref _isLoginVisible, value);
        }

        private TouchAppAccount Account => _app.Accounts.FirstOrDefault();

        protected override Form OnSetupForm()
        {
            var form = new Form();
            _serviceUrlField = new TextField { Name = Resources.ServerURL, ContentType = ContentType.Url };
            _systemIdField = new TextField { Name = Resources.SystemID };
            _userNameField = new TextField { Name = Resources.Username, IsRequired = true };
            _passwordField = new TextField { Name = Resources.Password, ContentType = ContentType.Password, IsRequired = true };
            _systemIdField.ValueChanged += (s, e) =>
            {
                SystemIdEnteredChanged?.Invoke(this, EventArgs.Empty);
                DevScaffoldEnabledChanged?.Invoke(this, EventArgs.Empty);
            };
            _passwordField.ValueChanged += (s, e) => PasswordEnteredChanged?.Invoke(this, EventArgs.Empty);

            form.AllFields.Add(_serviceUrlField);
            form.AllFields.Add(_systemIdField);
            form.AllFields.Add(_userNameField);
            form.AllFields.Add(_passwordField);
            form.GetLayout("Compact").SetDefaultLayout(new[]
            {
                new[] { _serviceUrlField.Id },
                new[] { _systemIdField.Id },
                new[] { _userNameField.Id },
                new[] { _passwordField.Id },
            });
            form.GetLayout("Regular").SetDefaultLayout(new[]
            {
                new[] { _serviceUrlField.Id, _systemIdField.Id },
                new[] { _userNameField.Id, _passwordField.Id },
            });
            return form;
        }

        /// <summary>
        /// Activates the account described by the form on the server, then logs in to it. An
        /// account left from a failed activation is replaced, so the device keeps one account.
        /// Without a password the system's identity provider signs the user in (OpenID): the
        /// platform's authenticator gives the tokens, which the app activates the account with
        /// (on a platform whose authenticator hands them on itself, it gives none).
        /// </summary>
        public Task Connect()
        {
            return RunAsync(async () =>
            {
                var account = Account;
                if (account != null && !account.IsActivated)
                    await _app.RemoveAccount(account);
                if (!string.IsNullOrEmpty(Password) || DevScaffold)
                {
                    await _app.ActivateNewAccount(ServiceUrl, SystemId, UserName, Password);
                    return;
                }

                var identityProvider = new IdentityProvider(await _app.GetIdentityProviderInformation(ServiceUrl, SystemId, DevScaffold))
                {
                    ClientId = Resolver.Resolve<App.AppRegistration>().AppName,
                };
                // The provider's information says whether the device keeps an offline PIN, unless the
                // app turns PINs off.
                if (_app.DisablePinCode)
                    identityProvider.PinAuthentication = false;
                var tokens = await PlatformServices.OpenIdAuthenticator.AuthenticateAndGetAccessToken(identityProvider, UserName);
                if (tokens != null)
                    await _app.HandlePostOpenIdAuthentication(tokens, SystemId, ServiceUrl, identityProvider);
            });
        }

        /// <summary>
        /// Logs in to the activated account with the password (the PIN of an OpenID account);
        /// without one, connects first.
        /// </summary>
        public Task Login()
        {
            var account = Account;
            if (account == null || !account.IsActivated)
                return Connect();

            if (!string.IsNullOrEmpty(account.IdentityProvider?.Ipi))
            {
                // The stored provider is rebuilt from its information alone; the account keeps
                // whether it was activated with a PIN.
                account.IdentityProvider.PinAuthentication = account.PinAuthentication;
                return RunAsync(() => _app.LoginOpenId(account, Password, null, account.IdentityProvider));
            }
            return RunAsync(() => _app.Login(account, Password));
        }

        public Task TryMe()
        {
            return RunAsync(() => _app.LoginDemoMode());
        }

        /// <summary>
        /// Removes the account and its database from the device.
        /// </summary>
        public Task Deactivate()
        {
            var account = Account;
            if (account == null)
                return Task.CompletedTask;

            return RunAsync(() => _app.RemoveAccount(account));
        }

        private Task ProceedAsync()
        {
            return IsConnected ? Login() : Connect();
        }

        private async Task RunAsync(Func<Task> action)
        {
            if (!CanInteract)
                return;

            CanInteract = false;
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                _logger?.HandleException(ExceptionType.Handled, ex);
                await _dialogService.Alert(Resources.LoginError, ex.Message);
            }
            finally
            {
                LoadAccount();
                CanInteract = true;
            }
        }

        private void LoadAccount()
        {
            var account = Account;
            if (account != null)
            {
                _serviceUrlField.Value = account.ServiceUrl;
                _systemIdField.Value = account.SystemId;
                _userNameField.Value = account.UserName;
            }

            _serviceUrlField.IsReadOnly = _systemIdField.IsReadOnly = _userNameField.IsReadOnly = IsConnected;
            Proceed.Text = IsConnected ? WelriVio.Localization.Strings.Login : Resources.Connect;
            Disconnect.IsVisible = Disconnect.IsEnabled = account != null;
            OnPropertyChanged(nameof(IsConnected));
        }
    }
}
