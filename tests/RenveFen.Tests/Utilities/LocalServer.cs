/*
 * Serves canned HTTP replies on a free loopback port so client calls can be tested end to end. The
 * constructor starts the listener and a background thread, which records each request as method,
 * path and body, then writes back the status and body that the supplied function returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RenveFen.Tests.Utilities
{
    /// <summary>A local HTTP server answering each request through <paramref name="answer"/> (status, body).</summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();
        public readonly string Url;

        public LocalServer(Func<HttpListenerRequest, string, Tuple<int, string>> answer)
        {
            // Port 0 lets the system pick a free port; the probe is stopped at once so
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://localhost:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // Closing the listener makes GetContext throw, which ends the thread.
                    try { context = _listener.GetContext(); } catch { return; }
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                    // Requests is filled from the listener thread, so additions take a lock.
                    lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body);
                    var reply = answer(context.Request, body);
                    var bytes = Encoding.UTF8.GetBytes(reply.Item2);
                    // The status is set before writing, since the headers go out with the first
                    // bytes of the body.
                    context.Response.StatusCode = reply.Item1;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();
    }
}
