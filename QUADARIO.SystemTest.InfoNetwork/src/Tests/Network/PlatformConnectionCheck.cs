/*
 * Checks the platform connection by requesting the configured heartbeat URL with the session
 * cookies and turning the outcome into one of three codes. "200" means an OK status, "9" means any
 * other status that came back as a response, and "-1" means the request threw. CreateResultsList
 * ties each code to a result id and status, GetValue stores the code as the raw value, and
 * RunTestCase passes only on "200". A configured value starting with cpurl, in any letter case, is
 * translated to an HTTP URL first.
 */
using System;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    public class PlatformConnectionCheck : BaseTestCase<bool>
    {
        /// <summary>
        /// These code strings are the raw values matched against the results registered in
        /// CreateResultsList; for example, an OK reply gives "200" and selects the pass result.
        /// </summary>
        private static string PASS = "200";
        private static string FAIL = "-1";
        private static string CONNECTION_PROBLEM = "9";
        
        public PlatformConnectionCheck() : base("ISCONNPRIM")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_92;
            _groupId = "#group.serviceAvailability";
            _testId = "92";
            _groupName = "network";
            CreateResultsList();
        }

        private string TestLogic()
        {
            // Starts as the connection-problem code, but every path through the try below
            // overwrites it.
            var ret = CONNECTION_PROBLEM;
            string ricServicecheckurlValue = "";
            string ricURLToCheck = "";

            Logger.Trace("PlatformConnectionCheck.GetValue() Retriveing URL");
            ricServicecheckurlValue = Kobra.GetKobraConfigPropertyValue("RDE_SSO_HEARTBEAT_URL");

            Logger.Trace("PlatformConnectionCheck.GetValue() Check and translate CPURL"); 
            ricURLToCheck = TranslateToCPURL(ricServicecheckurlValue);
            try
            {
                var webRequest = Internet.CreateWebRequest(ricURLToCheck) as System.Net.HttpWebRequest;
                webRequest.Timeout = 5000;

                if (webRequest != null)
                {
                    Internet.SetCookies(webRequest);                    
                }

                // The response is disposed after use. The URI it reports, which after redirects
                // can differ from the request URL, becomes the first error parameter.
                using (var webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse())
                {
                    // The status is compared by its enum name, so HttpStatusCode.OK gives "OK".
                    // Error statuses usually arrive instead as exceptions from GetResponse and end
                    // as "-1".
                    ret = CheckConnectionResponse(webResponse.StatusCode.ToString());
                    _errorParameter1 = webResponse.ResponseUri.ToString();               
                }
            }
            catch (Exception ex)
            {
                Logger.Error("PlatformConnectionCheck.GetValue() Error: " + ex.Message);
                ret = FAIL;
            }

            return ret;
        }

        protected override void GetValue()
        {
            RawValue = TestLogic();
        }

        /// <summary>
        /// Null stays null, and so does any string shorter than five characters. A value starting
        /// with "cpurl" in any letter case is translated, and anything else is returned unchanged.
        /// </summary>
        private static string TranslateToCPURL(string url)
        {
            string cpUrl = null;
            if(url == null) return null;
            if (url.Length >= 5)
            {
                if ("cpurl".Equals(url.Substring(0, 5).ToLower()))     //checks that it's not already translated - we cannot take it for granted
                {
                    cpUrl = Kobra.CpUrlToHttpUrl(url);
                }
                else
                {
                    cpUrl = url;
                }
            }
            return cpUrl;
        }

        /// <summary>
        /// Only "OK" passes. Each listed error status, and any other name such as "NoContent" or
        /// "Accepted", is logged as a warning and returns the connection-problem code.
        /// </summary>
        private string CheckConnectionResponse(string status)
        {
            switch (status)
            {
                case "OK":
                    return PASS;
                case "BadRequest":
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 400 (Bad request)");
                    return CONNECTION_PROBLEM;
                case "Gone":
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 410 (Request resource is no longer available)");
                    return CONNECTION_PROBLEM;
                case "Forbidden":
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 403 (Server refuses to fulfill the request)");
                    return CONNECTION_PROBLEM;
                case "NotFound":
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 404 (The requested resource does not exist on the server)");
                    return CONNECTION_PROBLEM;
                case "InternalServerError":
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 500 (A generic error has occurred on the server)");
                    return CONNECTION_PROBLEM;
                case "BadGateway":
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 502 (An intermediate proxy server received a bad response from another proxy or the origin server)");
                    return CONNECTION_PROBLEM;
                case "ServiceUnavailable":
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 503 (The server is temporarily unavailable)");
                    return CONNECTION_PROBLEM;
                case "GatewayTimeout":
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 504 (An intermediate proxy server timed out while waiting for a response from another proxy or the origin server)");
                    return CONNECTION_PROBLEM;
                case "HttpVersionNotSupported":
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 505 (The requested HTTP version is not supported by the server");
                    return CONNECTION_PROBLEM;
                default:
                    Logger.Warning("PlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem");
                    return CONNECTION_PROBLEM;
            }
        }

        /// <summary>
        /// Codes are registered as result keys; both failure codes give a Fail status but carry
        /// different messages.
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult(CONNECTION_PROBLEM, "test.92.connection_error", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_92_0, null));
            AddTestResult(new TestResult(FAIL, "test.92.fail", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_92_1, null));
            AddTestResult(new TestResult(PASS, "test.92.pass", TestStatus.Pass, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_92_2, null));            
        }
        protected override bool RunTestCase()
        {
            return (TestLogic() == PASS);        
        }
    }
}
