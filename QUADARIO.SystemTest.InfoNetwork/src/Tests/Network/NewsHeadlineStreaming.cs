/*
 * Runs the news headline streaming check through the RST plugin wrapper, using the news RIC from
 * configuration, and turns the reply into a test status. GetValue first checks
 * Engine.IsInitialRealtimeSuccess and records a fixed failure string when realtime is not up.
 * Otherwise it calls TestLogic and turns any exception into that same string or into "Fail".
 * ProcessValue then switches on RawValue: "OK" passes, the two timeout codes are inconclusive with
 * their own messages, the realtime failure fails, and anything else is inconclusive. RunTestCase
 * is the boolean path and is true only for "OK".
 */
using System;
using QUADARIO.SystemTest.InfoNetwork.Util;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// NEWSSERVUP                
    /// Verify all NewsHeadlineStreaming TestCase
    /// </summary>
    public class NewsHeadlineStreaming : BaseTestCaseRealtime<bool>
    {
        /// <summary>
        /// Used both as the RawValue set when realtime is not initialised and as the exception
        /// message compared in GetValue, so both routes reach the same case in ProcessValue.
        /// </summary>
        private const string INITIAL_REALTIME_FAILURE = "Cannot initialize Real-time";
        /// <summary>
        /// Timeout replies from the plugin call; ProcessValue gives each one its own inconclusive
        /// message.
        /// </summary>
        private const string NEWS_TIMEOUT_NFCP_UBMS = "NFCP_UBMS";
        private const string NEWS_TIMEOUT_N2_UBMS = "N2_UBMS";

        /// <summary>
        /// Constructor
        /// </summary>
        public NewsHeadlineStreaming()
            : base("NEWSSERVUP")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_42;
            _groupId = "#group.network.news";
            _testId = "42";
            _groupName = "network";
        }

        /// <summary>
        /// Supplies false as this test's result for a failed realtime initialisation.
        /// </summary>
        public override bool GetFailedInitRealtimeResult()
        {
            return false;
        }

        private string TestLogic()
        {
            // Get the RIC from the config properties file
            string ric = Kobra.GetKobraConfigPropertyValue("KOBRA/OBJECTS/NEWS/REALTIMENEWSRIC");
            // Recorded before the plugin call, so the RIC is available even if that call throws.
            SetVariable("RIC", ric);
            // Test NewsHeadlineStreaming in RST plugin
            string rawValue = RstPluginCLRWrapper.TestNewsHeadlineStreaming(ric);
            // Set rawValue to summary
            Logger.Trace("NewsHeadlineStreaming.GetValue(): RawValue = " + rawValue);
            return rawValue;
        }
        /// <summary>
        /// Gets raw value of the test by 
        /// test specific statement or calling LEE test methods
        /// </summary>
        protected override void GetValue()
        {
            // Skips the plugin call entirely when realtime start-up did not succeed.
            if (!Engine.IsInitialRealtimeSuccess)
            {
                RawValue = INITIAL_REALTIME_FAILURE;
                return;
            }

            try
            {
                // Set to the Raw value
                RawValue = TestLogic();
            }
            catch (Exception e)
            {
                // An exception carrying exactly the realtime failure text is treated like the
                // check above and ends in TestStatus.Fail.
                if (e.Message == INITIAL_REALTIME_FAILURE)
                {
                    RawValue = e.Message;
                    _errorParameter1 = e.Message;
                    Logger.Trace("NewsHeadlineStreaming.GetValue(): Error Cannot initialize Real-time.");
                    Logger.Trace("NewsHeadlineStreaming.GetValue(): Error Message - " + e.Message);
                    Logger.Trace("NewsHeadlineStreaming.GetValue(): RawValue = " + RawValue);
                }
                else
                {
                    // "Fail" matches no case in ProcessValue, so it falls to the default branch
                    // and reports Inconclusive, not Fail.
                    RawValue = "Fail";
                    _errorParameter1 = e.Message;
                    Logger.Trace("NewsHeadlineStreaming.GetValue(): Other Error occurred.");
                    Logger.Trace("NewsHeadlineStreaming.GetValue(): Error Message - " + e.Message);
                    Logger.Trace("NewsHeadlineStreaming.GetValue(): RawValue = " + RawValue);
                }
            }
        }
        /// <summary>
        /// Process raw value if necessary
        /// For some test cases, raw value might not be displayable 
        /// after GetValue(), so we need to process the value to be displayable
        /// </summary>
        protected override void ProcessValue()
        {
            _resultID = "tr.42.default";
            // Matching is exact and case-sensitive, so only the literal "OK" passes; any other
            // plugin reply falls to the default branch.
            switch (RawValue)
            {
                case "OK":
                    _status = TestStatus.Pass;
                    _description = "Pass";
                    break;
                case NEWS_TIMEOUT_NFCP_UBMS:
                    _status = TestStatus.Inconclusive;
                    _description = Messages.Messages.TESTMSG_DC_TITLE_TEST_42_TIMEOUT_NFCP_UBMS;
                    break;
                case NEWS_TIMEOUT_N2_UBMS:
                    _status = TestStatus.Inconclusive;
                    _description = Messages.Messages.TESTMSG_DC_TITLE_TEST_42_TIMEOUT_N2_UBMS;
                    break;
                case INITIAL_REALTIME_FAILURE:
                    _status = TestStatus.Fail;
                    _description = Messages.Messages.TESTMSG_DC_TITLE_SYSTEM_PLUGIN_REALTIME_FAILURE;
                    break;
                default:
                    _status = TestStatus.Inconclusive;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_RST_FAIL_WRIC;
                    break;
            }
        }

        protected override bool RunTestCase()
        {
            // Set to the Raw value
            try
            {
                // Any exception, including a realtime initialisation failure, makes this return
                // false.
                return TestLogic() == "OK";
            }
            catch
            {
                return false;
            }
        }
    }
}
