/*
 * Sends calls for one resource through CallRequest, retrying once after a refused session, and
 * each call builds its own request in CreateRequest. JSON calls read the whole reply, dispose it,
 * then turn it into resources with ReadResources and the shared DataMember-only serializer. Binary
 * uploads send a stream and report the status. A download keeps its reply and its cancellation
 * source in fields so CancelFileAsStream can stop it, and a newer download replaces them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Types;

namespace Weltador.Cloud.Client.Comm
{
    /// <summary>
    /// Calls on one resource whose body and reply are its DataMember properties as JSON; a list
    /// reply comes under "value". Also moves a resource's files as binary streams.
    /// </summary>
    public class CloudResourceProxy<T> where T : BaseResource
    {
        private readonly ContextProvider _context;
        private readonly T _resource;
        private CancellationTokenSource _transferCancellation;
        private CallResponse _transfer;

        /// <summary>
        /// Binds to the context that is current at construction; a later change of the current
        /// context does not reach this proxy.
        /// </summary>
        public CloudResourceProxy(T resource) : this(ContextProvider.GetCurrent(), resource)
        {
        }

        public CloudResourceProxy(ContextProvider context, T resource)
        {
            _context = context;
            _resource = resource;
        }

        public Task<IEnumerable<T>> ExecuteGetAsync(int page, int pageSize, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ExecuteAsync(HttpMethodType.Get, page, pageSize, cancellationToken);
        }

        public Task<IEnumerable<T>> ExecutePostAsync(int page, int pageSize, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ExecuteAsync(HttpMethodType.Post, page, pageSize, cancellationToken);
        }

        public async Task<T> ExecutePutAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // A page size of 0 turns paging off, and an empty reply gives null.
            return (await ExecuteAsync(HttpMethodType.Put, 0, 0, cancellationToken).ConfigureAwait(false)).FirstOrDefault();
        }

        /// <summary>
        /// Starts the download of the file at the resource name plus fileUri and returns once its
        /// headers are in; the stream is read as the file arrives.
        /// </summary>
        public async Task<CallResponseStream> ExecuteBinaryGetAsOutResponseStream(string fileUri)
        {
            // The reply is not disposed here because the returned stream reads from it. It is kept
            // in _transfer so CancelFileAsStream can close it.
            _transferCancellation = new CancellationTokenSource();
            var request = CreateRequest(new RequestContent<T>(_resource), HttpMethodType.Get, fileUri);
            request.StreamResponse = true;
            // The token is passed only to the send, and StreamResponse makes the call return as
            // soon as the headers arrive, before the body is read.
            _transfer = await request.ExecuteRequestWithRetryAsync(_transferCancellation.Token).ConfigureAwait(false);
            return new CallResponseStream(await _transfer.GetStreamContent().ConfigureAwait(false), _transfer);
        }

        /// <summary>
        /// Stops the download started for this resource and closes its connection.
        /// </summary>
        public Task CancelFileAsStream(string fileUri)
        {
            // Cancelling stops a download still waiting for headers, which then fails as a
            // CloudException. Disposing the reply closes the body stream of a download already
            // under way.
            _transferCancellation?.Cancel();
            _transfer?.Dispose();
            _transfer = null;
            return Task.CompletedTask;
        }

        public Task<bool> ExecuteBinaryPut(string fileUri, Stream stream)
        {
            return ExecuteBinaryAsync(HttpMethodType.Put, fileUri, stream, DataFormat.Binary, null);
        }

        public Task<bool> ExecuteBinaryPatch(string fileUri, Stream stream, DataFormat format, string eTag)
        {
            return ExecuteBinaryAsync(HttpMethodType.Patch, fileUri, stream, format, eTag);
        }

        private async Task<bool> ExecuteBinaryAsync(HttpMethodType method, string fileUri, Stream stream, DataFormat format, string eTag)
        {
            // If the session is renewed, a seekable stream is rewound and sent again; a stream
            // that cannot seek turns the retry off.
            var request = CreateRequest(new RequestContent<T>(_resource, stream, format), method, fileUri);
            request.ETag = eTag;
            using (var response = await request.ExecuteRequestWithRetryAsync().ConfigureAwait(false))
            {
                // A failure status throws from the request as a CloudException rather than coming
                // back here as false.
                return response.IsSuccess;
            }
        }

        private async Task<IEnumerable<T>> ExecuteAsync(HttpMethodType method, int page, int pageSize, CancellationToken cancellationToken)
        {
            var request = CreateRequest(new RequestContent<T>(_resource), method, null);
            request.Page = page;
            request.PageSize = pageSize;
            string json;
            // The body is read in full inside the using block, so the reply is closed before
            // parsing starts.
            using (var response = await request.ExecuteRequestWithRetryAsync(cancellationToken).ConfigureAwait(false))
            {
                json = await response.GetStringContent().ConfigureAwait(false);
            }
            return ReadResources(json, _resource.SingleResponse);
        }

        private CallRequest<T> CreateRequest(RequestContent<T> content, HttpMethodType method, string urlSuffix)
        {
            var request = CallRequest<T>.ForResource(_context, content, method);
            request.UrlSuffix = urlSuffix;
            return request;
        }

        /// <summary>
        /// An empty reply gives no resources; a list may come bare or under "value".
        /// </summary>
        internal static IEnumerable<T> ReadResources(string json, bool singleResponse)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return Enumerable.Empty<T>();
            }

            // "[{..},{..}]" gives two resources. "{"value":[..]}" gives its items, unless
            // singleResponse is set, in which case the whole object becomes one resource. An
            // object without a "value" array also becomes one resource. Text that is not JSON
            // throws from JToken.Parse.
            var token = JToken.Parse(json);
            var list = token as JArray;
            if (list == null && !singleResponse && token is JObject obj)
            {
                list = obj["value"] as JArray;
            }
            if (list != null)
            {
                // ToList builds the list now, so the JSON is not walked again each time the result
                // is enumerated.
                return list.Select(item => item.ToObject<T>(ResourceContractResolver.Serializer)).ToList();
            }
            return new[] { token.ToObject<T>(ResourceContractResolver.Serializer) };
        }
    }
}
