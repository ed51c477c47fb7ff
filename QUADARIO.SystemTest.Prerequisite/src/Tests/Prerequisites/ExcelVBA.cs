/*
 * Warns when the installed VBA runtime is older than the minimum for the detected Excel major
 * version and bitness. GetValue only copies Excel's version, sub-version and bitness from shared
 * results. ProcessValue starts from Pass and downgrades to Warning by comparing VBAVersion's
 * findings with per-version minimums. Missing Excel data, or a version that is not a number,
 * leaves the result at Pass.
 */
using System;
using Microsoft.Win32;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.External;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    class ExcelVBA : Test
    {
        private string _excelVersion = "";
        private string _excelSubVersion = "";
        private string _excelBit = "";

        public ExcelVBA()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_1004;
            _groupId = "#group.prerequisites.software";
            _testId = "1004";
            _defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_24;
            _groupName = "Prerequisites";
        }

        protected override void GetValue()
        {
            // ProcessValue relies on these three fields being filled here first.
            _excelVersion = GetGlobalReDefineResult("excel.version");
            _excelSubVersion = GetGlobalReDefineResult("excel.sub_version");
            _excelBit = GetGlobalReDefineResult("excel.bit");
        }

        protected override void ProcessValue()
        {
            // Minimums by major version: 12 needs 6.5, 14 needs 7.0, and 15 and 16 need 7.1;
            // 64-bit has no entry for 12.
            Version minVBA32 = new Version("6.5");
            Version minVBA32For2010 = new Version("7.0");
            Version minVBA32For2013 = new Version("7.1");
            Version minVBA32For2016 = new Version("7.1");

            Version minVBA64For2010 = new Version("7.0");
            Version minVBA64For2013 = new Version("7.1");
            Version minVBA64For2016 = new Version("7.1");

            // Pass is the default, so each early return below leaves the test passing.
            _status = TestStatus.Pass;
            RawValue = "Pass";

            // The test is skipped only when both version and bitness are empty; an empty version
            // with a known bitness continues to the numeric parse.
            if (string.IsNullOrEmpty(_excelVersion) &&
                string.IsNullOrEmpty(_excelBit))
            {
                return;
            }
            
            VBAVersion vbaVersion = new VBAVersion();
            // The VBA lookup must run before the IsVersionSupported and GetVBAVersionFor365 calls
            // below.
            vbaVersion.FindVbaVersion();

            int n;
            try
            {
                n = Convert.ToInt32(_excelVersion);
            }
            catch (FormatException)
            {
                // Only a FormatException is handled here, and it keeps Pass.
                return;
            }

            bool is64Bit;
            // Queried with the expected bitness; is64Bit reports the bitness of the 365 VBA that
            // was found.
            string version365 = vbaVersion.GetVBAVersionFor365(out is64Bit, _excelBit == "64");
            // Only the exact string "64" selects the 64-bit rules, so any other bitness, including
            // empty, uses the 32-bit rules. When the sub-version is "365", the checks for versions
            // 15 and 16 are skipped and only the 365 VBA's bitness is compared, e.g. a 32-bit 365
            // VBA under 64-bit Excel warns. Under the 32-bit rules version 13 has no check and
            // passes.
            if (_excelBit == "64")
            {
                /// For 64 bit
                if (n < 14
                    || (n == 14 && !vbaVersion.IsVersionSupported(minVBA64For2010, ExcelTarget.Excel64Only))
                    || (n == 15 && _excelSubVersion != "365" && !vbaVersion.IsVersionSupported(minVBA64For2013, ExcelTarget.Excel64Only))
                    || (n == 16 && _excelSubVersion != "365" && !vbaVersion.IsVersionSupported(minVBA64For2016, ExcelTarget.Excel64Only))
                    || (!string.IsNullOrEmpty(_excelSubVersion) && _excelSubVersion == "365" && !string.IsNullOrEmpty(version365) && !is64Bit)
                )
                {
                    RawValue = "Warning";
                }
            }
            else
            {
                /// For 32 bit
                if (n < 12
                    || (n == 12 && !vbaVersion.IsVersionSupported(minVBA32, ExcelTarget.Excel32Only))
                    || (n == 14 && !vbaVersion.IsVersionSupported(minVBA32For2010, ExcelTarget.Excel32Only))
                    || (n == 15 && _excelSubVersion != "365" && !vbaVersion.IsVersionSupported(minVBA32For2013, ExcelTarget.Excel32Only))
                    || (n == 16 && _excelSubVersion != "365" && !vbaVersion.IsVersionSupported(minVBA32For2016, ExcelTarget.Excel32Only))
                    || (!string.IsNullOrEmpty(_excelSubVersion) && _excelSubVersion == "365" && !string.IsNullOrEmpty(version365) && is64Bit != false)
                   )
                {
                    RawValue = "Warning";
                }
            }

            // Only a Warning outcome replaces the status and messages; a pass keeps the defaults
            // from the constructor.
            if (RawValue == "Warning")
            {
                _status = TestStatus.Warning;
                _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_1004_WARNING;
                _defaultRecommendation = Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_1004_WARNING;
            }
        }
    }
}
