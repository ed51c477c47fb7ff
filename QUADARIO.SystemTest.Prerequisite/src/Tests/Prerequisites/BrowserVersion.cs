/*
 * Reads the Internet Explorer version string from the local machine key and reduces it to its
 * major number. The result becomes RawValue, which names one of the results registered in the
 * constructor: "11" passes, and the error key and every other number give warnings.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using System;
    using Microsoft.Win32;
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.Utils;

    /// <summary>
    /// Reports the installed Internet Explorer major version; version 11 passes.
    /// </summary>
    [Eikon4Required]
    public class BrowserVersion : Test
    {
        private const string RegistryPath = @"SOFTWARE\Microsoft\Internet Explorer";

        public BrowserVersion()
        {
            _title = Messages.TESTMSG_DC_TITLE_TEST_11;
            _groupId = "#group.prerequisites.software";
            _testId = "11";
            _defaultDescription = null;
            _defaultRecommendation = Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_11;
            _groupName = "Prerequisites";
            AddTestResult(new TestResult("11", "to.11.ie", TestStatus.Pass, Messages.TESTMSG_RUN_DESCRIPTION_TO_11_IE, null));
            AddTestResult(new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.Warning, Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA, null));
            // The "*" entry carries the warning for any major version other than 11.
            AddTestResult(new TestResult("*", "to.11.ie_other", TestStatus.Warning, Messages.TESTMSG_RUN_DESCRIPTION_TO_11_IE_OTHER, null));
        }

        /// <summary>
        /// From version 10 on "svcVersion" holds the real version, "Version" then reads 9.x.
        /// </summary>
        protected override void GetValue()
        {
            // svcVersion is read first; a missing or empty value falls back to "Version".
            var version = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, RegistryPath, "svcVersion");
            if (string.IsNullOrEmpty(version))
            {
                version = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, RegistryPath, "Version");
            }
            Version parsed;
            // "11.0.9600.x" yields "11". Version.TryParse needs at least two components, so null,
            // a malformed string or a bare "11" gives the error key.
            RawValue = Version.TryParse(version, out parsed) ? parsed.Major.ToString() : "unableToRetrieveDataError";
        }
    }
}
