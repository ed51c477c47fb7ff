// STAND-IN: this is not the real update server. It stands in for it in tests: an HttpListener on
// 127.0.0.1 that answers each request with the file of the same path under a folder the test
// fills (update lists, packages, add-ons), accepts posts to paths that have no file, and records
// every request it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UpdateServer
{
    public class RecordedRequest
    {
        public string Method;
        public string Path;
        public string Query;
        public string Cookie;
        public string Body;
    }

    public class UpdateServerStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;
        private readonly List<RecordedRequest> _requests = new List<RecordedRequest>();

        public UpdateServerStandIn(string root)
        {
            _root = root;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public List<RecordedRequest> Requests
        {
            get { lock (_requests) { return new List<RecordedRequest>(_requests); } }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var request = context.Request;
                var recorded = new RecordedRequest
                {
                    Method = request.HttpMethod,
                    Path = request.Url.AbsolutePath,
                    Query = request.Url.Query,
                    Cookie = request.Headers["Cookie"]
                };
                using (var reader = new StreamReader(request.InputStream))
                {
                    recorded.Body = reader.ReadToEnd();
                }
                lock (_requests)
                {
                    _requests.Add(recorded);
                }

                var file = Path.Combine(_root, recorded.Path.TrimStart('/'));
                var response = context.Response;
                if (File.Exists(file))
                {
                    var bytes = File.ReadAllBytes(file);
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else if (request.HttpMethod != "POST")
                {
                    response.StatusCode = 404;
                }
                response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
