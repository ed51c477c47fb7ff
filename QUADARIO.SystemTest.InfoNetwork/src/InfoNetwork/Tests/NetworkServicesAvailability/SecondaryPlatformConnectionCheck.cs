/*
 * Checks whether the failover data centre answers an HTTP request for the views timing page. It
 * reads the failover name from the comma-separated USERDETAILS.DATACENTERS setting, skipping the
 * first entry and any "sts" entry. It then rewrites the first host label of the translated URL, or
 * the part before its first hyphen, to that name. Up to five requests are made, each with a
 * five-second timeout, stopping as soon as one gives OK. The resulting code string (200, -1, 9 or
 * 10) becomes RawValue in GetValue and is compared with PASS in RunTestCase, and CreateResultsList
 * ties each code to a status and message.
 */
using System;
using System.Net;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.InfoNetwork.Tests.NetworkServicesAvailability
{
    class SecondaryPlatformConnectionCheck : BaseTestCase<bool>
    {
        /// <summary>
        /// Result codes returned by TestLogic; the registered results are matched on these exact
        /// strings, so changing a value here changes which result a raw value selects.
        /// </summary>
        private static string PASS = "200";
        private static string FAIL = "-1";
        /// <summary>
        /// Starting value of TestLogic and what CheckConnectionResponse returns for every status
        /// other than OK.
        /// </summary>
        private static string CONNECTION_PROBLEM = "9";
        /// <summary>
        /// Returned only when GetFailoverDataCentreName yields an empty name, before any request is
        /// made.
        /// </summary>
        private static string NO_PLATFORM_SETTING = "10";

        /// <summary>
        /// Constructor
        /// </summary>
        public SecondaryPlatformConnectionCheck() : base("ISCONNSND")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_97;
            _groupId = "#group.serviceAvailability";
            _testId = "97";
            _helpId = "SecondaryPlatformConnectionCheck";            
            _groupName = "network";

            // Registers one result per code so each raw value TestLogic can return has a status
            // and description.
            CreateResultsList();
        }

        public bool SplitFirstFoundSeparator(string text, string separator, out string front, out string back)
        {
            front = string.Empty;
            back = string.Empty;
            int index = text.IndexOf(separator);
            
            if (index != -1)
            {
                int separatorLength = separator.Length;
                front = text.Substring(0, index);
                // The length argument is the count of characters after the separator, so back runs
                // to the end of text.
                back = text.Substring(index + separatorLength, text.Length - (index + separatorLength));
                return true;
            }

            return false;
        }

        private string TestLogic()
        {
            // Kept only if no request attempt overwrites it; every path below assigns a new value.
            var result = CONNECTION_PROBLEM;

            string failoverDataCentreName = GetFailoverDataCentreName();
            if (string.IsNullOrEmpty(failoverDataCentreName))
            {
                Logger.Error("SecondaryPlatformConnectionCheck.GetValue() Error: Cannot get FailOver DataCentre Setting");
                result = NO_PLATFORM_SETTING;
                return result;
            }

            // The upper-cased name is only the reported variable; the URL below is built from the
            // name exactly as read from configuration.
            SetVariable("failOverDataCentreName", failoverDataCentreName.ToUpper());

            try
            {
                // test URL
                string url = TranslateToCpUrl("cpurl://views.cp./timing.html");

                // Starts as the unmodified URL, so if any split below finds no separator the
                // request goes to the original host.
                string failOverUrl = url;
                string scheme;
                string remaining = "";
                if (SplitFirstFoundSeparator(url, "//", out scheme, out remaining))
                {
                    scheme += "//";
                    string pre1 = "";
                    string suf1 = "";

                    // The first dot after the scheme separates the first host label (pre1) from
                    // the rest of the URL (suf1).
                    if (SplitFirstFoundSeparator(remaining, ".", out pre1, out suf1))
                    {
                        string pre2 = "";
                        string suf2 = "";
                        if (SplitFirstFoundSeparator(pre1, "-", out pre2, out suf2))
                        {
                            failOverUrl = string.Format("{0}{1}-{2}.{3}", scheme, failoverDataCentreName, suf2, suf1);
                        }
                        else
                        {
                            failOverUrl = string.Format("{0}{1}.{2}", scheme, failoverDataCentreName, suf1);
                        }
                    }
                }

                // Empty only when TranslateToCpUrl returned an empty string; the throw is caught
                // by the outer handler, which reports FAIL.
                if (string.IsNullOrEmpty(failOverUrl))
                {
                    Logger.Error("SecondaryPlatformConnectionCheck.GetValue() Error: Could not map the views URL to the FailOver DataCentre");
                    throw new Exception("FailOver URL was null because couldn't Map datacentre hostname to the URL");
                }

                Logger.Trace("SecondaryPlatformConnectionCheck.GetValue() Map DataCentre Hostname to {0} has been completed.", failoverDataCentreName);

                // Each attempt overwrites result, so after the loop it holds the outcome of the
                // last attempt made.
                int maxRetry = 5;
                for (int i = 0; i < maxRetry; i++)
                {
                    try 
                    {
                        // A fresh request is created per attempt because a request object can only
                        // be sent once.
                        var request = (HttpWebRequest)Internet.CreateWebRequest(failOverUrl);
                        // With five attempts the timeouts alone can add up to about 25 seconds
                        // before the test reports FAIL.
                        request.Timeout = 5000; //5 seconds should be enough for the testcase
                        Internet.SetCookies(request);

                        using (var response = (HttpWebResponse)request.GetResponse())
                        {
                            // StatusCode.ToString() gives the enum name such as "OK", which is
                            // what CheckConnectionResponse switches on.
                            result = CheckConnectionResponse(response.StatusCode.ToString());
                            // Records the URI that actually answered, after any redirects, for use
                            // in result messages.
                            _errorParameter1 = response.ResponseUri.ToString();
                        }
                    }
                    catch (Exception e) // Catch TimeOut & Error exceptions            
                    {
                        // The attempt number is logged 1-based, so the fifth attempt shows as
                        // "retry 5".
                        Logger.Error("SecondaryPlatformConnectionCheck retry " + (i + 1) + " error: " + e.Message);
                        result = FAIL;
                    }
                    // Only PASS ends the loop early; FAIL and CONNECTION_PROBLEM both lead to
                    // another attempt.
                    if (result == PASS)
                    {
                        break;
                    }
                }

            }
            catch (Exception e) // Catch TimeOut & Error exceptions            
            {
                // Reached for failures outside the retry loop, such as the empty failover URL or
                // an error while translating the URL.
                Logger.Error("SecondaryPlatformConnectionCheck.GetValue() Error: " + e.Message);
                result = FAIL;
            }

            return result;
        }

        /// <summary>
        /// Gets the FailoverDataCentreName from the configuration settings and local TestConfig.xml
        /// </summary>
        /// <returns>The FailoverDataCentreName.</returns>
        private string GetFailoverDataCentreName()
        {
            // Get the datacenter name.
            // This is stored in the UserDetails/DataCenters at the moment
            // This name includes STS (StandardTradingSite) too, so it must be careful not to
            // select STS.
            string dataCenters = Kobra.GetKobraConfigPropertyValue("USERDETAILS.DATACENTERS");

            // An empty or missing setting skips the search and returns empty, which TestLogic
            // reports as NO_PLATFORM_SETTING.
            if (!string.IsNullOrEmpty(dataCenters))
            {
                // Entries are not trimmed, so the comparison below sees each entry exactly as
                // written between commas.
                string[] datacentersStrArray = dataCenters.Split(',');

                // Because the first data centre is denoted as the default, the failover is the second data centre
                for (int i = 1; i < datacentersStrArray.Length; i++)
                {
                    // Case-insensitive skip of "sts": for "LDN,STS,NY" index 1 is skipped and "NY"
                    // is returned.
                    if(datacentersStrArray[i].ToLower() != "sts")
                    {
                        Logger.Trace("SecondaryPlatformConnectionCheck.GetFailoverDataCentreName() Read config data centre name successfully.");
                        return datacentersStrArray[i];
                    }
                }

                // Logged when the list has a single entry or every entry after the first is "sts".
                Logger.Error("SecondaryPlatformConnectionCheck.GetFailoverDataCentreName() USERDETAILS.DATACENTERS config did not have the proper name list.");
            }

            return string.Empty;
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
        /// Only strings starting with "cpurl" in any letter case are converted through Kobra; any
        /// other input, including null, yields an empty string.
        /// </summary>
        private static string TranslateToCpUrl(string url)
        {
            string result = string.Empty;
            if(url != null && url.Length >= 5 && "cpurl".Equals(url.Substring(0,5).ToLower()))
            {
                result = Kobra.CpUrlToHttpUrl(url);
            }
            return result;
        }

        /// <summary>
        /// Maps an HttpStatusCode name to a result code. Only "OK" gives PASS; each listed status
        /// and the default give CONNECTION_PROBLEM and differ only in the warning logged.
        /// </summary>
        private string CheckConnectionResponse(string status)
        {
            switch (status)
            {
                case "OK":
                    return PASS;
                case "BadRequest":
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 400 (Bad request)");
                    return CONNECTION_PROBLEM;
                case "Gone":
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 410 (Request resource is no longer available)");
                    return CONNECTION_PROBLEM;
                case "Forbidden":
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 403 (Server refuses to fulfill the request)");
                    return CONNECTION_PROBLEM;
                case "NotFound":
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 404 (The requested resource does not exist on the server)");
                    return CONNECTION_PROBLEM;
                case "InternalServerError":
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 500 (A generic error has occurred on the server)");
                    return CONNECTION_PROBLEM;
                case "BadGateway":
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 502 (An intermediate proxy server received a bad response from another proxy or the origin server)");
                    return CONNECTION_PROBLEM;
                case "ServiceUnavailable":
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 503 (The server is temporarily unavailable)");
                    return CONNECTION_PROBLEM;
                case "GatewayTimeout":
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 504 (An intermediate proxy server timed out while waiting for a response from another proxy or the origin server)");
                    return CONNECTION_PROBLEM;
                case "HttpVersionNotSupported":
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem code 505 (The requested HTTP version is not supported by the server");
                    return CONNECTION_PROBLEM;
                default:
                    Logger.Warning("SecondaryPlatformConnectionCheck.CheckConnectionResponse() Warning: Connection Problem");
                    return CONNECTION_PROBLEM; 
            }
        }

        /// <summary>
        /// All four results are registered with the same code strings that TestLogic returns; FAIL
        /// and CONNECTION_PROBLEM both map to Inconclusive rather than Fail.
        /// </summary>
        private void CreateResultsList()
        {
            //connection problem
           AddTestResult(new TestResult(CONNECTION_PROBLEM, "test.97.connection_error", TestStatus.Inconclusive, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_97_0, null));

            //fail
            AddTestResult(new TestResult(FAIL, "test.97.fail", TestStatus.Inconclusive, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_97_1, null));

            //pass
            AddTestResult(new TestResult(PASS, "test.97.pass", TestStatus.Pass, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_97_2, null));

            //no secondary platform setting
           AddTestResult(new TestResult(NO_PLATFORM_SETTING, "test.97.no_secondary_platform_setting", TestStatus.Info, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_97_3, null));
        }

        /// <summary>
        /// Gets whether test is pass or fail by running the test case
        /// </summary>
        /// <returns>bool test case result</returns>
        protected override bool RunTestCase()
        {
            // Runs the whole check again, retries included, independently of GetValue.
            return TestLogic() == PASS;
        }
    }
}
