using System;
using System.Net;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.SubGroups;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// Verify all NetworkCapabilities SubGroup
    /// </summary>
    public class NetworkCapabilities : SubGroup
    {
        public NetworkCapabilities(DisplayableList list) : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_WEBSERVICES;
            _parentGroupId = "#group.network";
            _groupId = "#group.webservices";
            _groupName = "network";

            // This subgroup holds only the HTTP/1.1 test.
            list.Add(new HTTP11ServiceAvailability());            
        }
    }

    /// <summary>
    /// HTTP11SA                
    /// Verify the HTTP11ServiceAvailability TestCase
    /// </summary>
    public class HTTP11ServiceAvailability : BaseTestCase<bool>
    {
        /// <summary>
        /// Raw values are strings so that ProcessValue and RunTestCase compare against the same
        /// constants.
        /// </summary>
        private const string PASS = "1";
        private const string FAIL = "-1";

        /// <summary>
        /// Constructor
        /// </summary>
        public HTTP11ServiceAvailability()
            : base("HTTP11SA")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_18;
            _groupId = "#group.webservices";
            _testId = "18";
            _groupName = "network";
        }

        private string TestLogic()
        {
            // Get address for a web service to test
            string webServicesUrl = Kobra.GetKobraConfigPropertyValue("COMMON.WEBSERVICES.URL.RSTSERVER.TRR");
            // Convert the url from cpurl form to http form
            string url = Kobra.CpUrlToHttpUrl(webServicesUrl);
            string rawValue = string.Empty;

            Logger.Trace("HTTP11ServiceAvailability.GetValue(): URL = " + url);
            // Attempt to Access the wsdl for one of the web services
            try
            {
                var request = (HttpWebRequest)Internet.CreateWebRequest(url);
                // 5000 ms applies to getting the response; a slower server is caught below and
                // counted as FAIL.
                request.Timeout = 5000; //5 seconds should be enough for the testcase
                Internet.SetCookies(request);
                
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    // If the protocol version is 1.1 then the proxy server supports HTTP1.1
                    // If we get a valid response then test passes
                    rawValue = response.ProtocolVersion.ToString() == "1.1" ? PASS : FAIL;
                    _errorParameter1 = response.ResponseUri.ToString();
                }
            }
            catch (Exception e) // Catch TimeOut & Error exceptions            
            {
                Logger.Error("HTTP11ServiceAvailability.GetValue(): Error = " + e.Message);
                // Error statuses make GetResponse throw WebException, so they also end here as
                // FAIL.
                rawValue = FAIL;
            }

            return rawValue;
        }
        /// <summary>
        /// Gets raw value of the test by 
        /// test specific statement or calling LEE test methods
        /// </summary>
        protected override void GetValue()
        {
            // Set to the Raw value
            RawValue = TestLogic();
        }
        /// <summary>
        /// Process raw value if necessary
        /// For some test cases, raw value might not be displayable 
        /// after GetValue(), so we need to process the value to be displayable
        /// </summary>
        protected override void ProcessValue()
        {
            _resultID = "tr.18.default";
            // Only PASS passes; a null or any other value fails.
            if (RawValue != null && RawValue == PASS)
            {
                _status = TestStatus.Pass;
                _description =Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_18_1;
            }
            else
            {
                _status = TestStatus.Fail;
                _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_18_2;
            }
        }

        protected override bool RunTestCase()
        {
            return TestLogic() == PASS;
        }
    }
}
