/*
 * Checks a single heartbeat URL over https and maps the outcome to one of four results registered
 * in Init. TestLogic makes one request through TestRequest and classifies the outcome. When the
 * proxy demands authentication during an interactive installer run, it first retries once with
 * credentials the user enters. RawValue is the enum member name, the same string used as the id of
 * the matching registered result.
 */
using System;
using System.Net;

using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    public class SolnetoDomainConnection : PelmevanConnectionBase
    {
        /// <summary>
        /// The member names double as result ids through ToString, so renaming a member changes the
        /// id that RawValue must match.
        /// </summary>
        private enum TestValue
        {
            Success,
            Failed,
            ConnectionError,
            CertificateError
        }
        private readonly string TEST_URL = "https://heartbeat.ciam.vendornet.example/heartbeat.xml";

        public SolnetoDomainConnection() : base("RFTDNSCHK")
        {
            _logTag = "[SolnetoDomainConnection]";
            Init();
        }

        /// <summary>
        /// Overrides the base GetValue, so the base RunTest and its per-host message are not used
        /// by this test.
        /// </summary>
        protected override void GetValue()
        {
            RawValue =TestLogic().ToString();
        }

        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_146;
            _groupId = "#group.prerequisites.software";
            _testId = "146";
            _defaultDescription = null;
            _defaultRecommendation = null;
            _groupName = "Prerequisites";
            CreateResultsList();
        }

        private void CreateResultsList()
        {
            AddTestResult(new TestResult(TestValue.Success.ToString(), null, TestStatus.Pass, Messages.Messages.SUCCESSFUL_MSG, null));
            AddTestResult(new TestResult(TestValue.ConnectionError.ToString(), null, TestStatus.Fail, Messages.Messages.CONNECTION_ERROR_MSG, null));
            AddTestResult(new TestResult(TestValue.CertificateError.ToString(), null, TestStatus.Fail, Messages.Messages.CERTIFICATE_ERROR_MSG, null));
            AddTestResult(new TestResult(TestValue.Failed.ToString(), null, TestStatus.Fail, Messages.Messages.FAILURE_MSG, null));
        }

        private TestValue TestLogic()
        {
            // Stays Failed only if an exception escapes the checks below; every completed request
            // ends as Success, ConnectionError or CertificateError.
            TestValue result = TestValue.Failed;
            try
            {
                // A 407 reaches this point through the WebException response in TestRequest; the
                // user is prompted only then, and only when the installer runs in non-silent mode.
                var testData = TestRequest(TEST_URL);
                //Check the proxy server authentication
                if (testData._httpStatusCode == HttpStatusCode.ProxyAuthenticationRequired && CommonUtil.IsCalledByInstaller() && !CommonUtil.IsSilentMode())
                {
                    // The proxy is read from the request TestRequest built, for the same URL; if
                    // the prompt is declined, the first failing result stands.
                    var proxyUri = testData._webRequest.Proxy.GetProxy(new Uri(TEST_URL));
                    if (proxyUri != null)
                    {
                        var proxy = proxyUri.ToString();
                        string username;
                        string password;
                        if (Internet.PromptForPassword(proxyUri.ToString(), out username, out password))
                        {
                            Internet.SetProxyUsernamePassword(proxy, username, password);
                            // The retry replaces testData entirely, so only the retry's outcome is
                            // classified.
                            testData = TestRequest(TEST_URL);
                        }
                    }
                }
                if (testData._isFail)
                {
                    // Covers any failure, including a web exception status the switch does not
                    // list (such as ProtocolError for a 500) and a wait timeout, which leaves the
                    // status at Success.
                    result = TestValue.ConnectionError;
                    if (testData._webExceptionStatus != WebExceptionStatus.Success)
                    {
                        switch (testData._webExceptionStatus)
                        {
                            case WebExceptionStatus.NameResolutionFailure:
                            case WebExceptionStatus.ConnectFailure:
                            case WebExceptionStatus.ConnectionClosed:
                            case WebExceptionStatus.KeepAliveFailure:
                            case WebExceptionStatus.Timeout:
                                result = TestValue.ConnectionError;
                                break;
                            // A TLS trust failure is the only case reported as a certificate
                            // error.
                            case WebExceptionStatus.TrustFailure:
                                result = TestValue.CertificateError;
                                break;
                        }
                        if (testData._exception != null)
                        {
                            Logger.Error("{0} Failed with an exception: {1} status : {2}", _logTag, testData._exception.Message, testData._webExceptionStatus);
                        }
                    }
                    else if (testData._exception != null)
                    {
                        Logger.Error("{0} Failed with an exception: {1}", _logTag, testData._exception.Message);
                    }
                }
                else
                {
                    result = TestValue.Success;
                }
            }
            catch (Exception ex)
            {
                result = TestValue.Failed;
                Logger.Error("{0} Failed with an exception: {1}", _logTag, ex.Message);
            }
            return result;
        }
    }
}
