using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Weltador.Cloud.Client;
using Weltador.Cloud.Client.Comm;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Exceptions;
using Weltador.Cloud.Client.Interfaces;
using Weltador.Cloud.Client.Internals;
using Weltador.Cloud.Client.Types;
using WelriVio.Comm.TouchApps;
using WelriVio.Utility;
using WelriVio.Database;

namespace WelriVio.Services.Comm.TouchApps
{
    public abstract class TouchAppsCommsBase : Service
    {
        private readonly ILogger _logger;
        private ITouchAppsAccount _account;
        private string _password;
        private TfaRegistry _tfaRegistry;
        private IdentityProvider _identityProvider;
        private bool _isBroken;
        public event EventHandler IsBrokenChanged;
        public event EventHandler TfaRegistryChanged;
        public event EventHandler TokensRefreshed;

        public int MaxDataChunkSizeKb { get; set; }
        public BrokenCause BrokenCause { get; private set; }

        public TfaRegistry TfaRegistry
        {
            get
            {
                return _tfaRegistry;
            }
            set
            {
                _tfaRegistry = value;
                TfaRegistryChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public IdentityProvider IdentityProvider
        {
            get
            {
                return _identityProvider;
            }
            set
            {
                if (_identityProvider != null && value != null && !string.IsNullOrEmpty(value.RefreshToken))
                {
                    TokensRefreshed?.Invoke(this, new RefreshTokenEventArgs());
                }
                _identityProvider = value;
            }
        }

        public bool DevMode { get; set; }
        public bool IsBroken
        {
            get { return _isBroken; }
            set
            {
                if (_isBroken != value)
                {
                    _isBroken = value;
                    var log = $"Broken is {_isBroken}";
                    if (!_isBroken)
                        this.BrokenCause = null;
                    else if (this.BrokenCause != null)
                    {
                        log += $"- {this.BrokenCause.Reason}";
                    }
                    Logger?.Warning(log);
                    var handler = IsBrokenChanged;
                    if (handler != null)
                    {
                        Task.Run(() =>
                        {
                            handler(this, EventArgs.Empty);
                        });
                    }
                }
            }
        }

        public TouchAppsCommsBase(ILogger logger) : base(logger)
        {
            _logger = logger;
            MaxDataChunkSizeKb = 40;
        }

        /// <summary>
        /// Activates touch apps and returns identity of authenticated user.
        /// </summary>
        /// <returns>Identity of authenticated user, may not be the same as the account username due to OpenID.</returns>
        public async Task<string> Activate(ITouchAppsAccount account, string password, bool isOpenId = false, IdentityProvider identityProvider = null)
        {
            if (ContextProvider.IsContextInitialized())
            {
                ContextProvider.InvalidateContextInstance();
            }
            IdentityProvider = identityProvider;

            this.BrokenCause = null;
            IsBroken = false;
            try
            {
                ContextProvider.InitializeContext(GetClientInfo(), account.ServiceUrl, account.SystemId, GetAuthenticator(), DevMode, TfaRegistry, IdentityProvider);
                ContextProvider.GetCurrent().TfaRegistryChanged += OnTfaRegistryChanged;
                ContextProvider.GetCurrent().TokensRefreshed += OnTokensRefreshed;
                var userName = await ContextProvider.GetCurrent().AuthenticateSession(account.UserName, password, IdentityProvider);
                if (TfaRegistry == null)
                {
                    TfaRegistry = ContextProvider.GetCurrent().TfaRegistry;
                }
                var resource = new ActivateResource();
                PrepareActivateResource(resource);
                resource = (await new CloudResourceProxy<ActivateResource>(resource).ExecutePostAsync(0, 1)).FirstOrDefault();
                account.DeviceId = resource.DeviceId;
                _account = account;
                _password = password;
                IsBroken = !ContextProvider.GetCurrent().HasAuthenticated; // device or BA may be disabled
                return userName;
            }
            catch (Exception)
            {
                ContextProvider.InvalidateContextInstance();
                throw;
            }
        }
        /// <summary>
        /// Verify the login credentials against the server using existing mobile device
        /// </summary>
        public async Task<bool> TryLogin(ITouchAppsAccount account, string password, bool isOpenId = false, IdentityProvider identityProvider = null)
        {
            if (ContextProvider.IsContextInitialized())
            {
                ContextProvider.InvalidateContextInstance();
            }
            IdentityProvider = identityProvider;

            this.BrokenCause = null;
            IsBroken = false;
            try
            {
                ContextProvider.InitializeContext(GetClientInfo(), account.ServiceUrl, account.SystemId, GetAuthenticator(), DevMode, TfaRegistry, IdentityProvider);
                ContextProvider.GetCurrent().TfaRegistryChanged += OnTfaRegistryChanged;
                ContextProvider.GetCurrent().TokensRefreshed += OnTokensRefreshed;
                var userName = await ContextProvider.GetCurrent().AuthenticateSession(account.UserName, password, IdentityProvider);
                ContextProvider.InvalidateContextInstance();
                return (account.UserName == null || account.UserName.Equals(userName));
            }
            catch (Exception)
            {
                ContextProvider.InvalidateContextInstance();
                throw;
            }

        }
        /// <summary>
        /// Returns string containing all identity providers.
        /// </summary>
        public async Task<string> GetIdentityProviderInformation(string serviceUrl, string systemId)
        {
            if (ContextProvider.IsContextInitialized())
            {
                ContextProvider.InvalidateContextInstance();
            }

            this.BrokenCause = null;
            IsBroken = false;
            try
            {
                ContextProvider.InvalidateContextInstance();
                ContextProvider.InitializeContext(GetClientInfo(), serviceUrl, systemId, GetAuthenticator(), DevMode, TfaRegistry, IdentityProvider);
                ContextProvider.GetCurrent().TfaRegistryChanged += OnTfaRegistryChanged;
                var idpInfo = await ContextProvider.GetCurrent().GetIdentityProviderInformation();
                if (!string.IsNullOrEmpty(idpInfo))
                {
                    IdentityProvider = new IdentityProvider(idpInfo);
                }
                return idpInfo;
            }
            catch (Exception)
            {
                ContextProvider.InvalidateContextInstance();
                throw;
            }
        }
        public async Task LogoutIDPSession(string serviceUrl, string systemId, IdentityProvider identityProvider)
        {
            if (ContextProvider.IsContextInitialized())
            {
                ContextProvider.InvalidateContextInstance();
            }

            this.BrokenCause = null;
            IsBroken = false;
            try
            {
                ContextProvider.InvalidateContextInstance();
                ContextProvider.InitializeContext(GetClientInfo(), serviceUrl, systemId, GetAuthenticator(), DevMode, TfaRegistry, IdentityProvider);
                ContextProvider.GetCurrent().TfaRegistryChanged += OnTfaRegistryChanged;
                await ContextProvider.GetCurrent().LogoutIDPSession(identityProvider);
            }
            catch (Exception)
            {
                ContextProvider.InvalidateContextInstance();
                throw;
            }
        }
        /// <summary>
        /// Authenticate the given password for the given account using the already-activated device (ie, don't change service url/system ID)
        /// Throws if authentication fails.
        /// </summary>
        public async Task VerifyPassword(ITouchAppsAccount account, string password)
        {
            await _authLock.WaitAsync();
            try
            {
                ContextProvider.InvalidateContextInstance();
                ContextProvider.InitializeContext(GetClientInfo(), account.ServiceUrl, account.SystemId, GetAuthenticator(), DevMode, TfaRegistry, IdentityProvider);
                ContextProvider.GetCurrent().TfaRegistryChanged += OnTfaRegistryChanged;
                await ContextProvider.GetCurrent().AuthenticateSession(account.UserName, password, null);
            }
            finally
            {
                ContextProvider.InvalidateContextInstance();
                _authLock.Release();
            }
        }

        public void LoginOffline(ITouchAppsAccount account, string password)
        {
            if (!account.DeviceId.HasValue)
            {
                throw new InvalidOperationException("Touch app comms have not been activated");
            }
            if (ContextProvider.IsContextInitialized())
            {
                ContextProvider.InvalidateContextInstance();
            }
            _account = account;
            _password = password;
            IsBroken = false;
        }
        public void Logoff()
        {
            if (ContextProvider.IsContextInitialized())
            {
                ContextProvider.InvalidateContextInstance();
            }
            _account = null;
            _password = null;
            IsBroken = false;
        }
        public Task<bool> IsAvailable()
        {
            return Task.FromResult(!IsBroken && IsInternetAvailable());
        }
        private async Task LoginIfRequired()
        {
            if (!IsBroken && (!ContextProvider.IsContextInitialized() || (!DevMode && !ContextProvider.GetCurrent().HasAuthenticated)))
            {
                await _authLock.WaitAsync();
                try
                {
                    if (!ContextProvider.IsContextInitialized())
                    {
                        try
                        {
                            ContextProvider.InitializeContext(GetClientInfo(), _account.ServiceUrl, _account.SystemId, GetAuthenticator(), DevMode, TfaRegistry, _account.IdentityProvider);
                            ContextProvider.GetCurrent().TfaRegistryChanged += OnTfaRegistryChanged;
                            ContextProvider.GetCurrent().TokensRefreshed += OnTokensRefreshed;
                        }
                        catch (Exception)
                        {
                            ContextProvider.InvalidateContextInstance();
                            throw;
                        }
                    }

                    if (ContextProvider.IsContextInitialized() && !ContextProvider.GetCurrent().HasAuthenticated)
                    {
                        if (DevMode)
                        {
                            IsBroken = false;
                            return;
                        }
                        if (IdentityProvider != null)
                        {
                            await ContextProvider.GetCurrent().AuthenticateSession(_account.UserName, _password, IdentityProvider);
                        }
                        else
                        {
                            await ContextProvider.GetCurrent().AuthenticateSession(_account.UserName, _password, null);
                        }
                        IsBroken = !ContextProvider.GetCurrent().HasAuthenticated; // device or BA may be disabled
                    }
                }
                finally
                {
                    _authLock.Release();
                }
            }
        }



        /// <summary>
        /// Call action only if context is authenticated or can be authenticated, otherwise IsBroken will be set.
        /// </summary>
        public async Task HandleAuthenticatedRequest(Func<Task> action, bool isInitializing = false)
        {
            try
            {
                await LoginIfRequired().ConfigureAwait(false);
                if (!IsBroken)
                {
                    await action().ConfigureAwait(false);
                }
            }
            catch (CloudException ex)
            {
                var cause = this.GetBrokenCause(ex);
                if (cause != null && !(cause.Reason == BrokenReason.RequiresInitialization && isInitializing))
                {
                    this.BrokenCause = cause;
                    IsBroken = true;
                }      
                throw;
            }
        }

        private BrokenCause GetBrokenCause(CloudException ex)
        {
            if (ex.ErrorType == CloudErrorType.ConnectionError) {
                return new BrokenCause(BrokenReason.Other, ex);
            } 

            if (ex.ErrorType == CloudErrorType.Generic && ex.Message.Contains("MOBILE_DEVICE_APP_DISABLED"))
            {
                return new BrokenCause(BrokenReason.RequiresInitialization, ex);
            }
            if (ex.ErrorType == CloudErrorType.Generic && ex.Message.Contains("DEVICE_APP_NOT_ACTIVATED"))
            {
                _account.DeviceId = null;
                return new BrokenCause(BrokenReason.RequiresActivation, ex);
            }
            if (ex.ErrorType == CloudErrorType.Generic && (ex.Message.Contains("MOBILE_APP_NOT_ENABLED") || ex.Message.Contains("MOBILE_USER_DISABLED") || ex.Message.Contains("DEVICE_DISABLED")))
            {
                _account.DeviceId = null;
                return new BrokenCause(BrokenReason.Other, ex);
            }
            if (ex.ErrorType == CloudErrorType.ContractDoesNotExist || ex.ErrorType == CloudErrorType.InvalidSystemIdentifier || ex.ErrorType == CloudErrorType.SslError)
            {
                return new BrokenCause(BrokenReason.Other, ex);
            }
            // 401 - unauthorized - my credentials are wrong
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
            {
                return new BrokenCause(BrokenReason.InvalidCredentials, ex);
            }
            return null;
        }

        public void FixConnection()
        {
            IsBroken = false;
        }

        private void OnTokensRefreshed(object sender, EventArgs e)
        {
            IdentityProvider = (sender as ContextProvider)?.IdentityProvider;
        }

        private void OnTfaRegistryChanged(object sender, EventArgs e)
        {
            TfaRegistry = (sender as ContextProvider)?.TfaRegistry;
        }

        protected virtual ICloudAuthenticator GetAuthenticator()
        {
            return TouchAppsAuthenticator.Instance.Authenticator;
        }

        protected virtual bool IsInternetAvailable()
        {
            return PlatformServices.IsNetworkAvailable();
        }

        /// <summary>
        /// Downloads the file and returns a CallResponseStream resulting from the transfer
        /// </summary>
        /// <param name="resourceName">The name of the resource</param>
        /// <param name="fileUri">The uri of the stream to download</param>
        /// <returns>CallResponseStream containing the stream of the downloaded file, and other metadata returned by the call.</returns>
        public async Task<CallResponseStream> GetFileAsResponseStream(string resourceName, string fileUri)
        {
            CallResponseStream fileStream = null;
            await HandleAuthenticatedRequest(async () =>
            {
                fileStream = await GetFileAsStreamImpl(resourceName, fileUri).ConfigureAwait(false);
            }, false)
#if WINDOWS_UWP
                .ConfigureAwaitUwp(false)
#else
                .ConfigureAwait(false)
#endif
                ;
            return fileStream;
        }

        [Obsolete("Use GetFileAsResponseStream - this returns a CallResponseStream containing a Stream property")]
        public async Task<Stream> GetFileAsStream(string resourceName, string fileUri)
        {
            CallResponseStream fileResponseStream = await GetFileAsResponseStream(resourceName, fileUri);
            return fileResponseStream?.Stream;
        }

        private async Task<CallResponseStream> GetFileAsStreamImpl(string resourceName, string fileUri)
        {
            var resource = new DocmanOperationsResource(resourceName) { ResourceQuery = fileUri };
            var extCloudResProxy = new CloudResourceProxy<DocmanOperationsResource>(resource);
            if (!_dicOfCloudResourceProxies.ContainsKey(fileUri))
            {
                _dicOfCloudResourceProxies.Add(fileUri, extCloudResProxy);
            }
            return await extCloudResProxy.ExecuteBinaryGetAsOutResponseStream(fileUri);
        }
        /// <summary>
        /// Cancels the transfer of the stream that was initiated in the GetFileAsStreams, and closes it
        /// Does not dispose the stream
        /// </summary>
        public async Task CancelFileAsStream(string resourceName, string fileUri)
        {
            await HandleAuthenticatedRequest(async () =>
            {
                await CancelFileAsStreamImpl(resourceName, fileUri);
            }, false);
        }
        private async Task CancelFileAsStreamImpl(string resourceName, string fileUri)
        {
            CloudResourceProxy<DocmanOperationsResource> extCloudResProxy;
            if (_dicOfCloudResourceProxies.TryGetValue(fileUri, out extCloudResProxy))
            {
                await extCloudResProxy.CancelFileAsStream(fileUri);
                _dicOfCloudResourceProxies.Remove(fileUri);
            }
        }
       
        /// <summary>
        /// Uploads the file and returns a boolean whether the transfer is successful or not.
        /// </summary>
        /// <param name="resourceName">The name of the resource</param>
        /// <param name="fileUri">The uri of the stream to upload.</param>
        /// <param name="documentStream">Stream to be uploaded</param>
        /// <returns>bool value whether the document is uploaded or not</returns>
        public async Task<bool> UploadDocumentFile(string resourceName, string fileUri, Stream documentStream)
        {
            var upload = false;
            await HandleAuthenticatedRequest(async () =>
            {
                upload = await UploadDocumentFileImpl(resourceName, fileUri, documentStream);
            }, false);
            return upload;
        }

        private async Task<bool> UploadDocumentFileImpl(string resourceName, string fileUri, System.IO.Stream documentStream)
        {
            var resource = new DocmanOperationsResource(resourceName) { ResourceQuery = fileUri, ResourceStream = documentStream };
            var extCloudResProxy = new CloudResourceProxy<DocmanOperationsResource>(resource);
            if (!_dicOfCloudResourceProxies.ContainsKey(fileUri))
            {
                _dicOfCloudResourceProxies.Add(fileUri, extCloudResProxy);
            }
            return await extCloudResProxy.ExecuteBinaryPut(fileUri, documentStream);
        }

        public async Task<PushRegistration> RegisterForPushNotifications(PushRegistration reg)
        {
            PushRegistration result = null;
            await HandleAuthenticatedRequest(async () =>
            {
                reg.DeviceId = DeviceId;
                result = await new CloudResourceProxy<PushRegistration>(reg).ExecutePutAsync();
            }, false);
            return result;
        }
        public async Task<IEnumerable<MessageResource>> GetMessagesAsync(MessageResource resource, int pageSize, bool isInitializing)
        {
            IEnumerable<MessageResource> result = null;
            await HandleAuthenticatedRequest(async () =>
            {
                result = await new CloudResourceProxy<MessageResource>(resource).ExecutePostAsync(0, pageSize, CancellationToken.None).ConfigureAwait(false);
            }, isInitializing)
#if WINDOWS_UWP
                .ConfigureAwaitUwp(false)
#else
                .ConfigureAwait(false)
#endif
                ;
            return result;
        }

        public Task<IEnumerable<T>> DownloadResourceAsync<T>(T resource, int page, int pageSize) where T : BaseResource
        {
            return DownloadResourceAsync(resource, page, pageSize, CancellationToken.None);
        }
        /// <summary>
        /// Downloads the resource and returns its contents (any query specified against the resource is respected)
        /// </summary>
        /// <typeparam name="T">The type of BaseResource to download</typeparam>
        /// <returns>The contents of the resource</returns>
        public async Task<IEnumerable<T>> DownloadResourceAsync<T>(T resource, int page, int pageSize, CancellationToken cancellationToken) where T : BaseResource
        {
            IEnumerable<T> result = null;
            await HandleAuthenticatedRequest(async () =>
            {
                result = await new CloudResourceProxy<T>(resource).ExecutePostAsync(page, pageSize, cancellationToken).ConfigureAwait(false);
            }, false)
#if WINDOWS_UWP
                .ConfigureAwaitUwp(false)
#else
                .ConfigureAwait(false)
#endif
                ;
            return result;
        }

        public Task<object> DownloadCustomResourceAsync<T>(T resource, int page, int pageSize) where T : BaseResource, ICustomResourceSerializer
        {
            return DownloadCustomResourceAsync(resource, page, pageSize, CancellationToken.None);
        }
        /// <summary>
        /// Downloads the resource and returns its contents (any query specified against the resource is respected)
        /// </summary>
        /// <typeparam name="T">The type of BaseResource to download</typeparam>
        /// <returns>The contents of the resource</returns>
        public async Task<object> DownloadCustomResourceAsync<T>(T resource, int page, int pageSize, CancellationToken cancellationToken) where T : BaseResource, ICustomResourceSerializer
        {
            object result = null;
            await HandleAuthenticatedRequest(async () =>
            {
                result = await new CustomSerializedResourceProxy<T>(resource).ExecutePostAsync(page, pageSize, cancellationToken).ConfigureAwait(false);
            }, false)
#if WINDOWS_UWP
                .ConfigureAwaitUwp(false)
#else
                .ConfigureAwait(false)
#endif
                ;
            return result;
        }

        public async Task<object> PostCustomResourceAsync<T>(T resource, CancellationToken cancelToken = default(CancellationToken), string etag = null) where T : BaseResource, ICustomResourceSerializer
        {
            object result = null;
            await HandleAuthenticatedRequest(async () =>
            {
                result = await new CustomSerializedResourceProxy<T>(resource).ExecutePostAsync(0, 0, cancelToken, etag).ConfigureAwait(false);
            }, false).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Calls an action whose parameters hold large binary data: the body the resource writes
        /// goes to the server as a stream rather than as one string; the result is what the
        /// resource makes of the reply.
        /// </summary>
        public async Task<AppData.Execution.ExecuteResult> StreamLobActionCustomResourceAsync<T>(T resource, CancellationToken cancelToken = default(CancellationToken)) where T : BaseResource, ICustomResourceSerializer
        {
            object result = null;
            await HandleAuthenticatedRequest(async () =>
            {
                using (var body = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(resource.SerializeToJsonString())))
                using (var response = await CallRequest<T>.ForResource(ContextProvider.GetCurrent(), new RequestContent<T>(resource, body, DataFormat.Json), HttpMethodType.Post)
                    .ExecuteRequestWithRetryAsync(cancelToken).ConfigureAwait(false))
                {
                    var json = await response.GetStringContent().ConfigureAwait(false);
                    result = string.IsNullOrWhiteSpace(json) ? resource.EmptyResponseHandling(response.IsSuccess) : resource.DeserializeJsonString(json);
                }
            }, false).ConfigureAwait(false);
            return (AppData.Execution.ExecuteResult)result;
        }

        public async Task<object> PatchCustomResourceAsync<T>(T resource, CancellationToken cancelToken = default(CancellationToken), string etag = null) where T : BaseResource, ICustomResourceSerializer
        {
            object result = null;
            await HandleAuthenticatedRequest(async () =>
            {
                result = await new CustomSerializedResourceProxy<T>(resource).ExecutePatchAsync(etag, cancelToken).ConfigureAwait(false);
            }, false).ConfigureAwait(false);
            return result;
        }

        public Task DeleteCustomResourceAsync<T>(T resource, string etag = null) where T : BaseResource, ICustomResourceSerializer
        {
            return HandleAuthenticatedRequest(() => new CustomSerializedResourceProxy<T>(resource).ExecuteDeleteAsync(etag), false);
        }

        public int DeviceId => _account?.DeviceId ?? -1;

        public string UserName => _account?.UserName;

        public ClientInfo ClientInfo => GetClientInfo();

        protected abstract ClientInfo GetClientInfo();

        protected abstract void PrepareActivateResource(ActivateResource resource);

        private SemaphoreSlim _authLock = new SemaphoreSlim(1);

        // Field to remember CloudResourceProxy<DocmanOperationsResource> instances.
        private Dictionary<string, CloudResourceProxy<DocmanOperationsResource>> _dicOfCloudResourceProxies = new Dictionary<string, CloudResourceProxy<DocmanOperationsResource>>();

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                IsBrokenChanged = null;
                Logoff();
                if (_authLock != null)
                {
                    _authLock.Dispose();
                    _authLock = null;
                }
            }
        }
    }
}
