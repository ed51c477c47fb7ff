using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Prerequisite;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    /// <summary>
    /// PRODREG
    /// Verify the Register Product TestCase
    /// </summary>
    class RegisterProduct : BaseTestCase<string>
    {
        private Process EdmProcess { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RegisterProduct() : base("PRODREG")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_143;
            _groupId = "#group.information.system";
            _testId = "143";
            _defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_143;
            _groupName = "information";

            EdmProcess = null;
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
            // The status is always Info whatever the outcome, so a failed registration never shows
            // as a test failure here.
            _status = TestStatus.Info;

            // RawValue is the client's exit code as text, or an "Error:..." tag from TestLogic;
            // only an exit code of "0" counts as success.
            if (string.Compare(RawValue, "0", StringComparison.OrdinalIgnoreCase) == 0)
            {
                _description = "Success: exit code %(runPropertyURI='value')";
            }
            else
            {
                _description = "Unsuccess: exit code or exception %(runPropertyURI='value')";
            }
        }

        protected override string RunTestCase()
        {
            string result = TestLogic();
                
            // "0" and "-2" are the client's own exit codes; any other exit code, and every
            // "Error:..." tag, is returned unchanged.
            if (result == "0")
                return "Success";

            if (result == "-2")
                return "Failed";

            return result; // for Timeout, StartDM, Exception
        }

        /// <summary>
        /// Execute the DM Register Product test case
        /// </summary>
        /// <returns></returns>
        private string TestLogic()
        {
            // Starts empty so the check before launching rejects the run if the login cookie turns
            // out empty.
            string cookieValue = "";
            try
            {
                // Get the cookie of the SystemTest Client
                cookieValue = SystemTestServer.GetLoginCookie();
            }
            catch (Exception)
            {
                Logger.Trace("RegisterProduct.TestLogic: Error Get Cookies");
                return "Error:GetCookie";
            }

            try
            {
                string proxyServer = "";
                string proxyUsername = "";
                string proxyPassword = "";
                Internet.GetProxyUsernamePassword(out proxyServer, out proxyUsername, out proxyPassword);

                string deploymentMode = Kobra.GetKobraConfigPropertyValue("COMMON/CONNECTIVITY/DEPLOYMENT_MODE");

                string updaterServerUrl = Kobra.CpUrlToHttpUrl(Kobra.GetKobraConfigPropertyValue("COMMON/DEPLOYMENTPORTAL/URL"));

                string uuid = Kobra.GetKobraConfigPropertyValue("USERDETAILS/UUID");

                // All four of these values are required by the registration call; proxy settings
                // may be empty because a client without a proxy has none.
                if (string.IsNullOrEmpty(cookieValue) || string.IsNullOrEmpty(deploymentMode) || string.IsNullOrEmpty(updaterServerUrl) || string.IsNullOrEmpty(uuid))
                {
                    Logger.Trace("RegisterProduct.TestLogic: Error Null Parameters");
                    return "Error:NullParams";
                }

                string arg;

                // Find the location of the current executable
                string execLocation = Assembly.GetEntryAssembly().Location;

                // Create a number of parameters required for registering the product                
                arg = "_silentMode=1 ";

                // Create _execute parameter
                arg += "_execute=REGISTER_PRODUCT ";
                
                // Create _registerInformation parameter
                arg += "_registerInformation=\"{\"message\":{\"command\":\"ProductStart\",\"parameter\":{";

                int i = 1;

                // Hashtable gives no order to its keys, so the JSON fields may appear in any
                // order; the receiver must read them by name, not by position.
                var dic = new System.Collections.Hashtable
                              {
                                  {"cookiename", "iPlanetDirectoryPro"},
                                  {"cookievalue", cookieValue},
                                  {"deploymentmode", deploymentMode},
                                  {"proxypassword", proxyPassword},
                                  {"proxyserver", proxyServer},
                                  {"proxyusername", proxyUsername},
                                  {"updaterserverurl", updaterServerUrl},
                                  {"uuid", uuid}
                              };
                // The counter i puts a comma after every pair except the last, so eight pairs
                // produce seven commas.
                foreach (var key in dic.Keys)
                {
                    // Values go in without escaping, so a quote or backslash in a password or URL
                    // changes the JSON that the client receives.
                    arg += "\"" + key + "\":" + "\"" + dic[key] + "\"";
                    if (i++ < dic.Count)
                    {
                        arg += ",";
                    }
                }
                    
                // Create closing part of _registerInformation parameter
                arg += "}}}\"";

                // Stores the full command line, including the cookie and proxy password, as a test
                // variable.
                SetVariable("argument", arg);

                // Setup the process to run the executable with expected parameters
                var procInfo = new ProcessStartInfo
                                      {
                                          FileName = execLocation,
                                          Arguments = arg,
                                          WindowStyle = ProcessWindowStyle.Hidden,
                                          RedirectStandardError = false,
                                          RedirectStandardOutput = false,
                                          CreateNoWindow = true,
                                          UseShellExecute = false
                                      };

                // Execute the process
                EdmProcess = Process.Start(procInfo);
                // Check that the process ran ok
                if (EdmProcess != null)
                {
                    // Wait for the executable to terminate or for a time out
                    EdmProcess.WaitForExit(60000); // 1 minute timeout
                    // Check if the process exited before the timeout
                    if (EdmProcess.HasExited)
                    {
                        // Check the return code from the testcase 
                        string exitCode = EdmProcess.ExitCode.ToString(CultureInfo.InvariantCulture);
                        // Log the result
                        Logger.Trace("RegisterProduct.TestLogic: Get Return Code " + exitCode);
                        return exitCode;
                    }
                    Logger.Trace("RegisterProduct.TestLogic: Register Product Timeout ");
                    return "Error:TimeOut";
                }
                Logger.Trace("RegisterProduct.TestLogic: Register Product Error");
                // Process.Start returned null, so no new process was started.
                return "Error:StartDM";
            }
            catch (Exception e)
            {
                Logger.Error("RegisterProduct.GetValue():Register Product Error " + e.Message);
                return "Error:Exception";
            }
        }
    }
}
