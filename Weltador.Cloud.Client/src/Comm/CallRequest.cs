using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Exceptions;
using Weltador.Cloud.Client.Interfaces;
using Weltador.Cloud.Client.Types;

namespace Weltador.Cloud.Client.Comm
{
    /// <summary>
    /// One HTTP call for a resource on the context's server, with the context's session, app and
    /// locale headers. A reply that reports an error, and a server that cannot be reached, become a
    /// CloudException.
    /// </summary>
    public class CallRequest<T> where T : BaseResource
    {
        private readonly ContextProvider _context;
        private readonly RequestContent<T> _content;
        private readonly HttpMethodType _method;

        private CallRequest(ContextProvider context, RequestContent<T> content, HttpMethodType method)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _content = content ?? throw new ArgumentNullException(nameof(content));
            _method = method;
        }

        public static CallRequest<T> ForResource(ContextProvider context, RequestContent<T> content, HttpMethodType method)
        {
            return new CallRequest<T>(context, content, method);
        }

        /// <summary>
        /// Appended to the resource name, e.g. the key and property of a file.
        /// </summary>
        public string UrlSuffix { get; set; }

        /// <summary>
        /// With a page size, a call for a list asks for that page ($skip and $top).
        /// </summary>
        public int Page { get; set; }

        public int PageSize { get; set; }

        /// <summary>
        /// Sent as If-Match, so the server refuses the change when the record has moved on.
        /// </summary>
        public string ETag { get; set; }

        /// <summary>
        /// Return as soon as the headers are in, for a body read as a stream.
        /// </summary>
        public bool StreamResponse { get; set; }

        /// <summary>
        /// A refused session is renewed once through the context (one renewal for all the calls it
        /// refused) and the call sent again.
        /// </summary>
        public async Task<CallResponse> ExecuteRequestWithRetryAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var sessionId = _context.SessionId;
            try
            {
                return await ExecuteRequestAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (CloudException ex) when (ex.ShouldRetryAfterReauthentication && CanResend())
            {
                await _context.Reauthenticate(sessionId).ConfigureAwait(false);
                if (_content.Stream != null)
                {
                    _content.Stream.Position = 0;
                }
                return await ExecuteRequestAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task<CallResponse> ExecuteRequestAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            HttpResponseMessage message;
            using (var request = CreateRequestMessage())
            {
                var completion = StreamResponse ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead;
                message = await CloudHttp.SendAsync(CloudHttp.GetClient(_context), request, completion, cancellationToken).ConfigureAwait(false);
            }

            var response = new CallResponse(message);
            var error = await response.GetErrorAsync().ConfigureAwait(false);
            if (error != null)
            {
                response.Dispose();
                throw error;
            }

            // A session the server opens for an "authenticate:" call is used from then on.
            var session = response.GetHeader(WELTADORCloudHttpHeaderFields.AuthorizationHeader);
            if (_context.IdentityProvider == null && session != null && session.StartsWith(WELTADORCloudHttpHeaderFields.Session, StringComparison.Ordinal))
            {
                _context.SessionId = session;
            }
            return response;
        }

        internal string GetUrl()
        {
            var resource = _content.Resource;
            var name = resource.GetResourceName(_context.ClientInfo).Replace('\\', '/');
            var root = _context.BaseUrl.TrimEnd('/');
            var url = resource.FullNameDefined
                ? root + "/" + name.TrimStart('/')
                : root + ContextProvider.IPIEndpointSuffix + name;
            url += UrlSuffix;

            var query = (resource as IQueryStringProvider)?.GetQueryString();
            if (PageSize > 0 && !resource.SingleResponse && (query == null || !query.Contains("$top=")))
            {
                var paging = string.Format(CultureInfo.InvariantCulture, "$skip={0}&$top={1}", Page * PageSize, PageSize);
                query = string.IsNullOrEmpty(query) ? paging : query + "&" + paging;
            }
            if (!string.IsNullOrEmpty(query))
            {
                url += (url.Contains("?") ? "&" : "?") + query;
            }
            return url;
        }

        private HttpRequestMessage CreateRequestMessage()
        {
            var request = new HttpRequestMessage(_method.GetMethod(), GetUrl());
            if (_method == HttpMethodType.Post || _method == HttpMethodType.Put || _method == HttpMethodType.Patch)
            {
                request.Content = _content.CreateHttpContent();
            }

            var headers = request.Headers;
            headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (_context.IdentityProvider != null && _context.AuthenticationToken != null)
            {
                headers.TryAddWithoutValidation(WELTADORCloudHttpHeaderFields.AuthorizationHeaderOpenId, _context.AuthenticationToken);
            }
            else if (_context.SessionId != null)
            {
                headers.TryAddWithoutValidation(WELTADORCloudHttpHeaderFields.AuthorizationHeader, _context.SessionId);
            }

            var clientInfo = _context.ClientInfo;
            if (!string.IsNullOrEmpty(clientInfo.AppName))
            {
                headers.TryAddWithoutValidation(WELTADORCloudHttpHeaderFields.AppInfoHeader,
                    string.IsNullOrEmpty(clientInfo.AppVersion) ? clientInfo.AppName : clientInfo.AppName + "/" + clientInfo.AppVersion);
            }
            if (!string.IsNullOrEmpty(clientInfo.ClientAppVendor))
            {
                headers.TryAddWithoutValidation(WELTADORCloudHttpHeaderFields.ClientAppVendorHeader, clientInfo.ClientAppVendor);
            }
            if (!string.IsNullOrEmpty(clientInfo.ProtocolVersion))
            {
                headers.TryAddWithoutValidation(WELTADORCloudHttpHeaderFields.AppProtocolHeader, clientInfo.ProtocolVersion);
            }
            headers.TryAddWithoutValidation(WELTADORCloudHttpHeaderFields.LocaleHeader, CultureInfo.CurrentUICulture.Name);
            if ((_content.Resource as ICanUseCompression)?.ShouldUseCompression() == true)
            {
                headers.TryAddWithoutValidation(WELTADORCloudHttpHeaderFields.AcceptEncoding, "gzip");
            }
            if (!string.IsNullOrEmpty(ETag))
            {
                headers.TryAddWithoutValidation("If-Match", ETag);
            }
            return request;
        }

        private bool CanResend()
        {
            return !_context.DevMode && (_content.Stream == null || _content.Stream.CanSeek);
        }
    }

    /// <summary>
    /// One HttpClient per context, so each context keeps its own cookies.
    /// </summary>
    internal static class CloudHttp
    {
        private static readonly ConditionalWeakTable<ContextProvider, HttpClient> Clients = new ConditionalWeakTable<ContextProvider, HttpClient>();

        internal static readonly HttpClient Shared = new HttpClient();

        internal static HttpClient GetClient(ContextProvider context)
        {
            return Clients.GetValue(context, c => new HttpClient(new HttpClientHandler { CookieContainer = c.CookieContainer, UseCookies = true }));
        }

        /// <summary>
        /// A cancelled call comes back as a CloudException around the OperationCanceledException;
        /// an unreachable server, a timeout or a TLS failure as a connection or SSL error.
        /// </summary>
        internal static async Task<HttpResponseMessage> SendAsync(HttpClient client, HttpRequestMessage request, HttpCompletionOption completion, CancellationToken cancellationToken)
        {
            try
            {
                return await client.SendAsync(request, completion, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex) when (cancellationToken.IsCancellationRequested)
            {
                throw new CloudException(ex.Message, CloudErrorType.Generic, 0, null, ex);
            }
            catch (OperationCanceledException ex)
            {
                throw new CloudException(LocalStrings.ServerNotAvailable, CloudErrorType.ConnectionError, HttpStatusCode.RequestTimeout, null, new TimeoutException(ex.Message, ex));
            }
            catch (HttpRequestException ex)
            {
                var ssl = ex.InnerException is AuthenticationException;
                throw new CloudException(ssl ? LocalStrings.TryUsingHttps : LocalStrings.ServerNotAvailable,
                    ssl ? CloudErrorType.SslError : CloudErrorType.ConnectionError, 0, null, ex);
            }
        }
    }
}
