/*
 * Reads the file version and description of msxml3.dll from the system directory, requires a
 * major.minor of at least 8.10, and stores a display string as MSXML3FullVersion. If the read
 * throws, GetValue leaves RawValue empty, and CreateResultsList registers that empty key as a
 * failing outcome. Otherwise RawValue becomes the valid or invalid key. Init runs from the
 * constructor, sets the test's identifiers and registers those outcomes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUADARIO.SystemTest.Core;
using System.Diagnostics;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using QUADARIO.SystemTest.Messages;

    [Eikon4Required()]
    public class MSXML3Version : Test
    {
        public MSXML3Version()
        {
            Init();
        }

        public void Init()
        {
            _title = Messages.TESTMSG_DC_TITLE_TEST_8;
            _groupId = "#group.prerequisites.software";
            _testId = "8";
            _defaultDescription = null;
            _defaultRecommendation = Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_8;
            _groupName = "Prerequisites";

            CreateResultsList();
        }

        protected override void GetValue()
        {
            string _sTestResult = "";
            string _sFileDescription = "";
            string _sStrippedMSXMLVersion = "";
            string _sMinVersion = "";

            try
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, "msxml3.dll"));
                _sStrippedMSXMLVersion = versionInfo.FileVersion;
                _sFileDescription = versionInfo.FileDescription;
                // Keeps only major and minor, e.g. "8.110", so the comparison below ignores build
                // and revision.
                _sMinVersion = versionInfo.FileMajorPart.ToString() + "." + versionInfo.FileMinorPart.ToString(); 
                _sTestResult = _sStrippedMSXMLVersion;

            }
            catch (Exception ex)
            {
                _sTestResult = "";
                Logger.Error("MSXML3Version.GetValue(): exception = " + ex.Message);
            }

            // An empty result means the read failed, so the comparison and MSXML3FullVersion are
            // skipped and RawValue stays empty.
            if (!_sTestResult.Equals(""))
            {
                Version minVersion = new Version("8.10");
                Version Version = new Version(_sMinVersion);
                // Version compares each part as a number, not as text, so 8.9 is below 8.10 and
                // fails, while 8.110 passes.
                if (minVersion <= Version)
                    _sTestResult = "MSXML3VersionValid";
                else
                    _sTestResult = "MSXML3VersionInvalid";

                if (!_sFileDescription.Contains("SP"))
                {
                    // The minor part divided by ten with integer division becomes a service pack
                    // suffix, e.g. minor 30 gives " SP3"; it is added only when the description
                    // has no "SP" yet.
                    _sFileDescription += " SP" + (Version.Minor/10).ToString();
                }

                // Drops the first six characters of the description and appends the full file
                // version in parentheses.
                _sStrippedMSXMLVersion = _sFileDescription.Remove(0, 6) + " (" + _sStrippedMSXMLVersion + ")";
                SetVariable("MSXML3FullVersion", _sStrippedMSXMLVersion.ToString());
            }

            RawValue = _sTestResult;
        }

        private void CreateResultsList()
        {
            AddTestResult(new TestResult("MSXML3VersionInvalid", "to.8.MSXML.3.0.invalid", TestStatus.Fail, Messages.TESTMSG_RUN_DESCRIPTION_MSXML3_INVALID));
            AddTestResult(new TestResult("MSXML3VersionValid", "to.8.MSXML.3.0.valid", TestStatus.Pass, Messages.TESTMSG_RUN_DESCRIPTION_MSXML3_VALID));
            AddTestResult(new TestResult("", "to.8.MSXML.3.0.empty", TestStatus.Fail, Messages.TESTMSG_RUN_DESCRIPTION_MSXML3_EMPTY));
        }
    }
}
