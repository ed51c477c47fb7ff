using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EikonDM.Tests.InfoNetwork
{
    /// <summary>
    /// HTTP server on 127.0.0.1 for one test: the handler gets the request and its body and
    /// returns the status code and the reply body.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<HttpListenerRequest, string, Tuple<int, string>> _handler;

        public LocalServer(Func<HttpListenerRequest, string, Tuple<int, string>> handler)
        {
            _handler = handler;
            // Port 0 lets the OS pick a free port. The probe is stopped so HttpListener can bind
            // that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Url ends with "/", which HttpListener requires of a prefix.
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                string body;
                // The whole body is read before the handler runs, so the handler gets it as a
                // string.
                using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                var reply = _handler(context.Request, body);
                // A null reply body is sent as empty.
                var bytes = Encoding.UTF8.GetBytes(reply.Item2 ?? string.Empty);
                context.Response.StatusCode = reply.Item1;
                // No keep-alive and an exact length, so each reply ends cleanly and the client
                // opens a new connection per request.
                context.Response.KeepAlive = false;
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
