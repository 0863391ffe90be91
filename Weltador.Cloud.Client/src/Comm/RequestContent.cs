/*
 * Holds the resource a call is for, which CallRequest also uses to build the URL, plus an optional
 * upload stream and its format. CallRequest calls CreateHttpContent for POST, PUT and PATCH to get
 * the body.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using Weltador.Cloud.Client.Types;

namespace Weltador.Cloud.Client.Comm
{
    /// <summary>
    /// The resource a call is about and the body it sends: the resource as JSON (or its own
    /// serialization), or a stream for uploads.
    /// </summary>
    public class RequestContent<T> where T : BaseResource
    {
        public RequestContent(T resource)
        {
            Resource = resource;
        }

        public RequestContent(T resource, Stream stream, DataFormat format) : this(resource)
        {
            Stream = stream;
            Format = format;
        }

        public T Resource { get; private set; }

        public Stream Stream { get; private set; }

        public DataFormat Format { get; private set; }

        internal HttpContent CreateHttpContent()
        {
            // A stream takes precedence over the resource. Any format other than Binary is
            // labelled as JSON.
            if (Stream != null)
            {
                // The stream is not rewound here; CallRequest rewinds a seekable stream before a
                // retry.
                var streamContent = new StreamContent(Stream);
                streamContent.Headers.ContentType = new MediaTypeHeaderValue(Format == DataFormat.Binary ? "application/octet-stream" : "application/json");
                return streamContent;
            }

            var custom = Resource as ICustomResourceSerializer;
            var json = custom != null ? custom.SerializeToJsonString() : JsonConvert.SerializeObject(Resource, ResourceContractResolver.Settings);
            // An empty serialization sends no body at all, rather than an empty JSON string.
            return string.IsNullOrEmpty(json) ? null : new StringContent(json, Encoding.UTF8, "application/json");
        }
    }
}
