/*
 * Reads Excel's major version, sub-version and bitness from global redefine results, then checks
 * them against minimum VBA versions found by VBAVersion. The result starts as Pass and is lowered
 * to Warning when a check fails. GetValue fills the three fields and ProcessValue reads them, so
 * GetValue has to run first.
 */
using System;
using QUADARIO.SystemTest.External;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Tests.Prerequisites;

namespace QUADARIO.SystemTest.Tests.Information
{
    internal class ExcelVBA : Test
    {
        /// <summary>
        /// These three fields stay "" until GetValue sets them.
        /// </summary>
        string _excelVersion = "";
        string _excelSubVersion = "";
        string _excelBit = "";

        public ExcelVBA()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_1004;
            _groupId = "#group.information.system";
            _testId = "1004";
            _defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_24;
            _groupName = "information";

        }

        protected override void GetValue()
        {
            _excelVersion = GetGlobalReDefineResult("excel.version");
            _excelSubVersion = GetGlobalReDefineResult("excel.sub_version");
            _excelBit = GetGlobalReDefineResult("excel.bit");
        }

        protected override void ProcessValue()
        {
            Version minVBA32 = new Version("6.5");
            Version minVBA32For2010 = new Version("7.0");
            Version minVBA32For2013 = new Version("7.1");
            Version minVBA64For2010 = new Version("7.0");
            Version minVBA64For2013 = new Version("7.1");

            // Pass is set before any early return, so a missing or non-numeric Excel version still
            // reports Pass.
            _status = TestStatus.Pass;
            RawValue = "Pass";

            // This returns only when both the version and the bitness are empty; if just one is
            // empty, the checks continue.
            if (string.IsNullOrEmpty(_excelVersion) && string.IsNullOrEmpty(_excelBit))
            {
                return;
            }

            // FindVbaVersion runs once, before any query on vbaVersion below.
            VBAVersion vbaVersion = new VBAVersion();
            vbaVersion.FindVbaVersion();

            int excelVersion;

            // A non-integer version such as "14.0" throws FormatException here, and the test stays
            // at Pass.
            try
            {
                excelVersion = System.Convert.ToInt32(_excelVersion);
            }
            catch (FormatException)
            {
                return;
            }

            bool is64Bit;
            // version365 and is64Bit are used only by the 365 clauses. An empty version365 means
            // those clauses can never warn.
            string version365 = vbaVersion.GetVBAVersionFor365(out is64Bit, _excelBit == "64");

            // Examples: bit "64" with version 14 warns unless VBA 7.0 is supported for X64. Bit
            // "32" with version 11 always warns. Version 13 has no rule in either branch, so it
            // can warn only through the 365 clause.
            if (_excelBit == "64")
            {
                // 64-bit: warn below 14, on 14 without VBA 7.0, on non-365 15 without 7.1, or on
                // 365 when a VBA version is found and it is not 64-bit.
                if (
                        (excelVersion < 14) ||
                        (excelVersion == 14 && !vbaVersion.IsVersionSupported(minVBA64For2010, ExcelTarget.X64)) ||
                        (
                        excelVersion == 15
                        &&
                            (_excelSubVersion != "365" && !vbaVersion.IsVersionSupported(minVBA64For2013, ExcelTarget.X64))
                        ) ||
                        (!string.IsNullOrEmpty(_excelSubVersion) && _excelSubVersion == "365" && !string.IsNullOrEmpty(version365) && !is64Bit)
                    )
                    RawValue = "Warning";
            }
            else
            {
                // 32-bit: as above, but the floor is 12 with VBA 6.5, and 365 warns when the VBA
                // found is 64-bit.
                if (
                        (excelVersion < 12) ||
                        (excelVersion == 12 && !vbaVersion.IsVersionSupported(minVBA32, ExcelTarget.X86)) ||
                        (excelVersion == 14 && !vbaVersion.IsVersionSupported(minVBA32For2010, ExcelTarget.X86)) ||
                        (
                        excelVersion == 15
                        &&
                            (_excelSubVersion != "365" && !vbaVersion.IsVersionSupported(minVBA32For2013, ExcelTarget.X86))
                        ) ||
                        (!string.IsNullOrEmpty(_excelSubVersion) && _excelSubVersion == "365" && !string.IsNullOrEmpty(version365) && is64Bit != false)
                    )
                    RawValue = "Warning";
            }

            // RawValue carries the decision. Status, description and recommendation change only on
            // Warning; otherwise the defaults stay.
            if (RawValue == "Warning")
            {
                _status = TestStatus.Warning;
                _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_1004_WARNING;
                _defaultRecommendation = Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_1004_WARNING;
            }
        }
    }
}
