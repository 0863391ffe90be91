/*
 * Serves a test's HTTP calls on a background loop: each request is recorded in Requests, then
 * answered with the next queued reply, or with a 500 when the queue is empty. Tests enqueue
 * replies before making calls and read Requests afterwards, in the order the calls arrived.
 * Disposing closes the listener, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Tests.Bottom
{
    /// <summary>
    /// An HTTP server on a free 127.0.0.1 port that answers each call with the next queued reply
    /// and records what it was sent.
    /// </summary>
    internal sealed class LoopbackServer : IDisposable
    {
        internal sealed class Reply
        {
            public int Status = 200;
            public string Body = "";
            public Dictionary<string, string> Headers = new Dictionary<string, string>();
        }

        internal sealed class Received
        {
            public string Method;
            public string PathAndQuery;
            public WebHeaderCollection Headers;
            public string Body;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentQueue<Reply> _replies = new ConcurrentQueue<Reply>();

        public LoopbackServer()
        {
            // Binding to port 0 lets the system pick a free port, which is released right away so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            // The loop runs on the thread pool, and the constructor returns without waiting for
            // it.
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        public List<Received> Requests { get; } = new List<Received>();

        /// <summary>
        /// A header named twice keeps its last value, because the dictionary is keyed by name.
        /// </summary>
        public void Enqueue(int status, string body = "", params (string Name, string Value)[] headers)
        {
            var reply = new Reply { Status = status, Body = body };
            foreach (var header in headers)
                reply.Headers[header.Name] = header.Value;
            _replies.Enqueue(reply);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // GetContextAsync fails once Dispose has closed the listener, and that ends
                    // the loop.
                    return;
                }

                // The body is read in full and the request recorded before any reply goes out;
                // Requests is locked because the pool thread adds to it.
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    lock (Requests)
                        Requests.Add(new Received
                        {
                            Method = context.Request.HttpMethod,
                            PathAndQuery = context.Request.Url.PathAndQuery,
                            Headers = (WebHeaderCollection)context.Request.Headers,
                            Body = reader.ReadToEnd(),
                        });
                }

                if (!_replies.TryDequeue(out var reply))
                    reply = new Reply { Status = 500 };
                context.Response.StatusCode = reply.Status;
                foreach (var header in reply.Headers)
                    context.Response.AddHeader(header.Key, header.Value);
                var bytes = Encoding.UTF8.GetBytes(reply.Body);
                context.Response.ContentType = "application/json";
                // The length is set before the body is written, so the client reads exactly these
                // bytes.
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
