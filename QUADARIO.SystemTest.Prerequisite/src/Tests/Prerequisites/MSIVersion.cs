/*
 * Checks that msi.dll in the system directory has a file version of at least 5.0 and reports one
 * of three registered outcomes. RunTestCase returns the raw FileVersion string. GetValue publishes
 * that string as MSIFullVersion and sets RawValue to a result key. Both methods read the version
 * through GetVersionOfMsiDll, and each call reads the file again. Every RawValue set here matches
 * a key that CreateResultsList registers from Init.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.OpsConsole.Core;

    [Eikon4Required]
    public class MSIVersion : BaseTestCase<string>
    {
        public MSIVersion() : base("MSIVERSION")
        {
            Init();
        }

        public void Init()
        {
            _title = Messages.TESTMSG_DC_TITLE_TEST_7;
            _groupId = "#group.prerequisites.software";
            _testId = "7";
            _defaultDescription = null;
            _defaultRecommendation = Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_7;
            _groupName = "Prerequisites";
            CreateResultsList();
        }

        /// <summary>
        /// Returns null instead of throwing when the version cannot be read, for example when the
        /// file is missing, and logs the exception message; both callers treat null as the failure
        /// case.
        /// </summary>
        private static System.Diagnostics.FileVersionInfo GetVersionOfMsiDll()
        {
            try {
                var msiDllPath = Path.Combine(Environment.SystemDirectory, "msi.dll"); 
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(msiDllPath);
            }catch(Exception ex){
                Logger.Error("MSIVersion.TestLogic(): error = " + ex.Message);  
                return null;
            }
        }

        protected override string RunTestCase()
        {
            var versionInfo = GetVersionOfMsiDll();
            if (versionInfo != null)
                return versionInfo.FileVersion;

            return null;
        }

        protected override void GetValue()
        {
            var versionInfo = GetVersionOfMsiDll();
            if (versionInfo == null)
            {
                // The failure path still sets MSIFullVersion, to an empty string, before reporting
                // the error key.
                SetVariable("MSIFullVersion", "");
                RawValue = "unableToRetrieveDataError";
                return;
            }

            SetVariable("MSIFullVersion", versionInfo.FileVersion);
            // Only the major and minor parts are compared, so build and revision are ignored: 4.5
            // gives MSIVersionNotSupported, while 5.0 or 6.1 give MSIVersionSupported.
            var version = new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart);

            RawValue = version >= new Version("5.0") ? "MSIVersionSupported" : "MSIVersionNotSupported";
        }

        private void CreateResultsList()
        {
            AddTestResult(new TestResult("MSIVersionNotSupported", "to.7.MSIVersionNotSupported", TestStatus.Fail, Messages.TESTMSG_RUN_DESCRIPTION_TO_7_MSIVersionNotSupported));
            AddTestResult(new TestResult("MSIVersionSupported", "to.7.MSIVersionSupported", TestStatus.Pass, Messages.TESTMSG_RUN_DESCRIPTION_TO_7_MSIVersionSupported));
            // The error key is the one GetValue sets when the version could not be read, reported
            // as an error rather than a fail.
            AddTestResult(new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.Error, Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA));
        }
    }
}
