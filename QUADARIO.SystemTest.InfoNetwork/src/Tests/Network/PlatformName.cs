/*
 * Reports the platform name read from the RDE_SSO_DATA_CENTER configuration property, or from
 * PlatformNameMock when that is non-empty. GetValue stores the value unchanged in RawValue and in
 * the value variable. RunTestCase returns it in title case, or an empty string when the value is
 * missing or reading it throws.
 */
using System;
using System.Globalization;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// TC120: Platform Name
    /// Test description: To get the platform name.
    /// </summary>
    public class PlatformName : BaseTestCase<string>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PlatformName() : base("PLATFNAME")
        {
            // Title
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_120;

            // Group id
            _groupId = "#group.networking.connected";

            // Test id
            _testId = "120";

            _groupName = "network";

            // Create results list
            CreateResultsList();
        }

        public string PlatformNameMock { get; set; }

        /// <summary>
        /// An empty mock counts as unset, so the configuration value is used.
        /// </summary>
        private string TestLogic()
        {
            return string.IsNullOrEmpty(PlatformNameMock)?Kobra.GetKobraConfigPropertyValue("RDE_SSO_DATA_CENTER"):PlatformNameMock;
        }

        /// <summary>
        /// Get Raw Value
        /// </summary>
        protected override void GetValue()
        {
            try
            {
                RawValue = TestLogic();
                SetVariable("value", RawValue);
        
                Logger.Trace("PlatformName.GetValue(): RawValue = " + RawValue);
            }
            catch (Exception ex)
            {
                // Failures are logged at trace level only and shown as WARNING, the key of the
                // warning result.
                Logger.Trace("PlatformName.GetValue(): Error occurred while testing platform name - " + ex.Message);
                RawValue = "WARNING";
            }
        }

        /// <summary>
        /// Creates the results list
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult("*", "test.120.info", TestStatus.Information,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_120_PLATFORMNAME));

            AddTestResult(new TestResult("WARNING", "test.120.warning",
                TestStatus.Warning, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_120_NOVALUE));
        }

        protected override string RunTestCase()
        {
            try
            {
                string platformName = TestLogic();
                if (string.IsNullOrEmpty(platformName))
                {
                    return string.Empty;
                }
                // Fixed en-US rules with user overrides disabled make the casing independent of
                // the machine's settings.
                var myTI = new CultureInfo("en-US", false).TextInfo;
                // Lowering first lets ToTitleCase change all-caps words: LONDON CENTRAL becomes
                // london central, then London Central.
                platformName = myTI.ToTitleCase(platformName.ToLower());
                return platformName;
            }
            catch
            {
                return string.Empty;
            }
        }


    }
}
