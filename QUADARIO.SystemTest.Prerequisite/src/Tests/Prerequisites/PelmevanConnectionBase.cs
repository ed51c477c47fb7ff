/*
 * Base class for connectivity tests. Subclasses supply tasks that each issue one GET request.
 * RunTest waits for those tasks, turns every failed request into a "host (reason)" line and
 * records a single pass or fail result. TestRequest performs the request and fills a TestData
 * record with the HTTP status, the web exception status and any exception. TestHostConnect wraps
 * TestRequest with an https or http URL built from a host name, and IsHttpStatusCodeFail decides
 * which responses count as failures.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    public class PelmevanConnectionBase : Test
    {
        /// <summary>
        /// Result record passed from TestRequest to its callers. Fields no branch sets keep their
        /// defaults, so _webExceptionStatus stays Success (0) and _httpStatusCode stays 0.
        /// </summary>
        protected class TestData
        {
            public string _host = string.Empty;
            public string _url = string.Empty;
            public bool _isFail;
            public HttpWebRequest _webRequest;
            public HttpStatusCode _httpStatusCode;
            public WebExceptionStatus _webExceptionStatus;
            public Exception _exception;
        }

        protected string _logTag = "[PelmevanConnectionBase]";
        private const int WEBREQ_TIMEOUT = 10000;

        public PelmevanConnectionBase(string testName) : base(testName)
        {
        }

        protected override void GetValue()
        {
            RunTest();
        }

        /// <summary>
        /// Returns no tasks by default, so WaitAll returns at once, nothing is collected and
        /// RunTest passes.
        /// </summary>
        protected virtual Task<TestData>[] RunWebTest()
        {
            return new Task<TestData>[] { };
        }

        protected void RunTest()
        {
            var resultsb = new System.Text.StringBuilder();

            try
            {
                var tasks = this.RunWebTest();
                //Wait 30 seconds for all task
                if (Task.WaitAll(tasks, 30000))
                {
                    for (int i = 0; i < tasks.Length; i++)
                    {
                        var testData = tasks[i].Result;
                        if (testData != null)
                        {
                            string failureResult = string.Empty;
                            // Reason selection: with no web exception status the HTTP code is
                            // shown. A request that outran the wait prints Http Code: 408, and a
                            // non-web exception leaves the code at 0 and prints Http Code: 0. A
                            // WebException prints its numeric status instead, for example Web
                            // Exception Code: 7 for ProtocolError.
                            if (testData._isFail)
                            {
                                if (testData._webExceptionStatus == WebExceptionStatus.Success)
                                {
                                    if (testData._httpStatusCode == HttpStatusCode.OK)
                                    {
                                        // A failure flagged while the status is OK has no specific
                                        // cause to show.
                                        failureResult = Messages.Messages.UNKNOWN_ERROR_MSG;
                                    }
                                    else
                                    {
                                        failureResult = string.Format("Http Code: {0}", (int)testData._httpStatusCode);
                                    }
                                    if (testData._exception != null)
                                    {
                                        Logger.Error("{0} Failed with an exception: {1}", _logTag, testData._exception.Message);
                                    }
                                }
                                else
                                {
                                    failureResult = string.Format("Web Exception Code: {0}", (int)testData._webExceptionStatus);
                                }
                            }
                            if (!string.IsNullOrEmpty(failureResult))
                            {
                                resultsb.AppendFormat("{0} ({1})\r\n", testData._host, failureResult);
                            }
                        }
                    }
                    // Remove last "\r\n"
                    if (resultsb.Length > 2)
                    {
                        resultsb.Remove(resultsb.Length - 2, 2);
                    }
                }
                else
                {
                    // On timeout no task result is read, so the message holds only the timeout
                    // text.
                    resultsb.AppendFormat(Messages.Messages.TIMEOUT_MSG);
                }
            }
            catch(Exception ex)
            {
                // The exception is only logged and does not by itself make the result fail.
                Logger.Error("{0} Failed with an exception: {1}", _logTag, ex.Message);
            }
            var bStatusFail = false;
            var testStatus = TestStatus.Pass;
            var resultMessage = Messages.Messages.SUCCESSFUL_MSG;
            var messageParameter = string.Empty;
            // Any collected text, whether host lines or the timeout message, makes the test fail.
            if (resultsb.Length > 0)
            {
                resultMessage = Messages.Messages.FAILURE_MSG;
                messageParameter = resultsb.ToString();
                bStatusFail = true;
                testStatus = TestStatus.Fail;
            }
            // RawValue is "True" on failure and "False" on success, and the result added here uses
            // that same string as its id.
            var result = bStatusFail.ToString();
            RawValue = result;
            AddTestResult(
                new TestResult(result, null, testStatus, resultMessage, messageParameter));
        }

        /// <summary>
        /// Statuses below 400 count as success, including redirects, which are not followed. Of the
        /// rest, 400, 404 and 501 still return false. Example: 404 gives false, while 407 or 503
        /// gives true.
        /// </summary>
        protected bool IsHttpStatusCodeFail(HttpStatusCode httpStatusCode)
        {
            if ((int)httpStatusCode < (int)HttpStatusCode.BadRequest)
            {
                return false;
            }
            switch (httpStatusCode)
            {
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.NotImplemented:
                    break;
                default:
                    return true;
            }
            return false;
        }

        protected TestData TestRequest(string url)
        {
            var result = new TestData();
            result._url = url;
            result._isFail = false;
            HttpWebRequest request = null;
            try
            {
                request = (HttpWebRequest)Internet.CreateWebRequest(url);
                request.Timeout = 5000;
                request.Headers.Add("Cache-Control", "no-cache|no-transform");
                request.Headers.Add("Pragma", "no-cache");
                request.ProtocolVersion = HttpVersion.Version11;
                request.Method = "GET";
                // Redirects are not followed, so a 3xx from the host reaches IsHttpStatusCodeFail
                // and counts as success.
                request.AllowAutoRedirect = false;
                result._webRequest = request;

                var asyncResult = request.BeginGetResponse(null, null);
                // WEBREQ_TIMEOUT (10000 ms) bounds the wait here, separately from the 5000 ms
                // Timeout set on the request.
                if (asyncResult.AsyncWaitHandle.WaitOne(WEBREQ_TIMEOUT))
                {
                    using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult))
                    {
                        result._httpStatusCode = response.StatusCode;
                        result._isFail = IsHttpStatusCodeFail(response.StatusCode);
                    }
                }
                else
                {
                    // Cancel the request
                    request.Abort();
                    // A wait that ran out is recorded as RequestTimeout while _webExceptionStatus
                    // stays Success, so RunTest reports it as Http Code: 408.
                    result._isFail = true;
                    result._httpStatusCode = HttpStatusCode.RequestTimeout;
                }
            }
            catch (WebException ex)
            {
                result._exception = ex;
                //Get the Response Code (For Timout, won't have a response code)
                var httpWebResponse = ex.Response as HttpWebResponse;
                // Error statuses such as 407 or 500 arrive here as a WebException that carries the
                // response. The status code then decides failure, so a 404 delivered this way
                // still counts as reachable.
                if (httpWebResponse != null)
                {
                    result._httpStatusCode = httpWebResponse.StatusCode;
                    result._webExceptionStatus = ex.Status;
                    result._isFail = IsHttpStatusCodeFail(httpWebResponse.StatusCode);
                }
                else
                {
                    // With no response, as with DNS, connect or TLS failures, the request always
                    // fails and keeps the exception's status.
                    result._webExceptionStatus = ex.Status;
                    result._isFail = true;
                }
            }
            catch (Exception ex)
            {
                result._exception = ex;
                result._isFail = true;
            }
            return result;
        }

        protected TestData TestHostConnect(string host, bool useHttp = false)
        {
            var url = string.Format("{0}{1}", useHttp ? "http://" : "https://", host);
            var result = TestRequest(url);
            result._host = host;
            return result;
        }
    }
}
