/*
 * Checks whether a fixed HTTP address answers a GET with status 200 and reports that as this
 * prerequisite test's result. The constructor sets the title and the group and test ids, then
 * registers two result entries. RunTestCase returns the check as a boolean, while GetValue stores
 * it as the raw value "1" or "0". Both run the same probe, which makes up to four attempts and is
 * serialized across instances by a static lock.
 */
using System;
using QUADARIO.SystemTest.OpsConsole.Core;
using System.Net;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    public class InternetAvailability : BaseTestCase<bool>
    {
        /// <summary>
        /// Static, so probes from every instance run one at a time, not just probes within one
        /// object.
        /// </summary>
        private static readonly object Locker = new object();
        private HttpWebRequest _theHttpRequest;
        private bool _returnResult;
        private bool _requireCredential;

        public InternetAvailability() : base("NETAVAIL")
        {
            Init();
        }

        protected override bool RunTestCase()
        {
            return IsInternetAvailable();
        }

        private bool IsInternetAvailable()
        {
            string dummyResultAddress = "http://connectivity-test.example/check/TEST.TXT";
            // A non-OK status or an exception moves on to the next attempt, so the worst case
            // waits through about four 5000 ms timeouts before returning false.
            for (int i = 1; i <= 4; ++i)
            {
                lock (Locker)
                {
                    // Initialize the web request.
                    try
                    {
                        _theHttpRequest = (HttpWebRequest)Internet.CreateWebRequest(dummyResultAddress);
                        _theHttpRequest.Timeout = 5000;
                        _theHttpRequest.Method = WebRequestMethods.Http.Get;
                        _theHttpRequest.ProtocolVersion = HttpVersion.Version11;

                        // Get response object.
                        using (HttpWebResponse httpResponse = (HttpWebResponse)_theHttpRequest.GetResponse())
                        {
                            if (httpResponse.StatusCode == HttpStatusCode.OK)
                            {
                                // Returning here leaves the using block and the lock, so the
                                // response is disposed and Locker is released.
                                return true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and swallowed so the loop can retry.
                        Logger.Error("InternetAvailability.IsUrlAccessible() : Failed with an exception: " + ex.ToString());
                    }
                }
            }
            return false;
        }

        protected override void GetValue()
        {
            // A failed probe writes "0", the code of the not_available entry registered in
            // CreateResultsList.
            base.RawValue = IsInternetAvailable() ? "1" : "0";
        }

        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_125;
            _groupId = "#group.prerequisites.software";
            _testId = "125";
            _defaultDescription = null;
            _defaultRecommendation = null;
            _groupName = "Prerequisites";
            CreateResultsList();
        }

        private void CreateResultsList()
        {
            // Both entries carry TestStatus.Passed, so they differ only in code, key and message.
            AddTestResult(new TestResult("0",
                "tr.125.not_available",
                TestStatus.Passed,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_125_NOT_AVAILABLE,
                null));

            AddTestResult(new TestResult("*",
                "tr.125.available",
                TestStatus.Passed,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_125_AVAILABLE,
                null));
        }
    }
}
