/*
 * Manages the device's accounts and their sign-in for a touch app. It keeps the account list in
 * settings, activates an account against the server (by password or OpenID with an optional PIN)
 * and creates the account's local database. It then logs into that database and starts a session
 * with a live comms object, whose breakage or sync events lead to alerts, reinitialization or
 * logout. The usual order is CreateTouchAppAccount, Activate, Login or LoginOpenId, then
 * CreateTouchAppsCommsWithTfa, LoginOffline and StartSessionAsync, after which the session
 * container gets the framework services and the server metadata loads in the background. The
 * identity provider, cached OpenID and TFA records, saved database id and session comms are shared
 * fields that these steps read and write in turn.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Cloud.Client;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Exceptions;
using WelriVio.Data;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.Services;
using WelriVio.Services.Comm.TouchApps;
using WelriVio.UI;
using WelriVio.UI.Services;
using WelriVio.Utility;
using static WelriVio.Utility.PlatformServices;
using Unity;
using Prism;
using WelriVio.Framework.Properties;
using WelriVio.Services.Sync;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Online;
using WelriVio.Services.Attachments.Documents;
using WelriVio.Services.Attachments.Media;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.Services;
using WelriVio.Framework.UI.Assistants;
using WelriVio.Metadata;
using WelriVio.UI.Navigation;
using Prism.Events;
using Unity.Injection;
using Unity.Lifetime;

namespace WelriVio.Framework
{
    /// <summary>
    /// Abstract base: a subclass supplies the comms object, the change-password dialog and the
    /// OpenID redirect URI, while this class owns accounts, database login and session wiring.
    /// </summary>
    [CLSCompliant(false)]
    public abstract class TouchApp : UmaApp, ITouchApp, IResolver
    {
        #region Fields
        /// <summary>
        /// Account ids live as one comma-separated string under the "Ids" key of this settings
        /// subgroup; each account's own settings sit in a further subgroup named by its id.
        /// </summary>
        private const string AccountsSettingsGroup = "Accounts";
        private const string AccountIdsSettingsName = "Ids";
        private const string UserNameSettingName = "UserName";
        /// <summary>
        /// Used as the database password when a dev-scaffold account is activated, and for OpenID
        /// accounts whose provider does not use PIN authentication.
        /// </summary>
        public const string HASH_PASSWORD = "<DATABASE_PASSWORD_PLACEHOLDER>";
        /// <summary>
        /// The demo database uses id 0; GetNextAccountId hands out account ids starting at 1.
        /// </summary>
        protected const int DemoDatabaseId = 0;

        private readonly ISettings _appSettings;
        private readonly ISettings _accountSettings;
        private readonly IDatabaseController _db;
        /// <summary>
        /// Comms of the running session: set at the end of Login or LoginOpenId, disposed and
        /// cleared in OnSessionEnded, so it is null outside a session.
        /// </summary>
        private TouchAppsCommsBase _comms;
        /// <summary>
        /// TFA registry kept in memory when no data context was available to store it; Login and
        /// LoginOpenId hand it back to the database once it is open.
        /// </summary>
        private TfaRegistryData _tfaRegistryData;
        /// <summary>
        /// Last OpenID record read by GetOpenIdData, or held here by SaveOpenIdDataToDatabase and
        /// SaveRefreshToken; LoginOpenId and CreateTouchAppsCommsWithTfa take tokens from it.
        /// </summary>
        private OpenIdData _openIdData;
        /// <summary>
        /// One provider shared across activation, login and logout; its RefreshTokenExpired flag
        /// decides whether a sign-in is a re-login of an existing account.
        /// </summary>
        private IdentityProvider _identityProvider;
        /// <summary>
        /// Set by IsPinCodeValid; once it has a value, Login opens that database id instead of the
        /// account's own.
        /// </summary>
        private int? _savedDbId;
        #endregion

        #region Constructor

        protected abstract Task<ChangePasswordDialogResult> ShowChangePasswordDialogAsync(string message);
        /// <summary>
        /// Receives the account's dev-scaffold flag; CreateTouchAppsCommsWithTfa wraps this with
        /// the stored TFA registry and tokens.
        /// </summary>
        protected abstract TouchAppsCommsBase CreateTouchAppsComms(bool? devScaffold);
        public abstract string RedirectUri { get; }

        /// <summary>
        /// Wraps a single logger into the shared logger manager and continues with the main
        /// constructor.
        /// </summary>
        protected TouchApp(IUnityContainer container, IDatabaseController db, ILogger logger, ISettings appSettings) :
           this(container, db, GetDefaultLoggerManager(logger), appSettings)
        {
        }

        private static ILoggerManager2 GetDefaultLoggerManager(ILogger logger)
        {
            var loggerManager = WelriVio.Utility.LoggerManager.Instance;
            // The logger is only added when it is not already the manager's logger, so building
            // several apps with one logger does not add it twice.
            if (loggerManager.Logger != logger)
                loggerManager.AddLogger(logger);
            return loggerManager;
        }

        /// <summary>
        /// In-memory account list; its ids are written back to settings whenever an account is
        /// added or removed.
        /// </summary>
        List<TouchAppAccount> _accounts = new List<TouchAppAccount>();

        /// <summary>
        /// The app registers itself as ITouchApp before loading accounts, so anything resolving
        /// ITouchApp from this container gets this instance.
        /// </summary>
        protected TouchApp(IUnityContainer container, IDatabaseController db, ILoggerManager2 loggerManager, ISettings appSettings) :
           base(container, loggerManager)
        {
            _db = db;
            this._appSettings = appSettings;
            _accountSettings = appSettings.GetSubGroup(AccountsSettingsGroup);

            container.RegisterInstance((ITouchApp)this);

            // Reads the saved accounts at construction; an unreadable id is logged and skipped,
            // not thrown.
            LoadAccounts();
        }

        #endregion

        #region Comms

        /// <summary>
        /// Null outside a session; see the field.
        /// </summary>
        public TouchAppsCommsBase Comms { get { return _comms; } }

        #endregion

        #region Session

        /// <summary>
        /// Beside the app's own services, the session gets the framework's: the attachments of
        /// records when the app's database holds the framework's tables, and, with the server, the
        /// metadata client (the server's metadata, its online data, commands and assistants).
        /// </summary>
        protected override void OnRegisterInitializedDependencies(IUnityContainer initializedContainer)
        {
            base.OnRegisterInitializedDependencies(initializedContainer);

            // perfLogger stays null when none is registered; the handlers below take it as it is.
            this.TryResolve(out IPerfLogger perfLogger);
            var fwDb = _db as AppData.Model.IDataContextProvider;
            // Attachment handlers are only registered when the database exposes the framework's
            // data context, a context can be created now and local storage is registered.
            if (fwDb?.CreateDataContext() != null && this.TryResolve(out ILocalStorage localStorage))
            {
                initializedContainer.RegisterInstance(fwDb);
                // Both handlers are bound to the current account's id, which Login and LoginOpenId
                // assign before they call StartSessionAsync.
                initializedContainer.RegisterInstance<IDocumentHandler>(new DocumentHandler(fwDb, Logger, perfLogger, localStorage, CurrentAccount.AccountId));
                initializedContainer.RegisterInstance<IMediaHandler>(new MediaHandler(fwDb, Logger, perfLogger, localStorage, CurrentAccount.AccountId));
            }

            // A session without comms (as in demo mode) gets none of the server-backed services
            // below.
            if (_comms == null)
                return;

            // One connection over the session comms is shared by the online data handler here and
            // the attachment comms built in LoadMetadataAsync.
            var connection = new WeltadorConnection(_comms);
            initializedContainer.RegisterType<IExpressionRunner, ExpressionRunner>(new ContainerControlledLifetimeManager(), new InjectionConstructor(Logger));
            // The factory resolves IMetadata only when the handler is first resolved; IMetadata is
            // registered later by LoadMetadataAsync, so this handler and the command executor must
            // not be resolved before it arrives.
            initializedContainer.RegisterFactory<IOnlineDataHandler>(c => new OnlineDataHandler(connection, perfLogger, Logger, c.Resolve<IMetadata>(), null, c.Resolve<IEventAggregator>()),
                new ContainerControlledLifetimeManager());
            initializedContainer.RegisterType<AppData.IDataHandler, AppData.DataHandler>(new ContainerControlledLifetimeManager());
            // Navigator, dialog, toast and assistant services are passed as null when the
            // container has none, rather than failing the resolve.
            initializedContainer.RegisterFactory<ICommandExecutor>(c => new CommandExecutor(Logger, c.Resolve<IExpressionRunner>(), c.Resolve<IMetadata>(), c.Resolve<AppData.IDataHandler>(),
                this, Optional<INavigator>(), Optional<IDialogService>(), Optional<IToastService>(), Optional<IAssistantDialogService>()), new ContainerControlledLifetimeManager());
            // Not awaited: the method returns while the metadata download is still running.
            LoadMetadataAsync(initializedContainer, connection);
        }

        /// <summary>
        /// TryResolve wrapper that yields null instead of failing when T is not registered.
        /// </summary>
        private T Optional<T>() where T : class => this.TryResolve(out T result) ? result : null;

        /// <summary>
        /// The server's metadata of the app (MetaData), registered once it has come; then the
        /// files of the records' documents and media start to go both ways, and a push command
        /// that waited for the metadata runs.
        /// </summary>
        private async void LoadMetadataAsync(IUnityContainer initializedContainer, IWeltadorConnection connection)
        {
            try
            {
                // The request names the app and the device, the device id formatted with the
                // invariant culture.
                var resource = new MetadataResource { AppName = _comms.ClientInfo.AppName, DeviceId = _comms.DeviceId.ToString(CultureInfo.InvariantCulture) };
                // No reply, a reply of another resource type or empty contents end the method
                // quietly: IMetadata then stays unregistered and no attachment sync or push
                // command runs.
                if (!(await _comms.DownloadCustomResourceAsync(resource, 0, 0) is MetadataResource reply) || string.IsNullOrEmpty(reply.Contents))
                    return;

                // The server's metadata blob is joined with the local database's meta model.
                var metadata = ClientMetadata.CreateWithMetaModel(Logger, MetadataBlob.FromJson(reply.Contents), _db.GetMetaModel());
                initializedContainer.RegisterInstance<IMetadata>(metadata);
                // Attachment sync only runs when OnRegisterInitializedDependencies registered the
                // document and media handlers.
                if (initializedContainer.IsRegistered<IDocumentHandler>())
                {
                    var events = initializedContainer.Resolve<IEventAggregator>();
                    var fwDb = initializedContainer.Resolve<AppData.Model.IDataContextProvider>();
                    var comms = new AttachmentComms(connection);
                    var settings = Optional<ISettings>();
                    var documents = new DocumentSyncService(fwDb, events, initializedContainer.Resolve<IDocumentHandler>(), Logger, comms, metadata, LoggerManager.Insights, settings);
                    var media = new MediaSyncService(events, Logger, fwDb, initializedContainer.Resolve<IMediaHandler>(), comms, LoggerManager.Insights, settings);
                    initializedContainer.RegisterInstance(documents);
                    initializedContainer.RegisterInstance(media);
                    // Both services are started before the first sync request is made.
                    await documents.StartAsync();
                    await media.StartAsync();
                    documents.RequestSync();
                    media.RequestSync();
                }

                await PushNotificationServiceBase.DoPushCommandAsync();
            }
            catch (Exception ex)
            {
                // The method is async void, so failures are caught and logged as recoverable here;
                // nothing awaits it to see them.
                Logger.HandleException(ExceptionType.Recoverable, ex);
            }
        }

        /// <summary>
        /// Base teardown runs first; then the account is cleared, the session comms disposed and
        /// the database disconnected, leaving the app ready for a new login.
        /// </summary>
        protected override void OnSessionEnded()
        {
            base.OnSessionEnded();

            CurrentAccount = null;

            if (_comms != null)
            {
                _comms.Dispose();
                _comms = null;
            }

            _db.Disconnect();
        }

        /// <summary>
        /// Runs on the UI context, posted from TouchAppsComms_IsValidChanged. An inactive account
        /// or unaccepted terms gives an alert and logout; a reinitialization demand goes to
        /// InitializationRequired; a token refresh error gives an alert, marks the refresh token
        /// expired and logs out.
        /// </summary>
        protected virtual async void OnCommsBroken(BrokenCause cause)
        {
            if ((CurrentAccount != null && !CurrentAccount.IsActivated) || (cause.Reason == BrokenReason.TermsNotClarified))
            {
                IDialogService dialogService;
                CurrentSession.TryResolve(out dialogService);
                if (dialogService != null)
                {
                    // The exception's text is shown, except for unaccepted terms, which get the
                    // reactivation message instead.
                    var messageText = cause.Exception.Message;
                    if (cause.Reason == BrokenReason.TermsNotClarified)
                        messageText = WelriVio.UI.Properties.Resources.PleaseReactivate;
                    await dialogService.Alert(WelriVio.UI.Properties.Resources.DeviceDeactivated, messageText);
                }

                await LogoutAsync();
            }
            else if (cause.Reason == BrokenReason.ReinitializationRequired)
            {
                InitializationRequired(true);
            }
            else if (cause.Reason == BrokenReason.tokenRefreshError)
            {
                if (cause.Exception != null)
                {
                    string message = cause.Exception.Message;
                }

                IDialogService dialogService;
                CurrentSession.TryResolve(out dialogService);
                if (dialogService != null)
                    await dialogService.Alert(Properties.Resources.SessionExpired, Properties.Resources.OpenIDReloginMessage);
                ((IdentityProvider)_identityProvider).RefreshTokenExpired = true;
                await LogoutAsync();
            }
        }

        /// <summary>
        /// Hook consulted only for recommended reinitialization; broken comms ask the user
        /// regardless.
        /// </summary>
        protected virtual bool CanRequestInitialization()
        {
            return true;
        }

        /// <summary>
        /// The syncService variable stays null when no sync service is registered; the later null
        /// checks rely on that.
        /// </summary>
        private async void InitializationRequired(bool commsBroken)
        {
            SyncService syncService;
            // A reinitialization already running is not interrupted or asked about again.
            if (CurrentSession.TryResolve(out syncService) && syncService.IsInitializing)
                return;

            if (!commsBroken && !CanRequestInitialization())
                return;

            IDialogService dialogService;
            CurrentSession.TryResolve(out dialogService);
            // Without a dialog service the device reinitializes without asking.
            bool reinitialize = true;
            if (dialogService != null)
            {
                // With broken comms the user picks between Logout (index 0) and Reinitialize
                // (index 1); only index 1 counts as yes.
                if (commsBroken)
                    reinitialize = await dialogService.ShowAsync(WelriVio.UI.Properties.Resources.DeviceMustBeReinitialized,
                        null, new[] { WelriVio.UI.Properties.Resources.Logout, WelriVio.UI.Properties.Resources.Reinitialize }) == 1;
                else
                    reinitialize = await dialogService.Confirm(WelriVio.UI.Properties.Resources.DeviceMustBeReinitialized, null, WelriVio.UI.Properties.Resources.Reinitialize);
            }

            if (reinitialize)
            {
                // The broken connection is repaired before the sync service is asked to
                // reinitialize.
                if (commsBroken && Comms != null)
                    Comms.FixConnection();
                if (syncService != null)
                    syncService.RequestInitialization(!commsBroken);
            }
            else if (commsBroken)
            {
                if (syncService != null)
                    syncService.IsSyncEnabled = false;
                ISyncDataHandler h;
                if (CurrentSession.TryResolve(out h))
                    h.UpdateInitializeStatus(WelriVio.Data.Sync.InitializeStatus.Cancel);
                await LogoutAsync();
            }
        }

        protected override void OnSyncEvent(SyncService syncService, SyncEventArgs e)
        {
            base.OnSyncEvent(syncService, e);
            // Only ReinitializeRecommended is handled here, and always as the non-broken case.
            if (e.EventType == SyncEventType.ReinitializeRecommended)
                InitializationRequired(false);
        }
        #endregion

        #region Accounts

        /// <summary>
        /// Returns an array copy, so callers cannot change the app's list.
        /// </summary>
        public IEnumerable<TouchAppAccount> Accounts { get { return _accounts.ToArray(); } }

        public TouchAppAccount CurrentAccount { get; private set; }

        private void LoadAccounts()
        {
            _accounts.Clear();
            // Empty entries are dropped, so a stored "1,,3" gives ids 1 and 3; an empty setting
            // gives no accounts.
            var ids = _accountSettings.Get(AccountIdsSettingsName, string.Empty)
               .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var str in ids)
            {
                try
                {
                    var settings = _accountSettings.GetSubGroup(str);
                    var accountId = int.Parse(str, CultureInfo.InvariantCulture);
                    // Whether the account's database exists is asked of the database controller at
                    // load time.
                    var account = new TouchAppAccount(_db.DoesDatabaseExist(accountId), settings);
                    _accounts.Add(account);
                }
                catch (Exception ex)
                {
                    // A non-numeric id or a failing account is logged and skipped; the others
                    // still load.
                    Logger.HandleException(ExceptionType.Failure, ex);
                }
            }
        }
        /// <summary>
        /// Builds a comms object, fills in the stored TFA registry and hooks its change events; for
        /// a current non-dev-scaffold account with a provider, it also hands over the stored OpenID
        /// tokens. Callers use it briefly in a using block or keep it as the session comms.
        /// </summary>
        protected virtual async Task<TouchAppsCommsBase> CreateTouchAppsCommsWithTfa(bool? devScaffold)
        {
            TouchAppsCommsBase comms = this.CreateTouchAppsComms(devScaffold);

            TfaRegistryData tfaRegistryData = null;
            await Task.Run(() =>
            {
                var context = _db.CreateDataContext();
                // Without a data context (no database logged in) no registry is read and the comms
                // starts without one.
                tfaRegistryData = context?.TfaRegistriesData.FirstOrDefault();
                if (tfaRegistryData != null)
                {
                    comms.TfaRegistry = new TfaRegistry()
                    {
                        Digits = tfaRegistryData.Digits,
                        Hash = tfaRegistryData.Hash,
                        Secret = tfaRegistryData.Secret,
                        Pin = tfaRegistryData.Pin,
                        Step = tfaRegistryData.Step,
                    };
                }

                // Every comms built here, short-lived ones included, saves TFA registry changes
                // and refreshed tokens through these handlers.
                comms.TfaRegistryChanged += TfaRegistryChanged;
                comms.TokensRefreshed += SaveRefreshToken;
            });


            // Only an explicit false passes this test; a null dev-scaffold flag skips the token
            // hand-over.
            if (CurrentAccount != null && devScaffold == false && _identityProvider != null)
            {
                await GetOpenIdData(CurrentAccount.UserName);
                _identityProvider.RefreshToken = _openIdData.RefreshToken;
                _identityProvider.IdToken = _openIdData.IdToken;
                comms.IdentityProvider = _identityProvider;
            }

            return comms;
        }

        /// <summary>
        /// Highest existing id plus one, or 1 when there are none: ids 1 and 4 give 5, so a removed
        /// lower id is not reused.
        /// </summary>
        private int GetNextAccountId()
        {
            if (!_accounts.Any()) return 1;
            return _accounts.Max(x => x.AccountId) + 1;
        }

        public async Task<TouchAppAccount> ActivateNewAccount(string serviceUrl, string systemId, string userName, string password)
        {

            // A blank password is rejected before any account is created or saved.
            if (string.IsNullOrEmpty(password?.Trim()))
            {
                throw new InvalidOperationException(Properties.Resources.InvalidUsernameOrPassword);
            }
            // CreateTouchAppAccount already adds and saves the account before Activate runs.
            var account = CreateTouchAppAccount(serviceUrl, systemId);
            account.UserName = userName;
            if (account.DevScaffold)
            {
                // Dev-scaffold accounts use the fixed database password in place of what was
                // typed.
                password = HASH_PASSWORD;
            }
            await Activate(account, password);
            return account;
        }

        /// <summary>
        /// Refuses while a session runs. The new account gets the next id and its own settings
        /// subgroup; a given identity provider becomes the app's provider too, and the updated id
        /// list is saved at once.
        /// </summary>
        public TouchAppAccount CreateTouchAppAccount(string serviceUrl, string systemId, IdentityProvider identityProvider = null)
        {
            if (CurrentSession != null)
                throw new InvalidOperationException(Properties.Resources.CannotLoginWhileASessionIsStillActive);

            if (string.IsNullOrEmpty(serviceUrl))
                serviceUrl = "https://cloud.example:8080";
            var account = new TouchAppAccount(GetNextAccountId(), serviceUrl, systemId);
            var settings = _accountSettings.GetSubGroup(account.AccountId.ToString(CultureInfo.InvariantCulture));
            account.SetSettings(settings);

            if (identityProvider != null)
            {
                _identityProvider = identityProvider;
                account.IdentityProvider = identityProvider;
                account.PinAuthentication = identityProvider.PinAuthentication;
            }

            _accounts.Add(account);
            // For accounts 1 and 2 the saved value is "1,2".
            var ids = string.Join(",", _accounts.Select(x => x.AccountId.ToString(CultureInfo.InvariantCulture)));
            _accountSettings.Set(AccountIdsSettingsName, ids);
            return account;
        }

        /// <summary>
        /// Activates on the server with a temporary comms, then creates the local database and logs
        /// in, unless it is a re-login, which goes straight to LoginOpenId. Like the login calls,
        /// it refuses while a session is active.
        /// </summary>
        public async Task Activate(TouchAppAccount account, string password, bool isOpenId = false, TokenResponseInfo tokenInfo = null, string pinCode = "", bool isRelogin = false)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));
            if (CurrentSession != null)
                throw new InvalidOperationException(Properties.Resources.CannotLoginWhileASessionIsStillActive);

            if (isOpenId && tokenInfo != null)
                ((IdentityProvider)_identityProvider).RefreshToken = tokenInfo.RefreshToken ?? string.Empty;

            using (var comms = await CreateTouchAppsCommsWithTfa(account.DevScaffold))
            {
                // Server login and activation are skipped when the provider's refresh token has
                // expired (a re-login); dev-scaffold accounts always go through them.
                if (account.DevScaffold || _identityProvider?.RefreshTokenExpired != true)
                {
                    var loginResult = await comms.TryLogin(account, password, isOpenId, _identityProvider);
                    if (!loginResult && !account.DevScaffold)
                    {
                        // A failed login is an error only for real accounts; dev-scaffold accounts
                        // continue to Activate.
                        throw new InvalidOperationException(string.Format(Properties.Resources.UserMismatchError, account.UserName));
                    }
                    // The server may return the account's user name, which replaces the one
                    // entered.
                    var userName = await comms.Activate(account, password, isOpenId, _identityProvider);
                    if (!string.IsNullOrEmpty(userName))
                    {
                        account.UserName = userName;
                        SetUsernameToAccount(account, userName);
                    }
                }
            }
            var dbPassword = string.Empty;
            // OpenID with PIN authentication uses the PIN as database password, OpenID without it
            // the fixed password, and a plain login the given password; e.g. OpenID with PIN on
            // and PIN "1234" gives "1234".
            dbPassword = isOpenId ? (((_identityProvider.PinAuthentication != null) && (bool)_identityProvider.PinAuthentication) ? pinCode : HASH_PASSWORD) : password;
            if (!isRelogin)
            {
                await Task.Run(() =>
                {

                    // Runs on a worker thread; the account is marked as having a database only
                    // after creation succeeds.
                    _db.CreateDatabaseForUser(account.DatabaseId, account.UserName, dbPassword);
                    account.DatabaseExists = true;
                });
                if (isOpenId)
                {
                    await LoginOpenId(account, dbPassword, password, _identityProvider, tokenInfo);
                }
                else
                {
                    await Login(account, dbPassword);
                }
            }
            else
            {
                await LoginOpenId(account, dbPassword, password, _identityProvider, tokenInfo);
            }
        }

        /// <summary>
        /// Finds the same account with ==, then removes it and adds it again with the new name,
        /// moving it to the end of the list; the saved id string is not rewritten here.
        /// </summary>
        private void SetUsernameToAccount(TouchAppAccount activatedAccount, string userName)
        {
            var account = _accounts.FirstOrDefault(x => x == activatedAccount);
            if (account != null)
            {
                _accounts.Remove(account);
                account.UserName = userName;
                _accounts.Add(account);
            }
        }

        /// <summary>
        /// Finishes an OpenID sign-in: a null provider does nothing, and an empty token response
        /// throws. An expired refresh token re-logs the first account in the list; otherwise a new
        /// account is created and activated, asking for a PIN first when the provider uses PIN
        /// authentication.
        /// </summary>
        public async Task HandlePostOpenIdAuthentication(TokenResponseInfo tokenResponse, string systemId, string serviceUrl, IdentityProvider identityProvider)
        {
            if (identityProvider == null)
            {
                return;
            }

            if (tokenResponse.IsEmpty())
            {
                throw new Exception(Properties.Resources.TokenResponseError);
            }

            // A first sign-in has no account to sign in again: its provider takes the refresh token
            // before the branch is chosen (as Activate does), so the account is created with it.
            if (!_accounts.Any(x => x.IsActivated))
            {
                identityProvider.RefreshToken = tokenResponse.RefreshToken;
                _identityProvider = identityProvider;
            }

            TouchAppAccount account;
            // An expired refresh token marks a re-login: the first listed account is reused
            // instead of creating a new one.
            if (_identityProvider.RefreshTokenExpired)
            {
                account = _accounts.FirstOrDefault();
            }
            else
            {
                account = CreateTouchAppAccount(serviceUrl, systemId, identityProvider);
            }

            if (account != null)
            {
                try
                {
                    string pin = string.Empty;

                    if (_identityProvider.RefreshTokenExpired)
                    {
                        // A re-login reuses the PIN saved by LoginOpenId and passes isRelogin, so
                        // no database is created.
                        pin = ((IdentityProvider)_identityProvider).SavedPinCode;
                        await Activate(account, tokenResponse.AccessToken, true, tokenResponse, pin, true);
                        return;
                    }

                    // An account that is already activated is left as it is.
                    if (account.IsActivated == false)
                    {
                        if ((_identityProvider.PinAuthentication != null) && (bool)_identityProvider.PinAuthentication)
                        {
                            pin = await GetUserPin();
                        }
                        await Activate(account, tokenResponse.AccessToken, true, tokenResponse, pin);
                    }
                }
                catch (Exception ex)
                {
                    // A failed new activation deactivates and removes the account it just created;
                    // a failed re-login keeps it. The error is thrown on either way.
                    if (!_identityProvider.RefreshTokenExpired)
                    {
                        await Deactivate(account);
                        await RemoveAccount(account);
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Asks for the PIN twice and repeats with the mismatch message until both entries match. A
        /// cancelled second entry does not equal the first, so it simply asks again.
        /// </summary>
        private async Task<string> GetUserPin(string errorMessage = "")
        {
            string message = string.IsNullOrEmpty(errorMessage) ? WelriVio.UI.Properties.Resources.OfflinePinCodeMessage : errorMessage;
            string pin = await OpenIdAuthenticator.GetUserPinCodeAsync(message);
            // A cancelled PIN dialog gives no PIN: the activation stops with the invalid-PIN message.
            if (pin == null)
                throw new InvalidOperationException(Properties.Resources.InvalidPinCode);
            string pinVerify = await OpenIdAuthenticator.GetUserPinCodeAsync(Properties.Resources.ReEnterPinCodeMessage);

            if (pin.Equals(pinVerify))
            {
                return pin;
            }

            return await GetUserPin(Properties.Resources.ReEnterPinCodeMessageMismatch);
        }

        /// <summary>
        /// Asks the server for the deployment's identity provider data through a temporary comms
        /// and makes a new provider from it; an empty answer means the deployment does not use
        /// OpenID and throws.
        /// </summary>
        public async Task<string> GetIdentityProviderInformation(string serviceUrl, string systemId, bool isDevScaffold)
        {
            using (var comms = await CreateTouchAppsCommsWithTfa(isDevScaffold))
            {
                var DeploymentCredentials = await comms.GetIdentityProviderInformation(serviceUrl, systemId);
                if (!string.IsNullOrEmpty(DeploymentCredentials))
                {
                    _identityProvider = new IdentityProvider(DeploymentCredentials);
                }
                else
                {
                    throw new InvalidOperationException(Properties.Resources.NonOpenIdEnvironment);
                }
                return DeploymentCredentials;
            }
        }

        /// <summary>
        /// Opens the account's database with the given password on a worker thread. If that fails,
        /// the password is checked against the server and, once the server accepts it, the local
        /// password is forced to it and the login is tried again. Then the session comms is built
        /// and the session starts.
        /// </summary>
        public async Task Login(TouchAppAccount account, string dbPassword)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));
            if (string.IsNullOrEmpty(dbPassword?.Trim()))
                throw new InvalidOperationException(Properties.Resources.InvalidUsernameOrPassword);

            if (CurrentSession != null)
                throw new InvalidOperationException(Properties.Resources.CannotLoginWhileASessionIsStillActive);
            
            var failedLogin = false;

            await Task.Run(() =>
            {
                // A database id saved by an earlier PIN check takes precedence over the account's
                // own.
                var id = !_savedDbId.HasValue? account.DatabaseId : _savedDbId.Value;
                if (!_db.Login(id, account.UserName, dbPassword))
                    failedLogin = true;
            });
            // A failed local login may mean the password was changed on the server; any failure
            // below disconnects the database and rethrows.
            if (failedLogin)
            {
                using (var comms = await CreateTouchAppsCommsWithTfa(account.DevScaffold))
                    try
                    {
                        await VerifyServerPassword(comms, account, dbPassword);
                        await Task.Run(() =>
                        {
                            // The forced change only leads to a second login attempt when it
                            // reports true; otherwise the login stays failed and throws.
                            var forceChangePasswordResult = _db.ForceChangePassword(account.DatabaseId, dbPassword, false);
                            if (forceChangePasswordResult == true)
                                failedLogin = !_db.Login(account.DatabaseId, account.UserName, dbPassword);
                        });
                        if (failedLogin)
                            throw new InvalidOperationException(Properties.Resources.InvalidUsernameOrPassword);
                    }
                    catch (Exception)
                    {
                        _db.Disconnect();
                        throw;
                    }
            }

            // A TFA registry held in memory while no database was open is written now that one is.
            await SaveTfaRegistryToDatabase(_tfaRegistryData);

            // Set before the comms is built so that CreateTouchAppsCommsWithTfa finds a current
            // account.
            CurrentAccount = account;
            LoggerManager.Insights.Identify(account.ServiceUrl, account.SystemId, null, account.UserName, account.DeviceId?.ToString(), false);
            _comms = await CreateTouchAppsCommsWithTfa(account.DevScaffold);
            _comms.LoginOffline(account, dbPassword);
            // Only the session comms reports breakage; short-lived comms are never subscribed.
            _comms.IsBrokenChanged += TouchAppsComms_IsValidChanged;
            // Not awaited; the method returns while the session starts.
            StartSessionAsync(account.UserName);

            if (_identityProvider != null)
            {
                // A successful login ends any pending re-login state.
                _identityProvider.RefreshTokenExpired = false;
            }
        }

        /// <summary>
        /// Opens the database with the PIN (or the fixed password without PIN authentication),
        /// loads the stored OpenID data and starts the session. When the refresh token has expired,
        /// it only checks the PIN, saves it and starts interactive authentication, returning
        /// without a session.
        /// </summary>
        public async Task LoginOpenId(TouchAppAccount account, string dbPassword, string password, IdentityProvider identityProvider = null, TokenResponseInfo tokenResponse = null)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));

            if (CurrentSession != null)
                throw new InvalidOperationException(Properties.Resources.CannotLoginWhileASessionIsStillActive);

            // A fresh refresh token means the provider's token is no longer expired.
            if (tokenResponse != null && !string.IsNullOrEmpty(tokenResponse.RefreshToken))
            {
                ((IdentityProvider)_identityProvider).RefreshTokenExpired = false;
            }

            var failedLogin = false;
            // A provider passed in replaces the stored one; otherwise the stored one stays.
            _identityProvider = identityProvider ?? _identityProvider;
            var dbPass = string.Empty;
            if (_identityProvider != null)
            {
                if (tokenResponse != null)
                {
                    ((IdentityProvider)_identityProvider).RefreshToken = tokenResponse.RefreshToken ?? string.Empty;
                }

                // Without any provider, dbPass stays empty and the login below uses an empty
                // password.
                dbPass = ((_identityProvider.PinAuthentication != null) && (bool)_identityProvider.PinAuthentication) ? dbPassword : HASH_PASSWORD;
            }


            await Task.Run(() =>
            {
                if (!_db.Login(account.DatabaseId, account.UserName, dbPass))
                    failedLogin = true;
            });
            if (failedLogin)
            {
                // A failed database login is reported as a wrong PIN, since the PIN is the
                // database password here.
                throw new InvalidOperationException(Properties.Resources.InvalidPinCode);
            }

            await this.GetOpenIdData(account.UserName);
            if (_openIdData != null)
            {
                // Without a given access token, the one stored with the OpenID data is used.
                if (string.IsNullOrEmpty(password))
                {
                    password = _openIdData.AccessToken;
                }
                // The account's provider is rebuilt without tokens at a start: the refresh token
                // stored with the data (readable once the PIN opened it) comes before its expiry is checked.
                if (_identityProvider != null && _identityProvider.RefreshTokenExpired)
                {
                    _identityProvider.RefreshToken = _openIdData.RefreshToken;
                }
            }

            if (_identityProvider != null && _identityProvider.RefreshTokenExpired)
            {
                // Throws on a wrong PIN rather than returning false; it also records the database
                // id for the next Login.
                var isValidPin = await IsPinCodeValid(dbPass, account);
                if (isValidPin)
                {
                    ((IdentityProvider)_identityProvider).SavedPinCode = dbPass;
                    // Interactive authentication is started and the method returns; no session is
                    // started on this path.
                    OpenIdAuthenticator.AuthenticateAndGetAccessToken(_identityProvider, account.UserName);
                }
                return;
            }

            await this.SaveTfaRegistryToDatabase(_tfaRegistryData);
            if (identityProvider != null)
            {
                _identityProvider = identityProvider;
            }
            // Only a response carrying a refresh token is stored, together with the provider id,
            // id token, user name and access token.
            if (tokenResponse != null && !string.IsNullOrEmpty(tokenResponse.RefreshToken))
            {
                var openIdData = new OpenIdData();
                openIdData.Ipi = _identityProvider.Ipi;
                openIdData.RefreshToken = tokenResponse.RefreshToken;
                openIdData.IdToken = tokenResponse.IdToken;
                openIdData.Username = account.UserName;
                openIdData.AccessToken = password;
                await this.SaveOpenIdDataToDatabase(openIdData);
            }

            CurrentAccount = account;
            LoggerManager.Insights.Identify(account.ServiceUrl, account.SystemId, null, account.UserName, account.DeviceId?.ToString(), false);
            _comms = await CreateTouchAppsCommsWithTfa(account.DevScaffold);

            // The comms gets the access token, not the database password.
            _comms.LoginOffline(account, password);

            _comms.IsBrokenChanged += TouchAppsComms_IsValidChanged;
            StartSessionAsync(account.UserName);

        }

        /// <summary>
        /// Logs into the account's database with the PIN and disconnects in both outcomes. A wrong
        /// PIN throws, so the result is always true when it returns; it also saves the database id
        /// for Login.
        /// </summary>
        private async Task<bool> IsPinCodeValid(string pin, TouchAppAccount account)
        {
            var isValid = await Task.Run(() =>
                {
                    if (!_db.Login(account.DatabaseId, account.UserName, pin))
                    {
                        _db.Disconnect();
                        throw new InvalidOperationException(Properties.Resources.InvalidPinCode);
                    }
                    _savedDbId = account.DatabaseId;
                    _db.Disconnect();
                    return true;
                });
            return isValid;
        }
        /// <summary>
        /// Checks the old password locally and on the server, changes the local password,
        /// disconnects and logs in again with the new one.
        /// </summary>
        public async Task ChangePasswordAndLogin(TouchAppAccount account, string password, string newPassword)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));
            if (string.IsNullOrEmpty(password?.Trim()))
                throw new InvalidOperationException(Properties.Resources.InvalidUsernameOrPassword);

            if (this.CurrentSession != null)
                throw new InvalidOperationException(Properties.Resources.CannotLoginWhileASessionIsStillActive);

            await Task.Run(() =>
            {
                // The database stays open after this login so that ChangePassword below works on
                // it.
                if (!_db.Login(account.DatabaseId, account.UserName, password))
                    throw new InvalidOperationException(Properties.Resources.InvalidUsernameOrPassword);
            });
            // A server rejection disconnects the database opened above before rethrowing.
            using (var comms = await this.CreateTouchAppsCommsWithTfa(account.DevScaffold))
                try
                {
                    await VerifyServerPassword(comms, account, password);
                }
                catch (Exception)
                {
                    _db.Disconnect();
                    throw;
                }

            await Task.Run(() =>
            {
                _db.ChangePassword(newPassword);
                _db.Disconnect();
            });

            await this.Login(account, newPassword);
        }

        /// <summary>
        /// Changes the password during a session. With comms, the server must already accept the
        /// new password; then the local password is changed, the comms logs in offline with it and
        /// a sync is requested.
        /// </summary>
        public async Task ChangePassword(string newPassword)
        {
            if (this.CurrentSession == null || this.CurrentAccount == null)
            {
                throw new InvalidOperationException(Properties.Resources.CannotChangePasswordWithoutLoggingIn);
            }
            if (string.IsNullOrEmpty(newPassword?.Trim()))
                throw new InvalidOperationException(Properties.Resources.InvalidUsernameOrPassword);

            if (_comms != null)
            {
                try
                {
                    await VerifyServerPassword(_comms, CurrentAccount, newPassword);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            await Task.Run(() =>
            {
                _db.ChangePassword(newPassword);
            });

            if (_comms != null)
            {
                _comms.LoginOffline(CurrentAccount, newPassword);
            }

            this.RequestSync();
        }

        /// <summary>
        /// Turns the server's unauthorized invalid-credential answers, by error type or message
        /// text, into the "new password does not match" error; any other failure is rethrown
        /// unchanged.
        /// </summary>
        private async Task VerifyServerPassword(TouchAppsCommsBase comms, TouchAppAccount account, string newPassword)
        {
            try
            {
                await comms.VerifyPassword(account, newPassword);
            }
            catch (CloudException ex)
            {
                if (ex.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    if (ex.ErrorType == CloudErrorType.AuthenticationInvalidCredentials || ex.ErrorType == CloudErrorType.TwoFactorInvalidCredentials || ex.Message.Contains("Invalid username/password"))
                    {
                        throw new InvalidOperationException(Properties.Resources.NewPasswordDoesNotMatch);
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Refuses the current account. With a provider, its session with the identity provider is
        /// ended through a temporary comms; then the database is deleted, DeleteOpenIdData runs and
        /// the device id is cleared. The account stays in the list.
        /// </summary>
        public async Task Deactivate(TouchAppAccount account)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));
            if (account == CurrentAccount)
                throw new ArgumentException(Properties.Resources.CannotDeactivateCurrentAccount, nameof(account));

            if (_identityProvider != null)
            {
                using (var comms = await CreateTouchAppsCommsWithTfa(account.DevScaffold))
                {
                    await comms.LogoutIDPSession(account.ServiceUrl, account.SystemId, _identityProvider);
                }
            }
            await Task.Run(() =>
            {
                _db.DeleteDatabase(account.DatabaseId);
                account.DatabaseExists = false;
            });

            await this.DeleteOpenIdData();

            account.DeviceId = null;
        }

        /// <summary>
        /// Deactivates first, then deletes the account's settings, drops it from the list, saves
        /// the new id list and forgets the shared provider.
        /// </summary>
        public async Task RemoveAccount(TouchAppAccount account)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));
            if (account == CurrentAccount)
                throw new ArgumentException(Properties.Resources.CannotDeleteCurrentAccount, nameof(account));

            await Deactivate(account);

            account.Delete();
            _accounts.Remove(account);
            var ids = string.Join(",", _accounts.Select(x => x.AccountId.ToString(CultureInfo.InvariantCulture)));
            _accountSettings.Set(AccountIdsSettingsName, ids);
            _identityProvider = null;
        }

        /// <summary>
        /// On breakage, the cause is read from the session comms and OnCommsBroken is posted to the
        /// UI context; a missing cause is ignored.
        /// </summary>
        private void TouchAppsComms_IsValidChanged(object sender, EventArgs e)
        {
            if (((TouchAppsCommsBase)sender).IsBroken)
            {
                var cause = _comms.BrokenCause;
                if (cause != null)
                {
                    UiContext.Post(state => OnCommsBroken(cause), null);
                }
            }
        }

        /// <summary>
        /// Async void event handler: every TFA registry change a comms reports is written to the
        /// database, or kept in memory when no database is open.
        /// </summary>
        private async void TfaRegistryChanged(object sender, EventArgs e)
        {
            var comms = sender as TouchAppsCommsBase;
            if (comms != null)
            {
                await SaveTfaRegistryToDatabase(comms.TfaRegistry);
            }
        }
        /// <summary>
        /// Stores the refresh token after the comms reports refreshed tokens.
        /// </summary>
        private async void SaveRefreshToken(object sender, EventArgs e)
        {
            var comms = sender as TouchAppsCommsBase;
            if (comms != null)
            {
                await SaveRefreshToken(comms.IdentityProvider.RefreshToken);
            }
        }

        /// <summary>
        /// Copies the comms' registry into a database row; a null registry is ignored.
        /// </summary>
        private async Task SaveTfaRegistryToDatabase(TfaRegistry tfaRegistry)
        {
            if (tfaRegistry == null)
                return;

            var tfaRegistryData = new TfaRegistryData
            {
                Digits = tfaRegistry.Digits,
                Secret = tfaRegistry.Secret,
                Hash = tfaRegistry.Hash,
                Step = tfaRegistry.Step,
                Pin = tfaRegistry.Pin
            };
            await SaveTfaRegistryToDatabase(tfaRegistryData);
        }
        /// <summary>
        /// The table holds a single registry: existing rows are deleted before the new one is
        /// inserted. With no data context the registry is kept in _tfaRegistryData for Login or
        /// LoginOpenId to save later.
        /// </summary>
        private async Task SaveTfaRegistryToDatabase(TfaRegistryData tfaRegistryData)
        {
            if (tfaRegistryData == null)
                return;

            await Task.Run(() =>
            {
                var context = _db.CreateDataContext();
                if (context == null)
                {
                    _tfaRegistryData = tfaRegistryData;
                    return;
                }
                if (context.TfaRegistriesData.Any())
                {
                    context.TfaRegistriesData.DeleteAllOnSubmit(context.TfaRegistriesData);
                    context.SubmitChanges();
                }
                context.TfaRegistriesData.InsertOnSubmit(tfaRegistryData);
                context.SubmitChanges();
            });
        }

        /// <summary>
        /// Same single-row pattern for OpenID data; with no data context the record is only kept in
        /// _openIdData.
        /// </summary>
        private async Task SaveOpenIdDataToDatabase(OpenIdData openIdData)
        {
            if (openIdData == null)
                return;

            await Task.Run(() =>
            {
                var context = _db.CreateDataContext();

                if (context == null)
                {
                    _openIdData = openIdData;
                    return;
                }
                if (context.OpenIdData.Any())
                {
                    context.OpenIdData.DeleteAllOnSubmit(context.OpenIdData);
                    context.SubmitChanges();
                }
                context.OpenIdData.InsertOnSubmit(openIdData);
                context.SubmitChanges();
            });
        }

        /// <summary>
        /// Only an empty string skips the lookup. A user with no stored row sets _openIdData to
        /// null, and with no data context the previous value stays.
        /// </summary>
        private async Task GetOpenIdData(string username)
        {
            if (username == string.Empty)
                return;

            await Task.Run(() =>
            {
                var context = _db.CreateDataContext();

                if (context == null)
                {
                    return;
                }
                _openIdData = context.OpenIdData.FirstOrDefault(x => x.Username == username);
            });
        }

        /// <summary>
        /// Deletes every row of the TFA registry table in the current data context; nothing happens
        /// without a context.
        /// </summary>
        private async Task DeleteOpenIdData()
        {
            await Task.Run(() =>
            {
                var context = _db.CreateDataContext();

                if (context == null)
                {
                    return;
                }
                context.TfaRegistriesData.DeleteAllOnSubmit(context.TfaRegistriesData);
                context.SubmitChanges();
            });
        }

        /// <summary>
        /// Forces the account's database password to the PIN; a null account returns false without
        /// touching the database.
        /// </summary>
        public async Task<bool> SetPinCode(TouchAppAccount account, string pinCode)
        {
            if (account != null)
            {
                return await Task.Run(() =>
                {
                    return _db.ForceChangePassword(account.DatabaseId, pinCode, true);
                });
            }

            return false;
        }
        #endregion
        #region Demo Mode

        /// <summary>
        /// Default has no demo data; subclasses override it.
        /// </summary>
        protected virtual Task<string> GetDemoData()
        {
            return Task.FromResult((string)null);
        }

        /// <summary>
        /// Creates and opens the demo database (id 0) from the data and starts a demo session. No
        /// account is set and no comms is built, so the session has no server services.
        /// </summary>
        public async Task LoginDemoMode()
        {
            var demoData = await GetDemoData();
            string userName = null;
            await Task.Run(() =>
            {
                // The session check runs inside the worker task, so a failure surfaces as the
                // awaited exception.
                if (CurrentSession != null)
                    throw new InvalidOperationException(Properties.Resources.CannotLoginWhileASessionIsStillActive);

                _db.CreateAndLoginDatabaseFromData(DemoDatabaseId, demoData, out userName);
            });

            StartSessionAsync(userName, true);
        }
        #endregion

        #region Push Notifications

        /// <summary>
        /// Async void; failures are logged. It registers only when the handle differs from the
        /// current valid one: an expired registration counts as none, so even the same handle is
        /// registered again.
        /// </summary>
        public async void RegisterForPushNotifications(string pnsHandle)
        {
            var account = CurrentAccount;
            if (_comms == null || account == null)
                return;
            try
            {
                if ((account.PushRegistration == null || account.PushRegistration.IsExpired
                   ? null
                   : account.PushRegistration.PnsHandle) != pnsHandle)
                {
                    var pushRegistration = new PushRegistration { PnsHandle = pnsHandle };
                    var result = await _comms.RegisterForPushNotifications(pushRegistration);
                    account.UpdatePushRegistration(result);
                }
            }
            catch (Exception ex)
            {
                Logger.HandleException(ExceptionType.Failure, ex);
            }
        }

        /// <summary>
        /// Sends a null handle: a valid current registration is replaced by a null one; with none
        /// or an expired one nothing is sent.
        /// </summary>
        public void UnregisterForPushNotifications()
        {
            RegisterForPushNotifications(null);
        }

        /// <summary>
        /// Only an empty string is skipped. The stored OpenID row is deleted and put back with the
        /// new refresh token, and the cache is updated; without a stored row nothing is saved.
        /// </summary>
        public async Task SaveRefreshToken(string refreshToken)
        {
            if (refreshToken == string.Empty)
                return;

            await Task.Run(() =>
            {
                var context = _db.CreateDataContext();
                if (context == null)
                {
                    return;
                }

                var openIdData = context.OpenIdData.FirstOrDefault();
                if (context.OpenIdData.Any())
                {
                    context.OpenIdData.DeleteAllOnSubmit(context.OpenIdData);
                    context.SubmitChanges();
                    openIdData.RefreshToken = refreshToken;
                    _openIdData = openIdData;
                    context.OpenIdData.InsertOnSubmit(openIdData);
                    context.SubmitChanges();
                }
            });
        }
        #endregion
        #region Build Mode

        public bool DebugBuild { get; set; }

        #endregion

        public virtual bool DisablePinCode => false;

        /// <summary>
        /// The registered app's name, or null when no registration is resolvable.
        /// </summary>
        public string DisplayName => TryResolve<App.AppRegistration>(out var registration) ? registration.Name : null;

        /// <summary>
        /// Re-runs the session-ready step only while a session exists.
        /// </summary>
        public void NavigateToApp()
        {
            if (CurrentSession != null)
            {
                OnSessionReady();
            }
        }

        public Task AddClientLog(string message, string messageType)
        {
            // The type is parsed case-insensitively, so "information" works; unknown text falls
            // back to Information.
            Logger.Log(message, Enum.TryParse(messageType, true, out MessageType type) ? type : MessageType.Information);
            return Task.CompletedTask;
        }
    }
}
