/*
 * Checks whether a fixed heartbeat endpoint can be reached over HTTPS and reduces the outcome to
 * one of four result keys: success, connection_error, certificate_error or failed. The constructor
 * registers those keys and then starts building the request on a thread-pool task. TestLogic waits
 * on that task, sends the request asynchronously, waits a bounded time and maps HTTP status codes
 * and WebException statuses to a key. GetValue stores the key as RawValue, while RunTestCase
 * reduces it to a pass/fail bool.
 */
using System;
using System.Net;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;
using System.Threading.Tasks;
using QUADARIO.SystemTest.Core;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    [Eikon4Required]
    public class HttpsConnection : BaseTestCase<bool>
    {
        /// <summary>
        /// Produced on a thread-pool task; the result is null when CreateHttpsRequest caught an
        /// exception, and TestLogic maps that to failed.
        /// </summary>
        private readonly Task<HttpWebRequest> _createWebRequestTask;

        public HttpsConnection() : base("HTTPSCHECK")
        {
            Init();
            //start creating the web request task immediately, to avoid waiting once the actual connection has been tested
            _createWebRequestTask = Task<HttpWebRequest>.Factory.StartNew(CreateHttpsRequest);
        }

        protected override void GetValue()
        {
            RawValue = TestLogic();
        }

        /// <summary>
        /// Every path, including exceptions other than WebException, returns one of the keys
        /// registered in CreateResultsList, so the result lookup always has a match.
        /// </summary>
        private string TestLogic()
        {
            try
            {
                // Blocks until CreateHttpsRequest has finished on its task; if the request was
                // already built during construction, this returns at once.
                var request = _createWebRequestTask.Result;

                if (request == null)
                {
                    return "failed";
                }

                //Do not use HttpWebRequest.GetResponse() as it can block forever instead of honoring the defined Timeout value
                var state = request.BeginGetResponse(null, null);
                // Waits at most 30000 ms (30 s) for the asynchronous response; false means the
                // wait expired and is handled in the else branch.
                if (state.AsyncWaitHandle.WaitOne(30000))
                {
                    // we got the response
                    using (var response = (HttpWebResponse)request.EndGetResponse(state))
                    {
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.OK:
                                return "success";

                            case HttpStatusCode.ResetContent:
                            case HttpStatusCode.NotFound:
                            case HttpStatusCode.BadGateway:
                            case HttpStatusCode.ServiceUnavailable:
                                return "connection_error";

                            default:
                                return "failed";
                        }
                    }
                }
                else
                {
                    // Cancels the still-pending asynchronous request so it does not keep running
                    // after the test has given up on it.
                    request.Abort();
                    Logger.Error("[HttpsConnection] timeout ");
                    return "failed";
                }
            }
            catch (WebException wx)
            {
                Logger.Error("[HttpsConnection] Failed with an exception: " + wx.Message + " status : " + wx.Status);
                // Unresolvable host, refused or dropped connections and timeouts become
                // connection_error; TrustFailure, raised when the server certificate fails
                // validation, becomes certificate_error; any other status becomes failed.
                switch (wx.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.ConnectionClosed:
                    case WebExceptionStatus.KeepAliveFailure:
                    case WebExceptionStatus.Timeout:
                        return "connection_error";

                    case WebExceptionStatus.TrustFailure:
                        return "certificate_error";

                    default:
                        return "failed";
                }
            }
            catch (Exception ex)
            {
                Logger.Error("[HttpsConnection] Failed with an exception: " + ex.Message);
            }
            // Reached only after a non-WebException has been logged.
            return "failed";
        }

        /// <summary>
        /// Builds a GET request over HTTP/1.1 with a 5000 ms Timeout and no-cache headers, so that
        /// a cached copy is not returned in place of a real round trip; if
        /// Internet.CreateWebRequest throws, the error is logged and null is returned.
        /// </summary>
        private static HttpWebRequest CreateHttpsRequest()
        {
            HttpWebRequest httpRequest = null;
            try
            {
                httpRequest = (HttpWebRequest)Internet.CreateWebRequest("https://heartbeat.service.example/heartbeat.xml");
                httpRequest.Timeout = 5000;
                httpRequest.Headers.Add("Cache-Control", "no-cache|no-transform");
                httpRequest.Headers.Add("Pragma", "no-cache");
                httpRequest.ProtocolVersion = HttpVersion.Version11;
                httpRequest.Method = "GET";

                return httpRequest;
            }
            catch (Exception ex)
            {
                Logger.Error("HttpsConnection.CreateHttpsRequest() Failed with an exception: " + ex.Message);
            }
            return httpRequest;
        }

        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_121;
            _groupId = @"#group.prerequisites.software";
            _testId = "121";
            _defaultDescription = null;
            _defaultRecommendation = null;
            _groupName = "Prerequisites";
            // Create test cases
            CreateResultsList();
        }

        /// <summary>
        /// Registers the outcome keys with their statuses: success is Ok, connection_error is
        /// Error, certificate_error is Critical and failed is Warning; the keys must stay identical
        /// to the strings TestLogic returns.
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult("success", "tr.121.success", TestStatus.Ok,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_121_SUCCESS));

            AddTestResult(new TestResult("connection_error", "tr.121.connection_error", TestStatus.Error,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_121_CONNECTION_ERROR));

            AddTestResult(new TestResult("certificate_error", "tr.121.certificate_error", TestStatus.Critical,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_121_CERTIFICATE_ERROR));

            AddTestResult(new TestResult("failed", "tr.121.failed", TestStatus.Warning,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_121_FAILED));
        }

        /// <summary>
        /// Calls TestLogic again rather than reading RawValue, and passes only when the outcome is
        /// success.
        /// </summary>
        protected override bool RunTestCase()
        {
            return TestLogic() == "success";
        }
    }
}
