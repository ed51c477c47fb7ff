/*
 * Reads the file version and description of MSXML6.dll from the system directory, requires a
 * major.minor of at least 6.0, and stores a display string as MSXML6FullVersion. If reading the
 * file throws, GetValue logs the message and RawValue stays empty, which matches the failing empty
 * key registered in CreateResultsList. A successful read sets RawValue to the valid or invalid
 * key. The constructor calls Init, which fills the test's identifiers and registers the outcomes.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Messages;

    [Eikon4Required()]
    public class MSXML6Version : Test
    {
        public MSXML6Version()
        {
            Init();
        }

        public void Init()
        {
            this._title = Messages.TESTMSG_DC_TITLE_TEST_19;
            this._groupId = "#group.prerequisites.software";
            this._testId = "19";
            this._defaultDescription = null;
            this._defaultRecommendation = Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_19;
            this._groupName = "Prerequisites";
            this.CreateResultsList();
        }

        protected override void GetValue()
        {
            string _sTestResult = "";
            string _sFileDescription = "";
            string _sStrippedMSXMLVersion = "";
            string _sMinVersion = "";

            try
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, "MSXML6.dll"));
                _sStrippedMSXMLVersion = versionInfo.FileVersion;
                _sFileDescription = versionInfo.FileDescription;
                // Builds a two-part "major.minor" string, so the Version parsed from it has no
                // build or revision.
                _sMinVersion = versionInfo.FileMajorPart.ToString() + "." + versionInfo.FileMinorPart.ToString(); 
                _sTestResult = _sStrippedMSXMLVersion;

            }
            catch (Exception ex)
            {
                _sTestResult = "";
                Logger.Error("MSXML6Version.GetValue(): exception = " + ex.Message);
            }

            // Skips the comparison and the MSXML6FullVersion variable when the read failed,
            // leaving RawValue empty.
            if (!_sTestResult.Equals(""))
            {
                Version minVersion = new Version("6.0");
                Version Version = new Version(_sMinVersion);
                // Any version with major 6 or higher passes, e.g. 6.0 and 6.30, while 5.20 fails.
                if (minVersion <= Version)
                    _sTestResult = "MSXML6VersionValid";
                else
                    _sTestResult = "MSXML6VersionInvalid";

                if (!_sFileDescription.Contains("SP"))
                {
                    // When the description names no service pack, integer division of the minor
                    // part by ten supplies one, e.g. minor 20 gives " SP2" and minor 5 gives "
                    // SP0".
                    _sFileDescription += " SP" + (Version.Minor / 10).ToString();
                }

                // The display string is the description minus its first six characters, followed
                // by the full file version in parentheses.
                _sStrippedMSXMLVersion = _sFileDescription.Remove(0, 6) + " (" + _sStrippedMSXMLVersion + ")";
                SetVariable("MSXML6FullVersion", _sStrippedMSXMLVersion.ToString());

            }

            RawValue = _sTestResult;
        }

        private void CreateResultsList()
        {
            AddTestResult(new TestResult("MSXML6VersionInvalid", "to.19.MSXML.6.0.invalid", TestStatus.Fail, Messages.TESTMSG_RUN_DESCRIPTION_MSXML6_INVALID));
            AddTestResult(new TestResult("MSXML6VersionValid", "to.19.MSXML.6.0.valid", TestStatus.Pass, Messages.TESTMSG_RUN_DESCRIPTION_MSXML6_VALID));
            // The empty key catches a failed read in GetValue and reports it as a fail, not an
            // error.
            AddTestResult(new TestResult("", "to.19.MSXML.6.0.empty", TestStatus.Fail, Messages.TESTMSG_RUN_DESCRIPTION_MSXML6_EMPTY));
        }
    }
}
