/*
 * Wraps one HttpResponseMessage from CallRequest. Status and headers are read directly, and the
 * body is read as a stream, as bytes or as UTF-8 text, unpacked from gzip when the content
 * encoding says so. CallRequest asks GetErrorAsync about every reply. CreateError gathers errors
 * from four error headers and an OData body, makes the first one the main ErrorInfo with the rest
 * as its details, and builds one CloudException. The reply owns the message, so disposing it
 * closes the body and its connection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Exceptions;

namespace Weltador.Cloud.Client.Comm
{
    /// <summary>
    /// A server reply. Gzip bodies are unpacked when read.
    /// </summary>
    public sealed class CallResponse : IDisposable
    {
        private readonly HttpResponseMessage _message;

        internal CallResponse(HttpResponseMessage message)
        {
            _message = message;
        }

        public HttpStatusCode StatusCode => _message.StatusCode;

        public bool IsSuccess => _message.IsSuccessStatusCode;

        public string GetHeader(string name)
        {
            // Response headers are checked before content headers, which hold headers such as
            // Content-Type. Several values come back joined by commas, and a header found in
            // neither gives null.
            if (_message.Headers.TryGetValues(name, out var values) ||
                (_message.Content != null && _message.Content.Headers.TryGetValues(name, out values)))
            {
                return string.Join(",", values);
            }
            return null;
        }

        public async Task<Stream> GetStreamContent()
        {
            var stream = await _message.Content.ReadAsStreamAsync().ConfigureAwait(false);
            // When gzip is listed in Content-Encoding, the stream is wrapped for decompression, so
            // callers see the unpacked bytes.
            return _message.Content.Headers.ContentEncoding.Contains("gzip")
                ? new GZipStream(stream, CompressionMode.Decompress)
                : stream;
        }

        public async Task<byte[]> GetBinaryContent()
        {
            // Both streams are disposed once the body is copied, so the whole body ends up in
            // memory.
            using (var stream = await GetStreamContent().ConfigureAwait(false))
            using (var buffer = new MemoryStream())
            {
                await stream.CopyToAsync(buffer).ConfigureAwait(false);
                return buffer.ToArray();
            }
        }

        public async Task<string> GetStringContent()
        {
            // Decodes as UTF-8 whatever charset Content-Type names.
            return Encoding.UTF8.GetString(await GetBinaryContent().ConfigureAwait(false));
        }

        public void Dispose()
        {
            _message.Dispose();
        }

        /// <summary>
        /// The error the reply reports in its error headers or ODataErrorResponse body, or in its
        /// status alone; null for a successful reply that reports none.
        /// </summary>
        internal async Task<CloudException> GetErrorAsync()
        {
            // The body is read only for a failure status, so a successful reply keeps its body
            // unread, including a streamed download. Error headers on a successful reply still
            // produce an exception.
            var body = IsSuccess ? null : await GetStringContent().ConfigureAwait(false);
            return CreateError(StatusCode, _message.ReasonPhrase, GetHeader, body);
        }

        internal static CloudException CreateError(HttpStatusCode statusCode, string reasonPhrase, Func<string, string> header, string body)
        {
            var errors = new List<ErrorInfo>();
            // Headers are taken in this fixed order, then the body comes last. That order decides
            // which error becomes the main one and which error type wins.
            AddHeaderError(errors, "Authorization", header(WELTADORCloudHttpHeaderFields.CloudAuthorizationErrorHeader));
            AddHeaderError(errors, "Cloud", header(WELTADORCloudHttpHeaderFields.CloudErrorHeader));
            AddHeaderError(errors, "App", header(WELTADORCloudHttpHeaderFields.AppErrorHeader));
            AddHeaderError(errors, "Resource", header(WELTADORCloudHttpHeaderFields.CloudResourceErrorHeader));
            var bodyError = ReadODataError(body);
            if (bodyError != null)
            {
                errors.Add(bodyError);
            }

            var success = (int)statusCode >= 200 && (int)statusCode < 300;
            // When nothing was found, a 2xx status means no exception. Any other status gets an
            // error built from the status alone: 404 with reason "Not Found" gives code "404" and
            // the message "404: Not Found".
            if (errors.Count == 0)
            {
                if (success)
                {
                    return null;
                }
                errors.Add(new ErrorInfo("Http", ((int)statusCode).ToString(CultureInfo.InvariantCulture), reasonPhrase));
            }

            // The first error found carries the message id and takes every later one as its
            // Details, so the ErrorInfo given to CloudException holds all of them.
            var error = errors[0];
            error.MessageId = header(WELTADORCloudHttpHeaderFields.CloudMessageIdHeader);
            foreach (var other in errors.Skip(1))
            {
                error.Details.Add(other);
            }

            // The type comes from the first code that names a CloudErrorType, and if none does,
            // FirstOrDefault yields the enum's zero value. The message puts each error's ToString
            // on its own line.
            var errorType = errors.Select(e => ToErrorType(e.Code)).FirstOrDefault(t => t != CloudErrorType.Generic);
            var message = string.Join(Environment.NewLine, errors.Select(e => e.ToString()));
            return new CloudException(message, errorType, statusCode, error);
        }

        /// <summary>
        /// A header holds "CODE" or "CODE: text"; text without a leading code is kept whole.
        /// </summary>
        private static void AddHeaderError(List<ErrorInfo> errors, string category, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            value = value.Trim();
            // "E42: bad input" gives code "E42" and message "bad input", and "E42" alone gives a
            // code with no message. "Session has ended" has no colon and contains spaces, so it
            // fails the code test and is kept whole as the message. A colon at position 0 is not
            // taken as a separator.
            var colon = value.IndexOf(':');
            var head = colon > 0 ? value.Substring(0, colon) : value;
            if (head.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '-'))
            {
                errors.Add(new ErrorInfo(category, head, colon > 0 ? value.Substring(colon + 1).Trim() : null));
            }
            else
            {
                errors.Add(new ErrorInfo(category, null, value));
            }
        }

        private static ErrorInfo ReadODataError(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return null;
            }

            ODataErrorResponse response;
            try
            {
                response = JsonConvert.DeserializeObject<ODataErrorResponse>(body);
            }
            catch (JsonException)
            {
                return null;
            }

            var error = response?.Error;
            if (error == null || (string.IsNullOrEmpty(error.Code) && string.IsNullOrEmpty(error.Message)))
            {
                return null;
            }

            var info = new ErrorInfo("OData", error.Code, error.Message);
            // These details hang under the body error, which becomes the main error only when no
            // header error came first.
            foreach (var detail in error.Details ?? new ErrorDetail[0])
            {
                info.Details.Add(new ErrorInfo("OData", detail.Code, detail.Message));
            }
            return info;
        }

        /// <summary>
        /// Matches a code such as "CONTRACT_DOES_NOT_EXIST" to the error type of that name; other
        /// codes are Generic.
        /// </summary>
        private static CloudErrorType ToErrorType(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return CloudErrorType.Generic;
            }

            // Separators are dropped before the case-insensitive name match, so
            // "CONTRACT_DOES_NOT_EXIST" is compared as "CONTRACTDOESNOTEXIST".
            var name = new string(code.Where(char.IsLetterOrDigit).ToArray());
            foreach (CloudErrorType type in Enum.GetValues(typeof(CloudErrorType)))
            {
                if (string.Equals(type.ToString(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }
            return CloudErrorType.Generic;
        }
    }
}
