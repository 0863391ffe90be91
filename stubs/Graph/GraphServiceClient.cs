// Stand-in for Microsoft.Graph v4 (GraphServiceClient, request builders, HttpProvider): builds and sends plain Graph REST requests.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public delegate Task AuthenticateRequestAsyncDelegate(HttpRequestMessage request);

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly AuthenticateRequestAsyncDelegate _authenticate;

        public DelegateAuthenticationProvider(AuthenticateRequestAsyncDelegate authenticate)
        {
            _authenticate = authenticate;
        }

        public Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            return _authenticate != null ? _authenticate(request) : Task.CompletedTask;
        }
    }

    public interface IHttpProvider
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
    }

    public class HttpProvider : IHttpProvider
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly IAuthenticationProvider _authenticationProvider;

        public HttpProvider(IAuthenticationProvider authenticationProvider)
        {
            _authenticationProvider = authenticationProvider;
        }

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            if (_authenticationProvider != null)
                await _authenticationProvider.AuthenticateRequestAsync(request);
            // Error statuses come back here as an ordinary response, whereas the library's
            // HttpProvider throws a ServiceException for a response that is not a success.
            return await Client.SendAsync(request);
        }
    }

    public class GraphServiceClient
    {
        public const string DefaultBaseUrl = "https://graph.microsoft.com/v1.0";

        public GraphServiceClient(IAuthenticationProvider authenticationProvider)
            : this(DefaultBaseUrl, authenticationProvider)
        {
        }

        public GraphServiceClient(string baseUrl, IAuthenticationProvider authenticationProvider)
        {
            BaseUrl = baseUrl.TrimEnd('/');
            HttpProvider = new HttpProvider(authenticationProvider);
        }

        public string BaseUrl { get; }

        public IHttpProvider HttpProvider { get; }

        public UsersCollectionRequestBuilder Users => new UsersCollectionRequestBuilder(BaseUrl + "/users");
    }

    public class GraphRequest
    {
        private readonly string _url;
        private string _filter;

        public GraphRequest(string url)
        {
            _url = url;
        }

        public GraphRequest Filter(string value)
        {
            _filter = value;
            return this;
        }

        /// <summary>
        /// Unlike the library's request classes, which also send themselves (GetAsync and similar),
        /// this request only builds the GET message, so it has to be sent through HttpProvider.
        /// </summary>
        public HttpRequestMessage GetHttpRequestMessage()
        {
            var url = _filter == null ? _url : _url + "?$filter=" + Uri.EscapeDataString(_filter);
            return new HttpRequestMessage(HttpMethod.Get, url);
        }
    }

    public class UsersCollectionRequestBuilder
    {
        private readonly string _url;

        public UsersCollectionRequestBuilder(string url)
        {
            _url = url;
        }

        public UserRequestBuilder this[string id] => new UserRequestBuilder(_url + "/" + Uri.EscapeDataString(id ?? string.Empty));

        public GraphRequest Request() => new GraphRequest(_url);
    }

    public class UserRequestBuilder
    {
        private readonly string _url;

        public UserRequestBuilder(string url)
        {
            _url = url;
        }

        public PresenceRequestBuilder Presence => new PresenceRequestBuilder(_url + "/presence");

        public GraphRequest Request() => new GraphRequest(_url);
    }

    public class PresenceRequestBuilder
    {
        private readonly string _url;

        public PresenceRequestBuilder(string url)
        {
            _url = url;
        }

        public GraphRequest Request() => new GraphRequest(_url);
    }
}
