using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// The system test result server, which keeps submitted results and answers with their
    /// reference id. Its address is the COMMON.WEBSERVICES.URL.RSTSERVER.TRR setting.
    /// </summary>
    public class SystemTestServer
    {
        private static readonly SystemTestServer _instance = new SystemTestServer();

        public static SystemTestServer Instance
        {
            get { return _instance; }
        }

        public static string GetTRRUrl()
        {
            return Kobra.CpUrlToHttpUrl(Kobra.GetKobraConfigPropertyValue("COMMON.WEBSERVICES.URL.RSTSERVER.TRR"));
        }

        /// <summary>
        /// The sign-on session cookie the server authenticates a submission with.
        /// </summary>
        public static string GetLoginCookie()
        {
            return Internet.GetiPlanetDirectoryPro();
        }

        /// <summary>
        /// Turns on TLS 1.2, which the server requires.
        /// </summary>
        public void Initialize()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Posts the result document; returns the reference id the server gives it (the text of
        /// its refID element, or the plain answer), or "" when the submission fails.
        /// </summary>
        public string SubmitResult(TestResultDocument document, string url, string cookie)
        {
            try
            {
                var request = (HttpWebRequest)Internet.CreateWebRequest(url);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(url), new Cookie("iPlanetDirectoryPro", cookie));
                byte[] body = new UTF8Encoding(false).GetBytes(document.ToStringWithDeclaration());
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    string answer = reader.ReadToEnd().Trim();
                    if (answer.StartsWith("<"))
                    {
                        XElement refId = XDocument.Parse(answer).Descendants().FirstOrDefault(e => e.Name.LocalName == "refID");
                        answer = refId == null ? string.Empty : refId.Value.Trim();
                    }
                    Logger.Trace("SystemTestServer.SubmitResult(): result submitted, refID = [{0}]", answer);
                    return answer;
                }
            }
            catch (Exception e)
            {
                Logger.Error("SystemTestServer.SubmitResult(): cannot submit to [{0}]: {1}", url, e.Message);
                return string.Empty;
            }
        }
    }
}
