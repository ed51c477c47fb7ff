/*
 * Checks streaming availability by picking a random equity RIC, storing it in the RIC variable and
 * asking the RST plugin wrapper to test streaming for it. The plugin's text becomes the raw value:
 * "OK" passes, the init-failure text marks a real-time init failure, and anything else fails. When
 * real-time initialisation has not succeeded, GetValue skips the plugin call.
 */
using System;
using QUADARIO.SystemTest.InfoNetwork.Util;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    public class StreamingAvailability : BaseTestCaseRealtime<bool>
    {
        public StreamingAvailability()
            : base("STRMSERVUP")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_40;
            _groupId = "#group.realtime";
            _testId = "40";
            _groupName = "network";
        }

        protected override bool RunTestCase()
        {
            try
            {
                // Only "OK" counts as success; any exception gives false.
                return TestLogic() == "OK";
            }
            catch
            {
                return false;
            }
        }

        public override bool GetFailedInitRealtimeResult()
        {
            return false;
        }

        private string TestLogic()
        {
            // Holds the chosen RIC, stored as a variable before the plugin call so it stays set
            // even when the call throws.
            var httpUrl = RicSelection.GetRandomRic("EQU");
            SetVariable("RIC", httpUrl);
            return RstPluginCLRWrapper.TestStreamingAvailability(httpUrl);
        }

        protected override void GetValue()
        {
            if (!Engine.IsInitialRealtimeSuccess)
            {
                RawValue = "Cannot initialize Real-time";
                return;
            }
            try
            {
                RawValue = TestLogic();
            }
            catch (Exception e)
            {
                // Matches the same init-failure text as the guard above, so a plugin exception
                // carrying it is classed as an init failure; other exceptions become "Fail".
                if (e.Message == "Cannot initialize Real-time")
                {
                    RawValue = e.Message;
                    _errorParameter1 = e.Message;
                }
                else
                {
                    RawValue = "Fail";
                    _errorParameter1 = e.Message;
                }
            }
        }

        protected override void ProcessValue()
        {
            _resultID = "tr.40.default";
            switch (RawValue)
            {
                case "OK":
                    _status = TestStatus.Pass;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_RST_PASS_WRIC;
                    break;

                case "Cannot initialize Real-time":
                    _status = TestStatus.InitRealtimeFailure;
                    _description = Messages.Messages.TESTMSG_DC_TITLE_SYSTEM_PLUGIN_REALTIME_FAILURE;
                    break;

                default:
                    _status = TestStatus.Fail;
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_RST_FAIL_WRIC;
                    break;
            }
        }
    }
}
