// Stand-in for the time-series COM interop (type library TSI6), which is not available here.
// A connection reads the first http(s) URL found in its configuration XML (attribute or element
// text) and talks plain HTTP to that time-series server.
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace TSI6
{
    public interface TsiConnectInfo
    {
        string Configuration { get; set; }
        string Client { get; set; }
    }

    public class TsiConnectInfoClass : TsiConnectInfo
    {
        public string Configuration { get; set; }
        public string Client { get; set; }
    }

    public interface TsiSession
    {
        bool IsConnected();
    }

    internal class TsiHttpSession : TsiSession
    {
        internal readonly Uri Server;
        internal readonly string Client;
        internal bool Connected = true;

        internal TsiHttpSession(Uri server, string client)
        {
            Server = server;
            Client = client;
        }

        public bool IsConnected()
        {
            return Connected;
        }
    }

    public class TsiConnectRequest
    {
        private TsiHttpSession _session;

        /// <summary>Connects to the server the configuration names; a COMException when there is none or it does not answer.</summary>
        public TsiSession Connect(TsiConnectInfo info)
        {
            XElement config;
            try
            {
                config = XElement.Parse(info.Configuration);
            }
            catch (System.Xml.XmlException ex)
            {
                throw new COMException("Invalid time-series configuration: " + ex.Message);
            }
            Uri server = config.DescendantsAndSelf().SelectMany(e => e.Attributes().Select(a => a.Value).Concat(e.HasElements ? new string[0] : new[] { e.Value }))
                .Select(v => Uri.TryCreate(v.Trim(), UriKind.Absolute, out Uri u) && u.Scheme.StartsWith("http") ? u : null)
                .FirstOrDefault(u => u != null);
            if (server == null)
                throw new COMException("No time-series server in the configuration.");
            try
            {
                using (WebRequest.Create(server).GetResponse()) { }
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw new COMException("Cannot connect to " + server + ": " + ex.Message);
                ex.Response.Close();
            }
            _session = new TsiHttpSession(server, info.Client);
            return _session;
        }

        public void Disconnect(string reason)
        {
            if (_session != null) _session.Connected = false;
        }
    }
}
