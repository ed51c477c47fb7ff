using System;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Tests;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    [Eikon4Required]
    internal class WmiService : OpsConsole.Core.BaseTestCase<bool>
    {
        /// <summary>
        /// "ISWMIENA" is the test key that the description and recommendation notes in Init also
        /// refer to.
        /// </summary>
        public WmiService() : base("ISWMIENA")
        {
            Init();
        }
        /// <summary>
        /// This method reads the value from WMI's OperatingSystem Caption (win32_OperatingSystem).
        /// In case of an Exception (which should never happen) the error is written to the trace log.
        /// </summary>
        /// <returns>Boolean value indicating the result state.
        /// Returns True if the value equals the string "ok",
        /// otherwise returns false</returns>
        protected override bool RunTestCase()
        {
            GetValue();
            // RawValue is only ever set to "ok" or "error", or left as it was when GetValue
            // throws, so any value but "ok" makes the check fail.
            return (RawValue == "ok");
        }

        protected override void GetValue()
        {
            try
            {
                // First get's the Operating System name
                var osName =
                    QUADARIO.SystemTest.Utils.WMIQuery.GetWMIStringValue(@"SELECT Caption FROM Win32_OperatingSystem", "Caption");
                // An "Unknown" name means the WMI query is blocked or the WMI service is stopped
                RawValue = osName.Equals("Unknown") ? "error" : "ok";
                // The caption is stored even when it reads "Unknown", so the run description can
                // show whatever name the query returned.
                SetVariable("osName", osName);
            }
            catch (Exception e)
            {
                // The exception is only traced, not rethrown: RawValue keeps its previous value
                // and "osName" is not set, so the result falls to the "*" entry.
                Logger.Trace(string.Format("Error in WmiService.GetValue(), message = [{0}]", e.ToString()));
            }
        }
        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_134;
            _groupId = "#group.prerequisites.software";
            _testId = "134";
            /* === Description Algorithm for Test ISWMIENA =============================
             * 1) !ok => The host results for WMI failed.
             * 2)	ok => The WMI check was passed.
             * ========================================================================= 
             */
            _defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_134;

            /* === Recommendation Algorithm for Test ISWMIENA ==========================
             * 1) ok => depends on your environment.
             * 2) error => Please check you Test environment and find out, why WMI query is blocked or the service is disabled.
             * ========================================================================= 
             */
            _defaultRecommendation = Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_134;           
            
            _groupName = "Prerequisites";
            // The result list is built at the end of Init.
            CreateResultsList();
        }
        private void CreateResultsList()
        {
            AddTestResult(new TestResult("ok", "tr.134.ok", TestStatus.OK, QUADARIO.SystemTest.Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_134_OK, QUADARIO.SystemTest.Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_134_OK));
            // The "*" key catches every raw value other than "ok", including "error" and a value
            // left unset by a failed query.
            AddTestResult(new TestResult("*", "tr.134.error", TestStatus.Error, QUADARIO.SystemTest.Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_134_ERROR, QUADARIO.SystemTest.Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TO_134_ERROR));

        }
    }
}
