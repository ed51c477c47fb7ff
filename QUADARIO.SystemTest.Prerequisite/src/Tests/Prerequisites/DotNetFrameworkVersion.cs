/*
 * Gets the installed .NET Framework versions from DotNetInfoUtils and publishes the list as a
 * variable. It then maps the latest version to "supported", "notSupported" or the error key by
 * comparing it with 4.5. Any exception during the lookup is logged and also gives the error key.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using System;
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.Utils;

    /// <summary>
    /// Reports the installed .NET Framework versions; the latest one must be 4.5 or later.
    /// </summary>
    [Eikon4Required]
    public class DotNetFrameworkVersion : Test
    {
        /// <summary>
        /// Compared as a whole Version: 4.5 and 4.6.2 are supported, while 4.0 and 3.5 are not.
        /// </summary>
        private static readonly Version MinimumVersion = new Version(4, 5);

        public DotNetFrameworkVersion()
        {
            _title = Messages.TESTMSG_DC_TITLE_TEST_124;
            _groupId = "#group.prerequisites.software";
            _testId = "124";
            _defaultDescription = Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_124;
            _defaultRecommendation = Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_124;
            _groupName = "Prerequisites";
            AddTestResult(new TestResult("supported", "to.124.supported", TestStatus.Pass, Messages.TESTMSG_RUN_DESCRIPTION_PASS_TEST_124, null));
            AddTestResult(new TestResult("notSupported", "to.124.not_supported", TestStatus.Warning, Messages.TESTMSG_RUN_DESCRIPTION_PASS_WARNING_124, null));
            AddTestResult(new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.Warning, Messages.TESTMSG_RUN_DESCRIPTION_PASS_ERROR_124, null));
        }

        /// <summary>
        /// The latest entry reads like "4.6.2", "4.0 Full" or "3.5 SP1": its first word is the
        /// version. The whole list goes to the "DotNetVersionList" variable.
        /// </summary>
        protected override void GetValue()
        {
            try
            {
                var info = DotNetInfoUtils.DotnetVersionList();
                // Published before parsing, so the list is set even when the latest entry cannot
                // be read.
                SetVariable("DotNetVersionList", info.VersionList);
                Version latest;
                // Only the text before the first space is parsed. "4.0 Full" becomes 4.0, which is
                // below 4.5 and gives notSupported. A single number such as "4" fails TryParse and
                // gives the error key.
                if (!Version.TryParse(info.LatestVersion.Split(' ')[0], out latest))
                {
                    RawValue = "unableToRetrieveDataError";
                    return;
                }
                RawValue = latest >= MinimumVersion ? "supported" : "notSupported";
            }
            catch (Exception ex)
            {
                // A null LatestVersion, or any failure inside DotNetInfoUtils, ends here with the
                // error key.
                Logger.Error("DotNetFrameworkVersion.GetValue(): error = " + ex.Message);
                RawValue = "unableToRetrieveDataError";
            }
        }
    }
}
