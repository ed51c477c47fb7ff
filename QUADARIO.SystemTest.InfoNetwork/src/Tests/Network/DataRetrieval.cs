/*
 * Checks that a snapshot data request to the platform answers for a random equity RIC. It reads
 * the request URL from configuration and a session cookie, then posts a SOAP envelope asking for
 * that RIC's identifier field, and passes when the response text contains the RIC. GetValue and
 * RunTestCase both run StartTestLogic on a worker task and wait for it, and the outcome string
 * lands in the shared raw field. Failure reasons travel through the ErrorCause variable and the
 * chosen RIC through RIC.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Threading.Tasks;
using System.Xml;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    public class DataRetrieval:BaseTestCaseRealtime<bool>
    {
        /// <summary>
        /// Holds the "Pass"/"Fail" string that StartTestLogic writes on the worker task; callers
        /// read it only after Wait returns.
        /// </summary>
        private string raw;

        public DataRetrieval() : base("DEX2RETRIE")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_50;
            _groupId = "#group.dex2";
            _testId = "50";
            _groupName = "network";
            // RIC starts empty and is replaced in TestLogic once a RIC is picked, so a run that
            // fails earlier keeps the empty value.
            SetVariable("RIC", "");
        }

        /// <summary>
        /// Boolean result this test reports when real-time initialisation fails: false, the same as
        /// a failed retrieval.
        /// </summary>
        public override bool GetFailedInitRealtimeResult()
        {
            return false;
        }

        /// <summary>
        /// Turns any exception escaping TestLogic into "Fail", with the exception message stored as
        /// ErrorCause, so the out value is assigned on both paths.
        /// </summary>
        public void StartTestLogic(string url, string cookie, out string ret)
        {
            try
            {
                ret = TestLogic(url, cookie);
            }
            catch (Exception e)
            {
                ret = "Fail";
                SetVariable("ErrorCause", e.Message);
            }
        }

        protected override void GetValue()
        {
            // An empty URL fails the test early, before any network call is made.
            string dex2Url = Kobra.GetKobraConfigPropertyValue("DEX2/REQUESTURL");
            if (dex2Url == string.Empty)
            {
                RawValue = "Fail";
                SetVariable("ErrorCause", "Can't retrieve platform URL");
                return;
            }

            string cookie = Internet.GetiPlanetDirectoryPro();
            if (cookie == string.Empty)
            {
                RawValue = "Fail";
                SetVariable("ErrorCause", "Cookie is null");
                return;
            }

            // Runs the request on a pool thread and blocks until it finishes; raw is read only
            // after Wait, so the worker's write is visible here.
            var task = Task.Factory.StartNew(() => StartTestLogic(dex2Url, cookie, out raw));
            task.Wait();

            RawValue = raw;
        }

        /// <summary>
        /// Fills the %FIELD% and %RIC% placeholders by text replacement. For example, RIC "ABC.N"
        /// and field "RI.ID.RIC" become the identifiers and formula element contents.
        /// </summary>
        private string CreateDex2RequestSoapenvelope(string ric, string field)
        {
            string template =   @"<soapenv:Envelope xmlns:soapenv='http://schemas.xmlsoap.org/soap/envelope/' xmlns='http://schemas.example/ns/2007/07/snapshot' >
                                        <soapenv:Header/>
                                        <soapenv:Body>
                                        <asyncReq>
                                             <select productID='QUICKCHARTS' lang='en-US'>
                                                   <formula>%FIELD%</formula>
                                                   <identifiers>%RIC%</identifiers>
                                                   <output>Col,|Va,Row,In-|</output>
                                             </select>
                                      </asyncReq>
                                    </soapenv:Body>
                                </soapenv:Envelope>";
            template = template.Replace("%RIC%", ric);
            template = template.Replace("%FIELD%", field);
            return template;
        }
        private string TestLogic(string dex2CpUrl, string cookie)
        {
            // Stays "Fail" unless the response contains the RIC; each early exit or caught
            // exception leaves it so and records ErrorCause instead.
            string ret = "Fail";
            string ric = RicSelection.GetRandomRic("EQU");
            // Drops one leading slash, so "/ABC.N" becomes "ABC.N", both in the request and in the
            // later Contains check.
            if (ric.StartsWith("/"))
                ric = ric.Remove(0, 1);
            string field = "RI.ID.RIC";
            SetVariable("RIC", ric);
            // The configured value is a platform URL that must be turned into an HTTP URL; an
            // empty translation ends the test as "Fail".
            var requestUrl = Kobra.CpUrlToHttpUrl(dex2CpUrl);
            if (requestUrl == string.Empty)
            {
                SetVariable("ErrorCause", "Can't translate platform URL to http URL");
                return ret;
            }

            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)Internet.CreateWebRequest(requestUrl);
                if (webRequest != null)
                {
                    webRequest.Method = "POST";
                    webRequest.Accept = "*/*";
                    webRequest.ContentType = "text/xml; charset=utf-8";
                    webRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
                    webRequest.Headers.Add("SOAPAction", "\"url\"");
                    // Bypasses caches so each run reaches the server.
                    webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                    // Bounded as the other network tests' requests are, so a platform that never
                    // answers fails the test instead of blocking Wait in the callers.
                    webRequest.Timeout = 5000;
                    webRequest.KeepAlive = true;
                    // Cookie URI keeps only the scheme and host, dropping path and port, so the
                    // session cookie applies to any path on that host.
                    string baseFullUri = webRequest.RequestUri.Scheme + "://" + webRequest.RequestUri.Host;
                    webRequest.CookieContainer = new CookieContainer();
                    webRequest.CookieContainer.Add(new Uri(baseFullUri), new Cookie("iPlanetDirectoryPro", cookie));
                    // Set gzip & Delfate
                    webRequest.AutomaticDecompression = ("gzip,deflate".ToUpper().Contains("GZIP") ? DecompressionMethods.GZip : DecompressionMethods.None) | ("gzip,deflate".ToUpper().Contains("DEFLATE") ? DecompressionMethods.Deflate : DecompressionMethods.None);

                    // prepare soap to send
                    XmlDocument document = new XmlDocument();
                    // LoadXml parses the filled envelope, so a RIC that breaks the XML throws here
                    // and is reported through the catch below.
                    document.LoadXml(CreateDex2RequestSoapenvelope(ric, field));
                    using (var steam = webRequest.GetRequestStream())
                    {
                        document.Save(steam);
                    }

                    // GetResponse throws on error HTTP statuses and on the 5000 ms timeout; those
                    // exceptions reach the catch, and their message becomes ErrorCause.
                    using (var response = webRequest.GetResponse())
                    {
                        Stream docStream = response.GetResponseStream();
                        if (docStream == null)
                        {
                            SetVariable("ErrorCause", "Can't get http response");
                            return ret;
                        }

                        using (StreamReader rd = new StreamReader(docStream))
                        {
                            string responseStr=rd.ReadToEnd();
                            // Passing only needs the RIC text to appear anywhere in the
                            // decompressed body; the returned field value itself is not checked.
                            if (responseStr.Contains(ric))
                            {
                                ret = "Pass";
                            }
                            else
                            {
                                SetVariable("ErrorCause", "Response data error");
                            }
                        }
                    }

                }
                else
                {
                    SetVariable("ErrorCause", "Can't create http request");
                }

            }
            catch (Exception e)
            {
                SetVariable("ErrorCause", e.Message);
            }
            return ret;
        }

        protected override void ProcessValue()
        {
            _resultID = "tr.50.default";
            // Only "Pass" passes; "Fail", any other text and null all fall to the default Fail
            // case.
            switch (RawValue)
            {
                case "Pass":
                    _status = TestStatus.Pass;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_RST_PASS_WRIC;
                    break;
                default:
                    _status = TestStatus.Fail;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_RST_FAIL_WRIC_WCAUSE;
                    break;
            }
        }

        /// <summary>
        /// Same flow as GetValue, but it returns a bool and sets no ErrorCause for its two early
        /// exits.
        /// </summary>
        protected override bool RunTestCase()
        {
            string dex2Url = Kobra.GetKobraConfigPropertyValue("DEX2/REQUESTURL");
            if (dex2Url == string.Empty)
            {
                return false;
            }
            string cookie = Internet.GetiPlanetDirectoryPro();
            if (cookie == string.Empty)
            {
                return false;
            }

            var task = Task.Factory.StartNew(() => StartTestLogic(dex2Url, cookie, out raw));
            task.Wait();

            return raw == "Pass";
        }
    }
}
