/*
 * Sends calls for a resource that writes and reads its own JSON, through CallRequest with one
 * retry after a refused session. Each call sets paging and an optional ETag, which is sent as
 * If-Match. It then reads the whole body while the reply is still open and hands it to the
 * resource: DeserializeJsonString for text, EmptyResponseHandling for a blank body.
 */
using System.Threading;
using System.Threading.Tasks;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using Weltador.Cloud.Client.Types;

namespace Weltador.Cloud.Client.Comm
{
    /// <summary>
    /// Calls on a resource that writes its own body and reads its own reply; the result is what
    /// the resource makes of the reply.
    /// </summary>
    public class CustomSerializedResourceProxy<T> where T : BaseResource, ICustomResourceSerializer
    {
        private readonly ContextProvider _context;
        private readonly T _resource;

        public CustomSerializedResourceProxy(T resource) : this(ContextProvider.GetCurrent(), resource)
        {
        }

        public CustomSerializedResourceProxy(ContextProvider context, T resource)
        {
            _context = context;
            _resource = resource;
        }

        public Task<object> ExecuteGetAsync(int page, int pageSize, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ExecuteAsync(HttpMethodType.Get, page, pageSize, null, cancellationToken);
        }

        /// <summary>
        /// Here eTag comes after the token, unlike in the other methods, so pass it by name.
        /// </summary>
        public Task<object> ExecutePostAsync(int page, int pageSize, CancellationToken cancellationToken = default(CancellationToken), string eTag = null)
        {
            return ExecuteAsync(HttpMethodType.Post, page, pageSize, eTag, cancellationToken);
        }

        public Task<object> ExecutePutAsync(string eTag = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Calls made with a page size of 0 get no $skip or $top.
            return ExecuteAsync(HttpMethodType.Put, 0, 0, eTag, cancellationToken);
        }

        public Task<object> ExecutePatchAsync(string eTag = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ExecuteAsync(HttpMethodType.Patch, 0, 0, eTag, cancellationToken);
        }

        public Task<object> ExecuteDeleteAsync(string eTag = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ExecuteAsync(HttpMethodType.Delete, 0, 0, eTag, cancellationToken);
        }

        /// <summary>
        /// Get and Delete calls carry no body, so the resource's own serialization is used only for
        /// Post, Put and Patch.
        /// </summary>
        private async Task<object> ExecuteAsync(HttpMethodType method, int page, int pageSize, string eTag, CancellationToken cancellationToken)
        {
            var request = CallRequest<T>.ForResource(_context, new RequestContent<T>(_resource), method);
            request.Page = page;
            request.PageSize = pageSize;
            request.ETag = eTag;
            using (var response = await request.ExecuteRequestWithRetryAsync(cancellationToken).ConfigureAwait(false))
            {
                var json = await response.GetStringContent().ConfigureAwait(false);
                // A blank body goes to EmptyResponseHandling with the success flag. Otherwise the
                // result is whatever object the resource builds from the text.
                return string.IsNullOrWhiteSpace(json)
                    ? _resource.EmptyResponseHandling(response.IsSuccess)
                    : _resource.DeserializeJsonString(json);
            }
        }
    }
}
