/*
 * Checks whether the views service answers by translating a fixed cpurl address to HTTP, issuing a
 * request with a 5-second timeout, and treating only a 200 OK status as Pass. TestLogic returns
 * the Pass or Fail string. GetValue stores that string as RawValue to select one of the two
 * registered results, and RunTestCase turns it into a boolean.
 */
using QUADARIO.SystemTest.OpsConsole.Core;
using System;
using System.Net;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// TC31: Views Service Up Tests
    /// </summary>
    public class ViewsService : BaseTestCase<bool>
    {
        /// <summary>
        /// These strings must match the Pass and Fail keys registered in CreateResultsList.
        /// </summary>
        private static string PASS = "Pass";
        private static string FAIL = "Fail";

        private bool _isMock = false;
        public bool ISMOCK { 
            get { return _isMock; }
            set { _isMock = value; }
        }

        private string _proxy = "";
        public string UNITTEST_PROXY
        {
            get { return _proxy; }
            set { _proxy = value; }
        }

        private string _testStatus = "";
        public string UNITTEST_STATUS
        {
            get { return _testStatus; }
            set { _testStatus = value; }
        }

        public ViewsService()
            : base("VIEWSERVUP")
        {
            // Title
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_31;

            // Group id
            _groupId = "#group.serviceAvailability";

            // Test id
            _testId = "31";

            _groupName = "network";

            // Create results list
            CreateResultsList();
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        private string TestLogic()
        {
            // Fixed address that Kobra.CpUrlToHttpUrl turns into the real HTTP URL.
            string cpUrl = "cpurl://views.cp./timing.html";

            // Starts as Fail so every exception path, including an address that cannot be
            // translated, returns Fail.
            string result = FAIL;

            try
            {
                Logger.Trace("ViewService.GetValue() Translate CPURL");

                var httpUrl = Kobra.CpUrlToHttpUrl(cpUrl);
                if (string.IsNullOrEmpty(httpUrl))
                {
                    Logger.Error("ViewService.GetValue() Error: Cannot translate from CpUrl to HttpUrl");
                    // Thrown only to reach the catch below, which logs it and leaves result as
                    // Fail.
                    throw new Exception("Cannot translate from CpUrl to HttpUrl");
                }

                var httpRequest = (HttpWebRequest)Internet.CreateWebRequest(httpUrl);
                httpRequest.Timeout = 5000;

                using (var response = (HttpWebResponse)httpRequest.GetResponse())
                {                    
                    // Compares the enum name, so only 200 passes; HttpWebRequest throws for error
                    // statuses, which then fall to the catch as Fail.
                    result = response.StatusCode.ToString() == "OK" ? PASS : FAIL;
                    // Records the address that actually answered, after any redirects.
                    _errorParameter1 = response.ResponseUri.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ViewService.GetValue() Error: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        protected override void GetValue()
        {
            RawValue = TestLogic();
        }

        /// <summary>
        /// Creates the resluts list.
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult("Fail", "test.31.not_reachable",
                    TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_0_TEST_31));

            AddTestResult(new TestResult("Pass", "test.31.reachable",
            TestStatus.Pass, Messages.Messages.TESTMSG_RUN_DESCRIPTION_1_TEST_31));
        }

        /// <summary>
        /// Calls the test case to test.
        /// </summary>
        /// <returns></returns>
        protected override bool RunTestCase()
        {
            // Runs a fresh request rather than reading RawValue.
            return (TestLogic() == PASS);
        }
    }    
}
