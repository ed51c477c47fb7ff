/*
 * Checks whether the search and navigation view service can be reached. It turns a cpurl into an
 * HTTP URL and sends a request with a five-second timeout. The outcome is mapped to the REACHABLE
 * or NOT_REACHABLE token, and the constructor registers a result for each token. GetValue stores
 * the token as RawValue, and RunTestCase sends a separate request of its own.
 */
using System;
using System.Net;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    public class SearchAndNavigationServices : BaseTestCase<bool>
    {
        /// <summary>
        /// These tokens must match the keys registered in CreateResultsList.
        /// </summary>
        private const string PASS = "REACHABLE";
        private const string FAIL = "NOT_REACHABLE";
        public SearchAndNavigationServices()
            : base("SRCHNAVUP")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_1003;
            _groupId = "#group.serviceAvailability";
            _testId = "1003";
            _groupName = "network";
            CreateResultsList();
        }

        private string TestLogic()
        {
            Logger.Trace("[View Service] Translate CPURL");
            string test;

            string formattedURL = Kobra.CpUrlToHttpUrl("cpurl://views.cp./Explorer/SRCHxALL.aspx");

            try
            {
                HttpWebRequest request = (HttpWebRequest)Internet.CreateWebRequest(formattedURL);
                // The timeout is in milliseconds, so a slow server counts as unreachable after
                // five seconds.
                request.Timeout = 5000;
                Internet.SetCookies(request);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                test = response.StatusCode.ToString() == "OK" ? PASS : FAIL;
                // This is recorded only when a response arrives. It is the final URI after any
                // redirects.
                _errorParameter1 = response.ResponseUri.ToString();
                response.Close();
            }
            catch (Exception ex)
            {
                // Any exception maps to FAIL, including a timeout or a WebException from a 4xx or
                // 5xx status.
                Logger.Error("Error: " + ex.Message);
                test = FAIL;
            }

            return test;
        }

        protected override void GetValue()
        {
            this.RawValue = TestLogic();
        }


        private void CreateResultsList()
        {
            AddTestResult(new TestResult(FAIL, "test.31.not_reachable", TestStatus.Error, Messages.Messages.TESTMSG_RUN_DESCRIPTION_0_TEST_1003, null));
            AddTestResult(new TestResult(PASS, "test.31.reachable", TestStatus.Pass, Messages.Messages.TESTMSG_RUN_DESCRIPTION_1_TEST_1003, null));
        }

        protected override bool RunTestCase()
        {
            // This sends a new request and does not reuse the RawValue from GetValue.
            return (TestLogic() == PASS);
        }
    }
}
