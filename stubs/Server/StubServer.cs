// Stand-in for the backend server: the HTTP side (headers, sessions, routes) on 127.0.0.1, answering the calls of the app's cloud client.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace WeltadorServerStub
{
    public sealed class StubServer : IDisposable
    {
        private const string AuthorizationHeader = "X-WELTADORCloud-Authorization";
        private const string OpenIdTokenHeader = "X-WELTADORCloud-AuthToken";
        private const string AuthorizationErrorHeader = "X-WELTADORCloud-AuthorizationError";
        private const string ResourceErrorHeader = "X-WELTADORCloud-ResourceError";
        private const string CloudErrorHeader = "X-WELTADORCloud-CloudError";
        private const string AuthenticatePrefix = "authenticate:";
        private const string SessionPrefix = "session:";
        private const string InvalidCredentials = "Invalid username/password";

        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly HttpListener _listener = new HttpListener();
        private readonly RSA _rsa = RSA.Create(2048);
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private readonly RemoteAssistance _remoteAssistance;
        private readonly OpenIdProvider _openId;

        public StubServer(DataStore store, int port)
        {
            Store = store;
            _remoteAssistance = new RemoteAssistance(store);
            _openId = new OpenIdProvider(store, _sessions);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Address);
        }

        public DataStore Store { get; }

        public string Address { get; }

        private string PublicKey => Convert.ToBase64String(_rsa.ExportRSAPublicKey());

        public Action<string> Log { get; set; }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
            _rsa.Dispose();
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            // Each connection is closed after its answer: HttpListener drops one idle for about 15 s, which cut the phone's pooled connection under its next request.
            response.KeepAlive = false;
            try
            {
                var body = ReadBody(request);
                Route(request.HttpMethod, path, request, response, body);
            }
            catch (StubError e)
            {
                WriteError(response, e.Status, e.Header, e.Code, e.Message);
            }
            catch (Exception e)
            {
                WriteError(response, 500, ResourceErrorHeader, "SERVER_ERROR", e.Message);
            }
            Log?.Invoke(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + response.StatusCode);
            try
            {
                response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private void Route(string method, string path, HttpListenerRequest request, HttpListenerResponse response, byte[] body)
        {
            var segment = path.Substring(path.LastIndexOf('/') + 1);

            if (path.EndsWith("/stub/deactivate", StringComparison.OrdinalIgnoreCase))
            {
                Store.Deactivate(int.Parse(request.QueryString["deviceId"]));
                WriteJson(request, response, new JsonObject { ["value"] = true });
                return;
            }
            if (path.EndsWith("/stub/insert", StringComparison.OrdinalIgnoreCase))
            {
                Store.InsertRow(request.QueryString["table"], JsonNode.Parse(body).AsObject(), request.QueryString["send"] == "true");
                WriteJson(request, response, new JsonObject { ["value"] = true });
                return;
            }
            if (segment.Contains("PublicKey", StringComparison.OrdinalIgnoreCase))
            {
                WriteJson(request, response, new JsonObject { ["value"] = PublicKey });
                return;
            }

            // The root of the resources answers the client's question for the identity provider (404: basic login only).
            if (method == "GET" && path.EndsWith("/projection/v1/", StringComparison.Ordinal))
            {
                WriteJson(request, response, _openId.Discovery(Address) ?? throw new StubError(404, ResourceErrorHeader, "RESOURCE_NOT_FOUND", "No identity provider: basic login"));
                return;
            }
            if (path.StartsWith("/openid/", StringComparison.Ordinal))
            {
                var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                switch (segment)
                {
                    case "auth":
                        // Any response_type, client_id and scope are accepted here: a login_hint
                        // naming a known user gets a code whatever they are. An OAuth 2.0 server
                        // instead answers a response_type it does not support with
                        // unsupported_response_type.
                        response.Redirect(_openId.Authorize(request.QueryString));
                        return;
                    case "token":
                        // The code_verifier is checked only by S256, hashing it and comparing with
                        // the stored challenge, whatever code_challenge_method the sign-in sent.
                        // Under RFC 7636 a missing method means plain, where the verifier must
                        // equal the challenge as sent.
                        var tokens = _openId.Token(form);
                        if (tokens == null)
                            response.StatusCode = 400;
                        // Every refused request gets invalid_grant, an unknown grant_type
                        // included. RFC 6749 answers a grant_type the server does not support with
                        // unsupported_grant_type, and missing parameters with invalid_request.
                        WriteJson(request, response, tokens ?? new JsonObject { ["error"] = "invalid_grant" });
                        return;
                    case "logout":
                        _openId.Logout(form);
                        response.StatusCode = 204;
                        return;
                }
            }

            var user = Authenticate(request, response, out var sessionId);

            if (segment == "Weltador.Cloud.BaseResources.ClientSession")
            {
                if (method == "DELETE")
                {
                    lock (_sessions)
                        _sessions.Remove(sessionId);
                    response.StatusCode = 204;
                }
                else
                {
                    WriteJson(request, response, new JsonObject { ["value"] = SessionPrefix + sessionId });
                }
                return;
            }

            if (path.Contains("MobileClientRuntime.svc/", StringComparison.OrdinalIgnoreCase))
            {
                var json = body.Length > 0 ? JsonNode.Parse(body) as JsonObject : null;
                var call = segment.Split('(')[0];
                switch (call)
                {
                    case "GetCurrentUserId":
                        WriteJson(request, response, new JsonObject { ["@odata.context"] = "$metadata#Edm.String", ["value"] = user });
                        return;
                    case "ActivateDevice":
                        var activation = json ?? new JsonObject();
                        activation["DeviceId"] = Store.Activate(user);
                        WriteJson(request, response, new JsonObject { ["value"] = new JsonArray(activation) });
                        return;
                    case "SynchronizeNow":
                        Store.RequestInitialization(Store.CheckDevice(user, json));
                        WriteJson(request, response, new JsonObject { ["value"] = true });
                        return;
                    case "SignAndFetch":
                        var messages = Store.SignAndFetch(Store.CheckDevice(user, json), json, TopQuery(request));
                        WriteJson(request, response, new JsonObject { ["value"] = messages });
                        return;
                    case "MetaData":
                        Store.CheckDevice(user, json);
                        WriteJson(request, response, Store.Metadata ?? throw new StubError(404, ResourceErrorHeader, "RESOURCE_NOT_FOUND", "No metadata"));
                        return;
                    case "PushRegistry":
                        WriteJson(request, response, Store.RegisterPush(Store.CheckDevice(user, json), json));
                        return;
                    case "GetBrandingPropertyList":
                        WriteJson(request, response, new JsonObject { ["value"] = new JsonArray() });
                        return;
                }
            }

            if (path.Contains("RemoteAssistance.svc/", StringComparison.OrdinalIgnoreCase))
            {
                WriteJson(request, response, _remoteAssistance.Handle(user, segment, body.Length > 0 ? JsonNode.Parse(body) as JsonObject : null,
                    int.TryParse(request.QueryString["$skip"], out var skip) ? skip : 0, TopQuery(request)));
                return;
            }

            if (method == "GET" && Store.TryGetFile(path, request.Url.Query, out var bytes))
            {
                response.ContentType = "application/octet-stream";
                WriteBytes(request, response, bytes);
                return;
            }
            if ((method == "PUT" || method == "PATCH" || method == "POST") && !IsJson(request.ContentType))
            {
                Store.PutFile(path, request.Url.Query, body);
                response.StatusCode = 204;
                return;
            }
            throw new StubError(404, ResourceErrorHeader, "RESOURCE_NOT_FOUND", "RESOURCE_NOT_FOUND: " + method + " " + path);
        }

        /// <summary>
        /// Returns the user of the request: a valid "authenticate:" token opens a new session (sent back in the
        /// authorization header), a "session:" value or an OpenID access token (AuthToken header) names an open one;
        /// anything else is refused with 401.
        /// </summary>
        private string Authenticate(HttpListenerRequest request, HttpListenerResponse response, out string sessionId)
        {
            var value = request.Headers[OpenIdTokenHeader] ?? request.Headers[AuthorizationHeader] ?? string.Empty;
            if (value.StartsWith(AuthenticatePrefix, StringComparison.OrdinalIgnoreCase))
            {
                var parts = value.Substring(AuthenticatePrefix.Length).Split('^');
                if (parts.Length < 3)
                    throw new StubError(401, AuthorizationErrorHeader, "INVALID_CREDENTIALS", InvalidCredentials);
                var user = Store.CheckPassword(parts[0], parts[1], DecryptPassword(parts[2]));
                if (user == null)
                    throw new StubError(401, AuthorizationErrorHeader, "INVALID_CREDENTIALS", InvalidCredentials);
                sessionId = Guid.NewGuid().ToString("N");
                lock (_sessions)
                    _sessions[sessionId] = user;
                response.Headers[AuthorizationHeader] = SessionPrefix + sessionId;
                return user;
            }

            sessionId = value;
            while (sessionId.StartsWith(SessionPrefix, StringComparison.OrdinalIgnoreCase))
                sessionId = sessionId.Substring(SessionPrefix.Length);
            lock (_sessions)
            {
                if (sessionId.Length > 0 && _sessions.TryGetValue(sessionId, out var user))
                    return user;
            }
            throw new StubError(401, CloudErrorHeader, "SESSION_EXPIRED", "SESSION_EXPIRED: No valid session, authenticate again");
        }

        /// <summary>
        /// The password part of the token: base64 of the password encrypted with this server's public key
        /// (RSA-OAEP, as the Windows client does it), or, failing that, the password as sent.
        /// </summary>
        private string DecryptPassword(string part)
        {
            try
            {
                var cipher = Convert.FromBase64String(part);
                foreach (var padding in new[] { RSAEncryptionPadding.OaepSHA1, RSAEncryptionPadding.OaepSHA256, RSAEncryptionPadding.Pkcs1 })
                {
                    try
                    {
                        return Encoding.UTF8.GetString(_rsa.Decrypt(cipher, padding));
                    }
                    catch (CryptographicException)
                    {
                    }
                }
            }
            catch (FormatException)
            {
            }
            return part;
        }

        private static int TopQuery(HttpListenerRequest request)
        {
            return int.TryParse(request.QueryString["$top"], out var top) ? top : 0;
        }

        private static bool IsJson(string contentType)
        {
            return string.IsNullOrEmpty(contentType) || contentType.Contains("json", StringComparison.OrdinalIgnoreCase);
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
                return Array.Empty<byte>();
            using (var buffer = new MemoryStream())
            {
                var input = request.InputStream;
                if ((request.Headers["Content-Encoding"] ?? string.Empty).Contains("gzip", StringComparison.OrdinalIgnoreCase))
                    input = new GZipStream(input, CompressionMode.Decompress);
                input.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static void WriteJson(HttpListenerRequest request, HttpListenerResponse response, JsonNode json)
        {
            response.ContentType = "application/json; charset=utf-8";
            WriteBytes(request, response, Encoding.UTF8.GetBytes(json.ToJsonString(JsonOptions)));
        }

        private static void WriteBytes(HttpListenerRequest request, HttpListenerResponse response, byte[] bytes)
        {
            if ((request.Headers["Accept-Encoding"] ?? string.Empty).Contains("gzip", StringComparison.OrdinalIgnoreCase))
            {
                using (var buffer = new MemoryStream())
                {
                    using (var gzip = new GZipStream(buffer, CompressionLevel.Fastest, true))
                        gzip.Write(bytes, 0, bytes.Length);
                    bytes = buffer.ToArray();
                }
                response.AddHeader("Content-Encoding", "gzip");
            }
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteError(HttpListenerResponse response, int status, string header, string code, string message)
        {
            try
            {
                response.StatusCode = status;
                response.Headers[header] = new string(message.Select(c => c < ' ' || c > '~' ? ' ' : c).ToArray());
                response.ContentType = "application/json; charset=utf-8";
                var error = new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message, ["details"] = new JsonArray() } };
                var bytes = Encoding.UTF8.GetBytes(error.ToJsonString(JsonOptions));
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (InvalidOperationException)
            {
                // Headers already sent.
            }
        }
    }

    /// <summary>
    /// An error answer: HTTP status, the X-WELTADORCloud-* header that carries it, and an ODataErrorResponse body.
    /// </summary>
    public sealed class StubError : Exception
    {
        private const string AppErrorHeader = "X-WELTADORCloud-AppError";

        public StubError(int status, string header, string code, string message) : base(message)
        {
            Status = status;
            Header = header;
            Code = code;
        }

        public int Status { get; }

        /// <summary>
        /// An application error (400): the code leads the message, which is what the client looks for.
        /// </summary>
        public static StubError App(string code, string text)
        {
            return new StubError(400, AppErrorHeader, code, code + ": " + text);
        }

        public string Header { get; }

        public string Code { get; }
    }
}
