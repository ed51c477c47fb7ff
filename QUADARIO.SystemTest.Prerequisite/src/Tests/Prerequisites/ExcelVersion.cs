/*
 * Detects the installed Excel by probing the Office InstallRoot registry keys for majors 9 to 18
 * in both registry views, then reading the file version of each EXCEL.EXE found. Construction runs
 * the COM-registration probe first, because the static major it sets feeds the 365 results. It
 * then declares every result with five redefine values and fills the program-id map that the
 * detection code indexes. GetValue counts installs per major. One install is named from the CurVer
 * server path plus bitness, service pack and patch suffixes, while several become readable lists.
 * GetExcelVersionInternal reruns detection and maps the raw name to a short code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    /// <summary>
    /// Detects installed Excel versions from the registry and file versions. It reports one raw
    /// result code, and for side-by-side installs also a readable list of the detected versions.
    /// </summary>
    public class ExcelVersion : Test
    {
        // Dictionary mapping Excel version to ExcelVersionRedefineForInternal
        private readonly Dictionary<string, string> _mapExcelVersionRedefineForInternal = new Dictionary<string, string>();

        // Dictionary mapping ProgramId to Excel file Version
        private readonly Dictionary<string, int> _mapFileVersionFromProgramId = new Dictionary<string, int>();

        // Version number extracted from the version string e.g. 14.0.7010.1001 => 14
        private static int _majorVersion; // Static is used for redefining assessment
        // Build version extracted from the version string e.g. 14.0.7010.1001 => 7010
        private int _buildVersion;
        // List of paths for all the excel Installations
        private readonly List<string> _applicationPathList = new List<string>();
        // String from GetRawValue
        private string _rawResult = "";
        // List of the detected Excel versions, e.g. Excel 2007 SP2, Excel 2010 SP1 32-bit
        private string _sxsDetectedVersion = "";
        // Complement of _sxsDetectedVersion (see above), with simpler versions for the final report, e.g. 2007 SP2, 2010 SP1
        private string _sxsDetectedVersionRedefine = "";
        // Number of Excel versions installed.
        private int _sxsInstallationCount;
        /// <summary>
        /// The inclusive range of Office majors probed in the registry.
        /// </summary>
        private const int ExcelMinVersion = 9;
        /// <summary>
        /// Raising this bound makes FindExcelVersions probe one more major in each registry view.
        /// In the single-install path, a major above 16 only gets a plain "_32" or "_64" raw name
        /// when Office 365 is not detected. Results are declared only for 17 and 18 in that form.
        /// </summary>
        private const int ExcelMaxVersion = 18;

        // This mocked version of majorVersion
        private int _majorVersionMock = 0;

        /// <summary>
        /// Used to force the major version reported for 365 results, instead of the detected one. A
        /// value of 0 means use the detected major.
        /// </summary>
        public ExcelVersion(int majorVersion)
        {
            // Stored before Init runs, because CreateResultsList reads it once, when it builds the
            // two 365 version values. Changing it after construction has no effect, since those
            // results are already declared with the value chosen here.
            _majorVersionMock = majorVersion;
            Init();
        }

        // Main constructor
        public ExcelVersion()
        {
            // Leaves _majorVersionMock at 0, so the 365 results take whatever the static
            // _majorVersion holds once the single-install probe in Init has run.
            Init();
        }

        /// <summary>
        /// Must run only once per instance. The program-id map is filled with Dictionary.Add, which
        /// throws ArgumentException for a key already present, and the results would be declared a
        /// second time.
        /// </summary>
        public void Init()
        {
            // These are the identity fields of the Test base. The test id "36" is also the middle
            // part of every result id declared in CreateResultsList, such as "tr.36.excel.2007".
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_36;
            _groupId = "#group.prerequisites.software";
            _testId = "36";
            _defaultDescription = null;
            _defaultRecommendation = null;
            _groupName = "Prerequisites";

            // Order matters: this sets the static _majorVersion that CreateResultsList reads for
            // the 365 version value. The major must be known before the results are declared.
            try
            {
                // When the CurVer chain is missing, this call does not throw. It only appends
                // "Unknown" to _rawResult, and GetValue resets that before use. Exceptions such as
                // an unparsable file version are logged only, and _majorVersion keeps its earlier
                // static value, which is 0 in a fresh process.
                FindExcelVersion_SingleInstall();
            }
            catch (Exception ex)
            {
                Logger.Error("ExcelVersion.Init(): error execption message = " + ex.Message);
            }
            // The two 365 results read _majorVersion at this point, so any change to the static
            // major after this call does not reach the declared redefine values.
            CreateResultsList();
            // The map must be filled before FindExcelVersions runs, since every branch there
            // indexes it by key and would throw if it were empty.
            CreateMap_ProgramId_FileVersion();
        }

        // Used to declare all the different results possibly returned by the test.
        // Note that one language independent RawValue is associated with each result.
        // This value will be used outside of this test (Redefine Assessment)
        private void CreateResultsList()
        {
            // Each block pairs one TestResult with five ReDefineResult entries. The first
            // TestResult string is the value GetValue stores in RawValue, here
            // "ExcelNotInstalled". The second string is repeated as the first argument of the five
            // lines that follow, which set excel.version, excel.sub_version, excel.SP, excel.patch
            // and excel.bit.
            AddTestResult(new TestResult("ExcelNotInstalled", "tr.36.excel.not_installed", TestStatus.Negative, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_36_EXCEL_NOT_INSTALLED, null));
            // Every field of the not-installed case reads "not_install", so a consumer of any of
            // the five variables sees the same marker. This is the only result declared as
            // Negative; the others are Informational, except the error result.
            AddGlobalResult(new ReDefineResult("tr.36.excel.not_installed", "redef.excel.notInstall.version", "excel.version", "not_install"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.not_installed", "redef.excel.notInstall.sub_version", "excel.sub_version", "not_install"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.not_installed", "redef.excel.notInstall.sp", "excel.SP", "not_install"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.not_installed", "redef.excel.notInstall.patch", "excel.patch", "not_install"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.not_installed", "redef.excel.notInstall.bit", "excel.bit", "not_install"));

            // Majors 9, 10 and 11 go through no service pack, patch or bitness detection in
            // FindExcelVersions. Their redefine values are fixed: only the version number and a
            // bit value of 32, with empty SP and patch fields.
            AddTestResult(new TestResult("ExcelOld9", "tr.36.excel.old9", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old9", "redef.excel.old9.version", "excel.version", "9"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old9", "redef.excel.old9.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old9", "redef.excel.old9.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old9", "redef.excel.old9.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old9", "redef.excel.old9.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("ExcelOld10", "tr.36.excel.old10", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old10", "redef.excel.old10.version", "excel.version", "10"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old10", "redef.excel.old10.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old10", "redef.excel.old10.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old10", "redef.excel.old10.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old10", "redef.excel.old10.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("ExcelOld11", "tr.36.excel.old11", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old11", "redef.excel.old11.version", "excel.version", "11"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old11", "redef.excel.old11.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old11", "redef.excel.old11.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old11", "redef.excel.old11.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.old11", "redef.excel.old11.bit", "excel.bit", "32"));

            // From major 12 on, the first TestResult string follows the name ExtractExcelSP_Patch
            // builds. It is "Excel" plus the major, a bit suffix for majors above 12, "_" plus the
            // SPLevel text, then any "_KB" patch ids. For example, 2007 with SPLevel "SP2" and
            // build 6545 gives "Excel12_SP2_KB2345035".
            AddTestResult(new TestResult("Excel12_SP0", "tr.36.excel.2007", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007", "redef.excel.2007.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007", "redef.excel.2007.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007", "redef.excel.2007.bit", "excel.bit", "32"));

            // The excel.SP field holds only the digit, here "1", while the raw name carries the
            // whole SPLevel text read from the registry, "SP1".
            AddTestResult(new TestResult("Excel12_SP1", "tr.36.excel.2007.sp1", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1", "redef.excel.2007.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1", "redef.excel.2007.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1", "redef.excel.2007.bit", "excel.bit", "32"));

            // For 2007 this patch is found by IsHotfixKB968863Installed through three Installer
            // patch keys. ExtractExcelSP_Patch asks for it with SP1, and with SP2 when the build
            // is below the KB2345035 threshold.
            AddTestResult(new TestResult("Excel12_SP1_KB968863", "tr.36.excel.2007.sp1.kb968863", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1.kb968863", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1.kb968863", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1.kb968863", "redef.excel.2007.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1.kb968863", "redef.excel.2007.patch", "excel.patch", "KB968863"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp1.kb968863", "redef.excel.2007.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel12_SP2", "tr.36.excel.2007.sp2", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2", "redef.excel.2007.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2", "redef.excel.2007.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2", "redef.excel.2007.bit", "excel.bit", "32"));

            // For 2007 SP2 the KB2345035 suffix comes from the build number alone: a build of 6545
            // or more, the reference2007KB2345035 map value, adds it. No registry read is
            // involved.
            AddTestResult(new TestResult("Excel12_SP2_KB2345035", "tr.36.excel.2007.sp2.kb2345035", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035", "redef.excel.2007.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035", "redef.excel.2007.patch", "excel.patch", "KB2345035"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035", "redef.excel.2007.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel12_SP2_KB968863", "tr.36.excel.2007.sp2.kb968863", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863", "redef.excel.2007.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863", "redef.excel.2007.patch", "excel.patch", "KB968863"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863", "redef.excel.2007.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel12_SP2_KB2687441", "tr.36.excel.2007.sp2.kb2687441", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2687441", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2687441", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2687441", "redef.excel.2007.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2687441", "redef.excel.2007.patch", "excel.patch", "KB2687441"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2687441", "redef.excel.2007.bit", "excel.bit", "32"));

            // When two patches apply, excel.patch holds both ids joined by an underscore, in the
            // same order as they appear in the raw name.
            AddTestResult(new TestResult("Excel12_SP2_KB2345035_KB2687441", "tr.36.excel.2007.sp2.kb2345035_kb2687441", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb2687441", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb2687441", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb2687441", "redef.excel.2007.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb2687441", "redef.excel.2007.patch", "excel.patch", "KB2345035_KB2687441"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb2687441", "redef.excel.2007.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel12_SP2_KB2345035_KB968863", "tr.36.excel.2007.sp2.kb2345035_kb968863", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb968863", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb968863", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb968863", "redef.excel.2007.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb968863", "redef.excel.2007.patch", "excel.patch", "KB2345035_KB968863"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb2345035_kb968863", "redef.excel.2007.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel12_SP2_KB968863_KB2687441", "tr.36.excel.2007.sp2.kb968863_kb2687441", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863_kb2687441", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863_kb2687441", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863_kb2687441", "redef.excel.2007.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863_kb2687441", "redef.excel.2007.patch", "excel.patch", "KB968863_KB2687441"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp2.kb968863_kb2687441", "redef.excel.2007.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel12_SP3", "tr.36.excel.2007.sp3", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3", "redef.excel.2007.sp", "excel.SP", "3"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3", "redef.excel.2007.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3", "redef.excel.2007.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel12_SP3_KB2687441", "tr.36.excel.2007.sp3.kb2687441", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3.kb2687441", "redef.excel.2007.version", "excel.version", "12"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3.kb2687441", "redef.excel.2007.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3.kb2687441", "redef.excel.2007.sp", "excel.SP", "3"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3.kb2687441", "redef.excel.2007.patch", "excel.patch", "KB2687441"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.2007.sp3.kb2687441", "redef.excel.2007.bit", "excel.bit", "32"));

            // Major 14 is the first version declared with both x86 and x64 results. The bit suffix
            // comes from IsExcel64Bit inside ExtractExcelSP_Patch, and the bit field here must
            // agree with it: 32 for x86 and 64 for x64.
            AddTestResult(new TestResult("Excel14_x86_SP0", "tr.36.excel.x86.2010", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010", "redef.excel.2010.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010", "redef.excel.2010.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010", "redef.excel.2010.bit", "excel.bit", "32"));

            // Without a service pack, ExtractExcelSP_Patch may add KB2405840 from the build number
            // and then KB2598139 from the Installer data. Both can therefore appear, as in
            // "Excel14_x86_SP0_KB2405840_KB2598139" declared further down.
            AddTestResult(new TestResult("Excel14_x86_SP0_KB2405840", "tr.36.excel.x86.2010.kb2405840", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840", "redef.excel.2010.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840", "redef.excel.2010.patch", "excel.patch", "KB2405840"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840", "redef.excel.2010.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel14_x86_SP0_KB2598139", "tr.36.excel.x86.2010.kb2598139", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2598139", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2598139", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2598139", "redef.excel.2010.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2598139", "redef.excel.2010.patch", "excel.patch", "KB2598139"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2598139", "redef.excel.2010.bit", "excel.bit", "32"));

            // Combined name for a 2010 x86 install with no SPLevel, a build of at least 5128, and
            // an Installer DisplayName containing "2598139".
            AddTestResult(new TestResult("Excel14_x86_SP0_KB2405840_KB2598139", "tr.36.excel.x86.2010.kb2405840_kb2598139", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840_kb2598139", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840_kb2598139", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840_kb2598139", "redef.excel.2010.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840_kb2598139", "redef.excel.2010.patch", "excel.patch", "KB2405840_KB2598139"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.kb2405840_kb2598139", "redef.excel.2010.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel14_x86_SP1", "tr.36.excel.x86.2010.sp1", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1", "redef.excel.x86.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1", "redef.excel.x86.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1", "redef.excel.x86.2010.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1", "redef.excel.x86.2010.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1", "redef.excel.x86.2010.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel14_x86_SP1_KB2597986", "tr.36.excel.x86.2010.sp1.kb2597986", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986", "redef.excel.2010.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986", "redef.excel.2010.patch", "excel.patch", "KB2597986"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986", "redef.excel.2010.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel14_x86_SP1_KB2598139", "tr.36.excel.x86.2010.sp1.kb2598139", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2598139", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2598139", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2598139", "redef.excel.2010.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2598139", "redef.excel.2010.patch", "excel.patch", "KB2598139"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2598139", "redef.excel.2010.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel14_x86_SP1_KB2597986_KB2598139", "tr.36.excel.x86.2010.sp1.kb2597986_kb2598139", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.patch", "excel.patch", "KB2597986_KB2598139"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel14_x86_SP2", "tr.36.excel.x86.2010.sp2", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2", "redef.excel.2010.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2", "redef.excel.2010.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2", "redef.excel.2010.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel14_x86_SP2_KB2597986", "tr.36.excel.x86.2010.sp2.kb2597986", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2.kb2597986", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2.kb2597986", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2.kb2597986", "redef.excel.2010.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2.kb2597986", "redef.excel.2010.patch", "excel.patch", "KB2597986"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2010.sp2.kb2597986", "redef.excel.2010.bit", "excel.bit", "32"));

            // The x64 blocks for major 14 mirror the x86 ones name for name. The only difference
            // is the "_x64" suffix in the raw name and a bit value of 64.
            AddTestResult(new TestResult("Excel14_x64_SP0", "tr.36.excel.x64.2010", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010", "redef.excel.2010.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010", "redef.excel.2010.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010", "redef.excel.2010.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel14_x64_SP0_KB2405840", "tr.36.excel.x64.2010.kb2405840", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840", "redef.excel.2010.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840", "redef.excel.2010.patch", "excel.patch", "KB2405840"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840", "redef.excel.2010.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel14_x64_SP0_KB2598139", "tr.36.excel.x64.2010.kb2598139", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2598139", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2598139", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2598139", "redef.excel.2010.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2598139", "redef.excel.2010.patch", "excel.patch", "KB2598139"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2598139", "redef.excel.2010.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel14_x64_SP0_KB2405840_KB2598139", "tr.36.excel.x64.2010.kb2405840_kb2598139", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840_kb2598139", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840_kb2598139", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840_kb2598139", "redef.excel.2010.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840_kb2598139", "redef.excel.2010.patch", "excel.patch", "KB2405840_KB2598139"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.kb2405840_kb2598139", "redef.excel.2010.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel14_x64_SP1", "tr.36.excel.x64.2010.sp1", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1", "redef.excel.2010.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1", "redef.excel.2010.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1", "redef.excel.2010.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel14_x64_SP1_KB2597986", "tr.36.excel.x64.2010.sp1.kb2597986", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986", "redef.excel.2010.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986", "redef.excel.2010.patch", "excel.patch", "KB2597986"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986", "redef.excel.2010.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel14_x64_SP1_KB2598139", "tr.36.excel.x64.2010.sp1.kb2598139", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2598139", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2598139", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2598139", "redef.excel.2010.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2598139", "redef.excel.2010.patch", "excel.patch", "KB2598139"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2598139", "redef.excel.2010.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel14_x64_SP1_KB2597986_KB2598139", "tr.36.excel.x64.2010.sp1.kb2597986_kb2598139", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.sp", "excel.SP", "1"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.patch", "excel.patch", "KB2597986_KB2598139"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp1.kb2597986_kb2598139", "redef.excel.2010.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel14_x64_SP2", "tr.36.excel.x64.2010.sp2", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2", "redef.excel.2010.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2", "redef.excel.2010.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2", "redef.excel.2010.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel14_x64_SP2_KB2597986", "tr.36.excel.x64.2010.sp2.kb2597986", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2.kb2597986", "redef.excel.2010.version", "excel.version", "14"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2.kb2597986", "redef.excel.2010.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2.kb2597986", "redef.excel.2010.sp", "excel.SP", "2"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2.kb2597986", "redef.excel.2010.patch", "excel.patch", "KB2597986"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2010.sp2.kb2597986", "redef.excel.2010.bit", "excel.bit", "64"));

            // For major 15, ExtractExcelSP_Patch reads the SPLevel from Office\15.0\Registration
            // in the registry view that matches the detected bitness. With no SPLevel present, the
            // name ends in "_SP0".
            AddTestResult(new TestResult("Excel15_x86_SP0", "tr.36.excel.x86.2013", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013", "redef.excel.2013.version", "excel.version", "15"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013", "redef.excel.2013.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013", "redef.excel.2013.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013", "redef.excel.2013.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013", "redef.excel.2013.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel15_x86_SP0_KB2597986", "tr.36.excel.x86.2013.kb2597986", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.kb2597986", "redef.excel.2013.version", "excel.version", "15"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.kb2597986", "redef.excel.2013.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.kb2597986", "redef.excel.2013.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.kb2597986", "redef.excel.2013.patch", "excel.patch", "KB2597986"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.kb2597986", "redef.excel.2013.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel15_x64_SP0", "tr.36.excel.x64.2013", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013", "redef.excel.2013.version", "excel.version", "15"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013", "redef.excel.2013.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013", "redef.excel.2013.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013", "redef.excel.2013.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013", "redef.excel.2013.bit", "excel.bit", "64"));

            AddTestResult(new TestResult("Excel15_x64_SP0_KB2597986", "tr.36.excel.x64.2013.kb2597986", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.kb2597986", "redef.excel.2013.version", "excel.version", "15"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.kb2597986", "redef.excel.2013.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.kb2597986", "redef.excel.2013.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.kb2597986", "redef.excel.2013.patch", "excel.patch", "KB2597986"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.kb2597986", "redef.excel.2013.bit", "excel.bit", "64"));

            // Major 16 gets its readable year from OfficeVersionUtils.GetOffice16IdVersion. The
            // raw name still starts with "Excel16", whatever that call returns, so these results
            // are matched by major, bitness and SP text only.
            AddTestResult(new TestResult("Excel16_x86_SP0", "tr.36.excel.x86.2016", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2016", "redef.excel.2016.version", "excel.version", "16"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2016", "redef.excel.2016.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2016", "redef.excel.2016.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2016", "redef.excel.2016.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2016", "redef.excel.2016.bit", "excel.bit", "32"));

            AddTestResult(new TestResult("Excel16_x64_SP0", "tr.36.excel.x64.2016", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2016", "redef.excel.2016.version", "excel.version", "16"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2016", "redef.excel.2016.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2016", "redef.excel.2016.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2016", "redef.excel.2016.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2016", "redef.excel.2016.bit", "excel.bit", "64"));

            // Office365 x86
            AddTestResult(new TestResult("Excel365_x86_SP0", "tr.36.excel.x86.2013.365", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            // This value is read when the results list is built, during construction.
            // _majorVersion is static and filled by the FindExcelVersion_SingleInstall call that
            // runs just before. A nonzero mock passed to the constructor takes precedence.
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.365", "redef.excel.2013.version", "excel.version", _majorVersionMock == 0 ? _majorVersion.ToString() : _majorVersionMock.ToString()));
            // A sub_version of "365" is what sets these results apart from the 2013 and 2016 ones.
            // The version field holds the detected major, or the constructor mock, rather than a
            // fixed number.
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.365", "redef.excel.2013.sub_version", "excel.sub_version", "365"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.365", "redef.excel.2013.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.365", "redef.excel.2013.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.2013.365", "redef.excel.2013.bit", "excel.bit", "32"));

            // Office365 x64
            AddTestResult(new TestResult("Excel365_x64_SP0", "tr.36.excel.x64.2013.365", TestStatus.Informational,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            // Same choice as for the x86 entry: the mock if it is nonzero, otherwise the static
            // major known when this instance was built. A later GetValue that finds another major
            // does not update this value.
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.365", "redef.excel.2013.version", "excel.version",
                _majorVersionMock == 0 ? _majorVersion.ToString() : _majorVersionMock.ToString()));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.365", "redef.excel.2013.sub_version", "excel.sub_version", "365"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.365", "redef.excel.2013.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.365", "redef.excel.2013.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.2013.365", "redef.excel.2013.bit", "excel.bit", "64"));

            // ExcelSxS
            AddTestResult(new TestResult("ExcelSxS", "tr.36.excel.multi", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            // Side-by-side sets only excel.version, to "sxs". The versions found are passed out
            // instead through the "detectedVersions" and "sxs" variables that GetValue sets for
            // this case.
            AddGlobalResult(new ReDefineResult("tr.36.excel.multi", "redef.excel.multi.version", "excel.version", "sxs"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.multi", "redef.excel.multi.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.multi", "redef.excel.multi.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.multi", "redef.excel.multi.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.multi", "redef.excel.multi.bit", "excel.bit", ""));

            // Excel17_32
            AddTestResult(new TestResult("Excel17_32", "tr.36.excel.x86.17", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            // Raw names for majors 17 and 18 use "_32" and "_64" rather than "_x86" and "_x64".
            // FindExcelVersions builds these names directly, with no service pack or patch part.
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.17", "redef.excel.17.version", "excel.version", "17"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.17", "redef.excel.17.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.17", "redef.excel.17.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.17", "redef.excel.17.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.17", "redef.excel.17.bit", "excel.bit", "32"));

            // Excel18_32
            AddTestResult(new TestResult("Excel18_32", "tr.36.excel.x86.18", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.18", "redef.excel.18.version", "excel.version", "18"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.18", "redef.excel.18.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.18", "redef.excel.18.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.18", "redef.excel.18.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x86.18", "redef.excel.18.bit", "excel.bit", "32"));

            // Excel17_64
            AddTestResult(new TestResult("Excel17_64", "tr.36.excel.x64.17", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.17", "redef.excel.17.version", "excel.version", "17"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.17", "redef.excel.17.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.17", "redef.excel.17.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.17", "redef.excel.17.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.17", "redef.excel.17.bit", "excel.bit", "64"));

            // Excel18_64
            AddTestResult(new TestResult("Excel18_64", "tr.36.excel.x64.18", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.18", "redef.excel.18.version", "excel.version", "18"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.18", "redef.excel.18.sub_version", "excel.sub_version", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.18", "redef.excel.18.sp", "excel.SP", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.18", "redef.excel.18.patch", "excel.patch", ""));
            AddGlobalResult(new ReDefineResult("tr.36.excel.x64.18", "redef.excel.18.bit", "excel.bit", "64"));

            // ExcelUnknown
            AddTestResult(new TestResult("ExcelUnknown", "tr.36.excel.unknown", TestStatus.Informational, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_36));
            // This result is selected when the CurVer chain cannot be followed, so
            // FindExcelVersion_SingleInstall appends "Unknown" to "Excel". It is also the fallback
            // key that GetExcelVersionInternal looks up, mapping to "unknown". All five fields
            // read "unknown".
            AddGlobalResult(new ReDefineResult("tr.36.excel.unknown", "redef.excel.unknown.version", "excel.version", "unknown"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.unknown", "redef.excel.unknown.sub_version", "excel.sub_version", "unknown"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.unknown", "redef.excel.unknown.sp", "excel.SP", "unknown"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.unknown", "redef.excel.unknown.patch", "excel.patch", "unknown"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.unknown", "redef.excel.unknown.bit", "excel.bit", "unknown"));

            // error
            AddTestResult(new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.Error, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA));
            // Keyed to "tr.36.excel.unabletoretrievedata", while the TestResult above uses
            // "tr.error.unable_to_retrieve_data". The link between them depends on how the base
            // class matches the ids.
            AddGlobalResult(new ReDefineResult("tr.36.excel.unabletoretrievedata", "redef.excel.unabletoretrievedata.version", "excel.version", "unabletoretrievedata"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.unabletoretrievedata", "redef.excel.unabletoretrievedata.sub_version", "excel.sub_version", "unabletoretrievedata"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.unabletoretrievedata", "redef.excel.unabletoretrievedata.sp", "excel.SP", "unabletoretrievedata"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.unabletoretrievedata", "redef.excel.unabletoretrievedata.patch", "excel.patch", "unabletoretrievedata"));
            AddGlobalResult(new ReDefineResult("tr.36.excel.unabletoretrievedata", "redef.excel.unabletoretrievedata.bit", "wordexcelbit",
                "unabletoretrievedata"));
        }

        /// <summary>
        /// Called through the Test base to produce RawValue. The chosen outcome depends only on the
        /// per-major install count that FindExcelVersions gathers. Any exception it raises becomes
        /// the error result rather than reaching the caller.
        /// </summary>
        protected override void GetValue()
        {
            // The prefix is reset here but _sxsInstallationCount is not; Reset clears it, so a
            // rerun on the same instance must go through Reset first.
            _rawResult = "Excel";
            try
            {
                // Must run before the count checks below, because it fills _sxsInstallationCount,
                // _rawResult and the detected-version strings.
                FindExcelVersions(); // Compute _rawResult

                // The count is per major. A major found in either registry view adds exactly one,
                // so one major present in both views still counts once and does not trigger the
                // side-by-side branch.
                if (_sxsInstallationCount > 1)
                {
                    // Side-by-side reports one fixed raw value. The version details go into the
                    // two variables.
                    RawValue = "ExcelSxS";
                    SetVariable("detectedVersions", _sxsDetectedVersion);
                    SetVariable("sxs", _sxsDetectedVersionRedefine);
                }
                else if (_sxsInstallationCount == 1)
                {
                    // Here _rawResult is the full name built by FindExcelVersions, for example
                    // "Excel14_x64_SP2", "ExcelOld11" or "Excel365_x86_SP0". It must equal the
                    // first string of a declared TestResult.
                    RawValue = _rawResult;
                    // For one install this holds a single readable entry, such as "Excel 2010 SP1
                    // 32-bit". The "sxs" variable is not set in this branch, even though the major
                    // 9 to 11 paths also fill the short list.
                    SetVariable("detectedVersions", _sxsDetectedVersion);
                }
                else
                {
                    // No detected install maps to the Negative result declared in
                    // CreateResultsList.
                    RawValue = "ExcelNotInstalled";
                }
            }
            catch (Exception ex)
            {
                // Only the message and stack trace are logged. The exception itself is not
                // rethrown.
                Logger.Error("ExcelVersion.GetValue(): error execption message = " + ex.Message);
                Logger.Trace("ExcelVersion.GetValue(): exeption stack trace: " + ex.StackTrace);
                // Any failure in detection is turned into the Error result rather than passed to
                // the caller.
                RawValue = "unableToRetrieveDataError";
            }
        }

        /// <summary>
        /// Clears the per-run state so GetValue can run again on this instance. The program-id map,
        /// the declared results and the constructor mock are left untouched, since only Init fills
        /// them.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // The two detected-version strings are only ever appended to during detection, so
            // without this reset a second run would add its entries after those of the first run.
            _rawResult = "";
            _sxsDetectedVersion = "";
            _sxsDetectedVersionRedefine = "";
            // _majorVersion is static, so clearing it here also clears it for every other instance
            // and for IsOffice64Bit.
            _majorVersion = 0;
            // Setting the build to 0 matters only if the next run fails before
            // FindExcelVersion_SingleInstall parses a new build.
            _buildVersion = 0;
            _sxsInstallationCount = 0;
            // Without this clear, FindExcelVersion_SideBySideInstall would walk the paths of the
            // previous run as well as the new ones, and duplicate entries in both lists.
            _applicationPathList.Clear();
        }

        /// <summary>
        /// Creates a dictionary that maps program_id with file version.
        /// </summary>
        private void CreateMap_ProgramId_FileVersion()
        {
            // Keys are looked up by literal name in FindExcelVersions,
            // FindExcelVersion_SideBySideInstall, ExtractExcel365SP_Patch and
            // ExtractExcelSP_Patch. Renaming or removing one makes that lookup throw
            // KeyNotFoundException, which GetValue reports as unableToRetrieveDataError. The first
            // seven entries are majors and are compared with _majorVersion.
            _mapFileVersionFromProgramId.Add("reference2000", 9);
            _mapFileVersionFromProgramId.Add("referenceXP", 10);
            _mapFileVersionFromProgramId.Add("reference2003", 11);
            _mapFileVersionFromProgramId.Add("reference2007", 12);
            _mapFileVersionFromProgramId.Add("reference2010", 14);
            _mapFileVersionFromProgramId.Add("reference2013", 15);
            _mapFileVersionFromProgramId.Add("reference2016", 16);
            // Values from 4518 on are build numbers, not majors. Only the 2007 KB2345035 and 2010
            // KB2405840 builds are compared against, as the minimum build that implies that patch.
            _mapFileVersionFromProgramId.Add("reference2007SP0", 4518);
            _mapFileVersionFromProgramId.Add("reference2007SP1", 6214);
            _mapFileVersionFromProgramId.Add("reference2007SP2", 6425);
            _mapFileVersionFromProgramId.Add("reference2007KB968863", 6504);
            _mapFileVersionFromProgramId.Add("reference2007KB2345035", 6545);
            _mapFileVersionFromProgramId.Add("reference2007SP3", 6611);
            _mapFileVersionFromProgramId.Add("reference2010SP0", 4760);
            _mapFileVersionFromProgramId.Add("reference2010KB2405840", 5128);
            _mapFileVersionFromProgramId.Add("reference2010SP1", 6024);
            _mapFileVersionFromProgramId.Add("reference2010SP2", 7015);
            _mapFileVersionFromProgramId.Add("reference2013SP0", 4420);
            _mapFileVersionFromProgramId.Add("referenceMSO2007SP0", 4518);
            _mapFileVersionFromProgramId.Add("referenceMSO2007SP1", 6213);
            _mapFileVersionFromProgramId.Add("referenceMSO2007SP2", 6425);
            _mapFileVersionFromProgramId.Add("referenceMSO2007SP3", 6607);
            _mapFileVersionFromProgramId.Add("referenceMSO2010SP0", 4760);
            _mapFileVersionFromProgramId.Add("referenceMSO2010SP1", 6023);
            _mapFileVersionFromProgramId.Add("referenceMSO2010SP2", 7015);
            _mapFileVersionFromProgramId.Add("referenceMSO2013SP0", 4420);
        }

        /// <summary>
        /// Check if Excel is 32 or 64-bit version
        /// </summary>
        /// <returns>true 64-bit</returns>
        private bool IsExcel64Bit()
        {
            // The file name is only joined to the InstallRoot path. The registry key is chosen by
            // the static _majorVersion, so in the single-install path the answer refers to the
            // major read from the CurVer server.
            return IsOffice64Bit("EXCEL.EXE");
        }

        /// <summary>
        /// Fills _sxsInstallationCount and _applicationPathList by probing every major, then builds
        /// _rawResult and the detected-version strings. It appends to _rawResult, so callers must
        /// set it to "Excel" first, as GetValue and GetExcelVersionInternal do. The count is not
        /// reset here.
        /// </summary>
        private void FindExcelVersions()
        {
            // Let us check if the version of  Excel installed is either 1, 2, 3-way SxS
            for (var iVersion = ExcelMinVersion; iVersion <= ExcelMaxVersion; iVersion++)
            {
                // The flag records a 32-bit hit for this major, so the 64-bit probe below is
                // skipped and cannot add a second path for the same major.
                var countInstall = false;
                // The 64-bit view is checked only when the 32-bit view found nothing, so one major
                // version counts at most once. If both views qualify, only the 32-bit path is
                // added to the list.
                if (IsSpecificExcelVersionInstalled(iVersion, RegistryView.Registry32))
                {
                    _sxsInstallationCount++;
                    countInstall = true;
                }

                if (!countInstall && IsSpecificExcelVersionInstalled(iVersion, RegistryView.Registry64))
                {
                    _sxsInstallationCount++;
                }
            }

            // Example: major 14 found in the 32-bit view and major 16 found only in the 64-bit
            // view give a count of 2. The default branch then gives "ExcelSxS" and walks both
            // recorded paths.
            switch (_sxsInstallationCount)
            {
                    // No Excel file installed
                case 0:
                    // This gives "ExcelNotInstalled", the value GetValue also sets itself when the
                    // count is 0.
                    _rawResult += "NotInstalled";
                    break;

                    // Detected one version of excel
                case 1:
                    // Re-reads the major and build from the CurVer COM registration rather than
                    // from the single path found above. The name therefore describes the
                    // registered server executable, and the static _majorVersion is refreshed for
                    // the bitness checks that follow.
                    FindExcelVersion_SingleInstall();
                    // A zero major, as when no CurVer chain has been read in this process, leaves
                    // the "Unknown" name from the call above and adds nothing to the detected
                    // lists.
                    if (_majorVersion > 0)
                    {
                        // Majors 9-11 give "ExcelOld9".."ExcelOld11". Majors from 12 up give e.g.
                        // "Excel14", which the SP/bit helpers then extend, e.g. "Excel14_x86_SP1".
                        if (_majorVersion > _mapFileVersionFromProgramId["reference2003"])
                        {
                            // For example, major 16 turns "Excel" into "Excel16", and the helpers
                            // below then append the rest.
                            _rawResult += _majorVersion.ToString();
                        }
                        else
                        {
                            // For example, major 10 gives "ExcelOld10". Old majors never reach the
                            // SP and patch helpers, so this is the final raw name.
                            _rawResult = _rawResult + "Old" + _majorVersion;
                        }
                        // Majors 9 to 11 add both a readable name and a short name to the redefine
                        // list. The later branches in this single-install path add only the
                        // readable name.
                        if (_majorVersion == _mapFileVersionFromProgramId["reference2000"])
                        {
                            AppendSxSVersions("Excel 2000");
                            _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "2000" : ", 2000";
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["referenceXP"])
                        {
                            AppendSxSVersions("Excel XP");
                            _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "XP" : ", XP";
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2003"])
                        {
                            AppendSxSVersions("Excel 2003");
                            _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "2003" : ", 2003";
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2007"])
                        {
                            // The helper appends bit, SP and patch suffixes to _rawResult through
                            // the ref argument and returns the readable form. For example, SP2 at
                            // build 6545 gives "Excel12_SP2_KB2345035" and "Excel 2007 SP2+
                            // KB2345035".
                            string versionExcel = ExtractExcel2007SP_Patch(_buildVersion, ref _rawResult);
                            AppendSxSVersions(versionExcel);
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2010"])
                        {
                            // For example, a 64-bit 2010 with SPLevel "SP1" and KB2598139 present
                            // gives the raw name "Excel14_x64_SP1_KB2598139" and the text "Excel
                            // 2010 SP1 64-bit + KB2598139".
                            string versionExcel = ExtractExcel2010SP_Patch(_buildVersion, ref _rawResult);
                            AppendSxSVersions(versionExcel);
                        }
                        else if (OfficeVersionUtils.IsOffice365Installed())
                        {
                            // The prefix is replaced, not appended, so the value becomes e.g.
                            // "Excel365_x64_SP0".
                            _rawResult = "Excel365";
                            // For major 16, when GetOffice16IdVersion returns "365" and the
                            // Office\365.0 Registration key holds no SPLevel, this gives the raw
                            // name "Excel365_x64_SP0" and the text "Excel 365 64-bit" on a 64-bit
                            // install.
                            string versionExcel = ExtractExcel365SP_Patch(_majorVersion, _buildVersion, ref _rawResult);
                            AppendSxSVersions(versionExcel);
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2013"])
                        {
                            // Reached for major 15 only when Office 365 is not detected. The
                            // result is then "Excel15_x86_SP0" or "Excel15_x64_SP0" when no
                            // SPLevel exists.
                            string versionExcel = ExtractExcel2013SP_Patch(_buildVersion, ref _rawResult);
                            AppendSxSVersions(versionExcel);
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2016"])
                        {
                            // The readable text is "Excel " plus whatever
                            // OfficeVersionUtils.GetOffice16IdVersion returns, while the raw name
                            // stays in the "Excel16_x86_SP0" form.
                            string versionExcel = ExtractExcel2016SP_Patch(_buildVersion, ref _rawResult);
                            AppendSxSVersions(versionExcel);
                        }
                        else if (_majorVersion > _mapFileVersionFromProgramId["reference2016"])
                        {
                            // Majors above 16 skip the SP and patch lookups. IsExcel64Bit reads
                            // the InstallRoot key of this same major, because _majorVersion was
                            // just set by the single-install probe.
                            if (IsExcel64Bit())
                            {
                                // Replaces the whole prefix, so major 17 gives "Excel17_64",
                                // matching the declared "Excel17_64" result.
                                _rawResult = "Excel" + _majorVersion + "_64";
                                AppendSxSVersions("Excel " + _majorVersion + " 64-bit");
                            }
                            else
                            {
                                _rawResult = "Excel" + _majorVersion + "_32";
                                AppendSxSVersions("Excel " + _majorVersion + " 32-bit");
                            }
                        }
                    }
                    break;

                    // Detected SxSversion of excel
                default:
                    // Appends to "Excel" to give "ExcelSxS". GetValue then sets RawValue to the
                    // same literal, so only the detected-version strings built below are used from
                    // this branch.
                    _rawResult += "SxS";
                    // Walks _applicationPathList, which holds one path per counted major in
                    // ascending major order.
                    FindExcelVersion_SideBySideInstall();
                    break;
            }
        }
        /// <summary>
        /// Find specific Excel instance Is it exist or not
        /// </summary>
        /// <param name="version"></param>
        /// <param name="viewType"></param>
        /// <returns></returns>
        private bool IsSpecificExcelVersionInstalled(int version, RegistryView viewType)
        {
            // The doubled backslashes give empty path segments. The result depends on how
            // RegistryKeyUtils opens such a path.
            var regPath = "SOFTWARE\\\\Microsoft\\\\Office\\\\" + version + ".0\\Excel\\InstallRoot\\";
            // Reads the InstallRoot Path value for the given major in the given view. For example,
            // version 14 builds the key for "14.0". A null or empty value means this major is not
            // installed in that view.
            var regInstallPath = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regPath, "Path", viewType);
            if (string.IsNullOrEmpty(regInstallPath))
            {
                return false;
            }
            // The Path value is joined to the file name with no separator added, so it must
            // already end in a backslash for the file check to succeed.
            var fullPath = regInstallPath + "EXCEL.EXE";
            // A registry entry whose executable is not on disk does not count as an install, and
            // no path is recorded for it.
            if (!File.Exists(fullPath))
            {
                return false;
            }
            // Paths are gathered here for the side-by-side pass, in ascending major order, 32-bit
            // view first.
            _applicationPathList.Add(fullPath);
            return true;
        }
        /// <summary>
        /// Get COM object path of the registered version
        /// </summary>
        private void FindExcelVersion_SingleInstall()
        {
            // Need to handle cases where the value for path is null
            var regPath = RegistryKeyUtils.GetRegistryValue(RegistryHive.ClassesRoot, "Excel.Application\\\\CurVer\\\\", "", RegistryView.Default);
            // Follows three ClassesRoot default values in turn. Excel.Application\CurVer gives a
            // versioned ProgID, that ProgID's CLSID gives a class id, and that class's
            // LocalServer32 gives the server command line whose executable is versioned below.
            string comObjPath;
            string remoteAppPath = null;
            // Each lookup runs only if the previous one returned a value, so any missing link
            // leaves remoteAppPath null and ends in the "Unknown" branch.
            if (regPath != null)
            {
                comObjPath = RegistryKeyUtils.GetRegistryValue(RegistryHive.ClassesRoot, regPath + "\\CLSID\\", "", RegistryView.Default);
            }
            else
            {
                comObjPath = null;
            }
            if (comObjPath != null)
            {
                remoteAppPath = RegistryKeyUtils.GetRegistryValue(RegistryHive.ClassesRoot, "CLSID\\\\" + comObjPath + "\\LocalServer32\\", "", RegistryView.Default);
            }
            // The LocalServer32 value can be quoted and can carry arguments after the exe, e.g.
            // "\"C:\\x\\EXCEL.EXE\" /automation". Only the exe path is kept.
            if ((remoteAppPath != null) && remoteAppPath.ToLower().Contains(".exe"))
            {
                // The search runs on a lowercased copy, so ".EXE" in any letter case matches, and
                // the index found there is then used on the original string.
                var pos = remoteAppPath.ToLower().IndexOf(".exe", StringComparison.Ordinal);
                // With a leading quote, pos is an index in the quoted string, so a length of pos+3
                // starting at 1 ends just after ".exe". Unquoted, it is the path plus 4 chars.
                remoteAppPath = remoteAppPath.StartsWith("\"") ? remoteAppPath.Substring(1, pos + 3) : remoteAppPath.Substring(0, pos + 4);
                // Now we should have a path to the executable
                _majorVersion = int.Parse(GetFileMajorVersion(remoteAppPath));
                // The build is the third field, for example 7010 in 14.0.7010.1001. It feeds the
                // KB2345035 and KB2405840 thresholds in ExtractExcelSP_Patch.
                _buildVersion = int.Parse(GetFileBuildVersion(remoteAppPath));
            }
            else
            {
                // Reached when CurVer, CLSID or LocalServer32 is missing. Single-install detection
                // then yields "ExcelUnknown".
                _rawResult += "Unknown";
            }
        }

        /// <summary>
        /// Builds the readable list and the short list for every path gathered by
        /// FindExcelVersions. Each file's own major and build are used for the branch choice and
        /// the patch thresholds, rather than the static _majorVersion.
        /// </summary>
        private void FindExcelVersion_SideBySideInstall()
        {
            foreach (var s in _applicationPathList)
            {
                // A file without a parsable version throws here. That aborts the whole loop, so
                // GetValue reports unableToRetrieveDataError instead of a partial list.
                var filePathOfficeMajorVersion = int.Parse(GetFileMajorVersion(s));
                var buildVersion = int.Parse(GetFileBuildVersion(s));

                // Majors 17 and 18 match no branch here, so they add nothing to the side-by-side
                // lists. Any install makes the 365 branch win for 15 and 16 while Office 365 is
                // detected.
                if (filePathOfficeMajorVersion > 0 && filePathOfficeMajorVersion == _mapFileVersionFromProgramId["reference2000"])
                {
                    // For example, paths for majors 11 and 14 give the detected list "Excel 2003,
                    // Excel 2010 SP1 32-bit" and the short list "2003, 2010", when the bitness
                    // check reports 32-bit.
                    AppendSxSVersions("Excel 2000");
                    _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "2000" : ", 2000";
                }
                else if (filePathOfficeMajorVersion > 0 && filePathOfficeMajorVersion == _mapFileVersionFromProgramId["referenceXP"])
                {
                    AppendSxSVersions("Excel XP");
                    _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "XP" : ", XP";
                }
                else if (filePathOfficeMajorVersion > 0 && filePathOfficeMajorVersion == _mapFileVersionFromProgramId["reference2003"])
                {
                    AppendSxSVersions("Excel 2003");
                    _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "2003" : ", 2003";
                }
                else if (filePathOfficeMajorVersion > 0 && filePathOfficeMajorVersion == _mapFileVersionFromProgramId["reference2007"])
                {
                    var versionForRawResult = "";
                    // The raw suffix is thrown away, because the side-by-side raw result is always
                    // "ExcelSxS".
                    var versionExcel = ExtractExcel2007SP_Patch(buildVersion, ref versionForRawResult);
                    AppendSxSVersions(versionExcel);
                    _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "2007" : ", 2007";
                }
                else if (filePathOfficeMajorVersion > 0 && filePathOfficeMajorVersion == _mapFileVersionFromProgramId["reference2010"])
                {
                    var versionForRawResult = "";
                    var versionExcel = ExtractExcel2010SP_Patch(buildVersion, ref versionForRawResult);
                    AppendSxSVersions(versionExcel);
                    _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "2010" : ", 2010";
                }
                else if (filePathOfficeMajorVersion > 0 && OfficeVersionUtils.IsOffice365Installed())
                {
                    var versionForRawResult = "";
                    var versionExcel = ExtractExcel365SP_Patch(filePathOfficeMajorVersion, buildVersion, ref versionForRawResult);
                    AppendSxSVersions(versionExcel);
                    _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "365" : ", 365";
                }
                else if (filePathOfficeMajorVersion > 0 && filePathOfficeMajorVersion == _mapFileVersionFromProgramId["reference2013"])
                {
                    // Reached for major 15 only when Office 365 is not detected. The "2013" short
                    // name is added once per such path.
                    var versionForRawResult = "";
                    var versionExcel = ExtractExcel2013SP_Patch(buildVersion, ref versionForRawResult);
                    AppendSxSVersions(versionExcel);
                    _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "2013" : ", 2013";
                }
                else if (filePathOfficeMajorVersion > 0 && filePathOfficeMajorVersion == _mapFileVersionFromProgramId["reference2016"])
                {
                    var versionForRawResult = "";
                    var versionExcel = ExtractExcel2016SP_Patch(buildVersion, ref versionForRawResult);
                    AppendSxSVersions(versionExcel);
                    _sxsDetectedVersionRedefine += (IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine)) ? "2016" : ", 2016";
                }
            }
        }

        /// <summary>
        /// Joins entries with ", " and stores the first entry as is, so there is no leading
        /// separator. The short list does its own joining with IsEmptyOrWhiteSpace instead of this
        /// method.
        /// </summary>
        private void AppendSxSVersions(string appendedVersion)
        {
            if (_sxsDetectedVersion.Length == 0)
            {
                _sxsDetectedVersion = appendedVersion;
            }
            else
            {
                _sxsDetectedVersion = _sxsDetectedVersion + ", " + appendedVersion;
            }
        }

        /// <summary>
        /// The year wrappers differ only in the label and the major code they pass on. The code
        /// picks the Office\&lt;code&gt;.0\Registration key for SPLevel and decides which patch
        /// rules apply; only codes 12 and 14 have any.
        /// </summary>
        private string ExtractExcel2007SP_Patch(int buildVersion, ref string versionForRawResult)
        {
            return ExtractExcelSP_Patch(buildVersion, "2007", 12, ref versionForRawResult);
        }

        private string ExtractExcel2010SP_Patch(int buildVersion, ref string versionForRawResult)
        {
            return ExtractExcelSP_Patch(buildVersion, "2010", 14, ref versionForRawResult);
        }

        private string ExtractExcel2013SP_Patch(int buildVersion, ref string versionForRawResult)
        {
            return ExtractExcelSP_Patch(buildVersion, "2013", 15, ref versionForRawResult);
        }

        private string ExtractExcel2016SP_Patch(int buildVersion, ref string versionForRawResult)
        {
            // The label comes from OfficeVersionUtils rather than a literal, so the readable name
            // for major 16 follows what that helper reports, while the SP lookup still uses
            // Office\16.0.
            var versionStr = OfficeVersionUtils.GetOffice16IdVersion();
            return ExtractExcelSP_Patch(buildVersion, versionStr, 16, ref versionForRawResult);
        }

        /// <summary>
        /// Builds a "365" label from the major and passes code 365 on. Bitness is therefore always
        /// checked, and no patch rule matches that code.
        /// </summary>
        private string ExtractExcel365SP_Patch(int majorVersion, int buildVersion, ref string versionForRawResult)
        {
            string versionStr;
            if (majorVersion == _mapFileVersionFromProgramId["reference2013"])
            {
                // For example, with no SPLevel on a 32-bit install the readable result is "Excel
                // 365 (2013) 32-bit".
                versionStr = "365 (2013)";
            }
            else if (majorVersion == _mapFileVersionFromProgramId["reference2016"])
            {
                var yearReference = OfficeVersionUtils.GetOffice16IdVersion();
                // A returned "365" is used as the plain label. Any other text is wrapped, so a
                // returned "2016" gives "365 (2016)".
                versionStr = yearReference == "365" ? "365" : string.Format("365 ({0})", yearReference);
            }
            else
            {
                // Majors other than 15 and 16 are labelled with the static _majorVersion, not the
                // majorVersion argument. In the single-install path the two hold the same value.
                versionStr = "365 ("+_majorVersion+")";
            }

            return ExtractExcelSP_Patch(buildVersion, versionStr, 365, ref versionForRawResult);
        }

        /// <summary>
        /// Returns the readable text and appends to versionForRawResult. The caller's string must
        /// already hold the prefix, for example "Excel14". It then gains "_x64" or "_x86", "_" plus
        /// the SP text or "_SP0", then any "_KB" ids, in that order.
        /// </summary>
        private string ExtractExcelSP_Patch(int buildVersion, string versionStr, int versionCode, ref string versionForRawResult)
        {
            var extractedSP_Patches = "Excel " + versionStr;
            var bitversion = "";

            // Office 2010 and 2013 can be - 32bit / 64bit version so we have to differentiate
            // Office 2007 and older versions are always 32bit version
            string spVersion;
            // Codes 14, 15, 16 and 365 get a bitness check and an "_x64"/"_x86" suffix. Code 12
            // always reads the 32-bit view with no suffix, so names read e.g. "Excel12_SP2".
            if (versionCode > 12)
            {
                // The SP key is read in the same registry view that the bitness check picked, so a
                // 64-bit install reads its Registration key from the 64-bit registry.
                if (IsExcel64Bit())
                {
                    bitversion = " 64-bit";
                    versionForRawResult += "_x64";
                    // 365 is passed as the version code, so for 365 installs this reads
                    // Office\365.0\Registration.
                    spVersion = GetOfficeSP(versionCode, RegistryView.Registry64);
                }
                else
                {
                    bitversion = " 32-bit";
                    versionForRawResult += "_x86";
                    spVersion = GetOfficeSP(versionCode, RegistryView.Registry32);
                }
            }
            else
            {
                // Code 12 leaves bitversion empty, so the readable text has no "32-bit" part, for
                // example "Excel 2007 SP2".
                spVersion = GetOfficeSP(versionCode, RegistryView.Registry32);
            }

            // A missing SPLevel means no service pack. The raw value gets "_SP0" and only 2010 is
            // checked for its pre-SP1 patches.
            if (spVersion != null)
            {
                //append to raw value
                extractedSP_Patches += " " + spVersion;
                // The readable text runs label, SP text, bitness, then patches, for example "Excel
                // 2010 SP2 64-bit".
                extractedSP_Patches += bitversion;
                // The SPLevel text is used as read, so a stored "SP1" becomes "_SP1". The declared
                // results only match the SP forms listed in CreateResultsList.
                versionForRawResult += "_" + spVersion;

                // Patch checks run only for the exact texts "SP2" and "SP1". Any other level, such
                // as "SP3", gets no patch suffix.
                if (spVersion.Equals("SP2"))
                {
                    if (versionCode == 12)
                    {
                        // For 2007 SP2 a build at or above 6545 implies KB2345035, and KB968863 is
                        // then not checked, so both can never be reported together.
                        if (buildVersion >= _mapFileVersionFromProgramId["reference2007KB2345035"])
                        {
                            // The joiner here is "+ " with no leading space, unlike the " + " used
                            // in the 2010 branches, so the text reads "SP2+ KB2345035".
                            extractedSP_Patches += "+ KB2345035";
                            versionForRawResult += "_KB2345035";
                        }
                        else
                        {
                            if (IsHotfixKB968863Installed())
                            {
                                extractedSP_Patches += "+ KB968863";
                                versionForRawResult += "_KB968863";
                            }
                        }
                    }
                }
                else if (spVersion.Equals("SP1"))
                {
                    // For 2010 with SP1, the only patch checked is KB2598139, through the
                    // Installer data in the native OS view.
                    if (versionCode == 14)
                    {
                        // The bitness decides which patch key name isKB2598139Installed looks for
                        // under each major-14 product key.
                        if (isKB2598139Installed(IsExcel64Bit()))
                        {
                            extractedSP_Patches += " + KB2598139";
                            versionForRawResult += "_KB2598139";
                        }
                    }
                    else if (versionCode == 12)
                    {
                        if (IsHotfixKB968863Installed())
                        {
                            extractedSP_Patches += "+ KB968863";
                            versionForRawResult += "_KB968863";
                        }
                    }
                }
            }
            else
            {
                // Example for 2010 x86 build 5128 with no SP: "Excel14" becomes
                // "Excel14_x86_SP0_KB2405840".
                versionForRawResult += "_SP0";
                extractedSP_Patches += bitversion;
                // Only code 14 has checks without a service pack. Codes 12, 15, 16 and 365 get
                // just "_SP0" and the bit text.
                if (versionCode == 14)
                {
                    // For example, build 5128 passes and adds KB2405840, while build 4760, the
                    // value stored for reference2010SP0, does not.
                    if (buildVersion >= _mapFileVersionFromProgramId["reference2010KB2405840"])
                    {
                        extractedSP_Patches += " + KB2405840";
                        versionForRawResult += "_KB2405840";
                    }
                    // This is checked separately from the build test, so KB2598139 can be appended
                    // alone or after KB2405840.
                    if (isKB2598139Installed(IsExcel64Bit()))
                    {
                        extractedSP_Patches += " + KB2598139";
                        versionForRawResult += "_KB2598139";
                    }
                }
            }
            return extractedSP_Patches;
        }

        internal static bool isKB2598139Installed(bool isOffice64Bits)
        {
            // The 32-bit and 64-bit builds have different patch key names. The flag picks which
            // one to look for under each product.
            var patchEndPath = isOffice64Bits ? "540F1E75337A169479B511BEB46DB235" : "E57233B865AEAB54E82251187CA5B809";
            // Only product keys that match major 14 are searched, so this check applies to 2010
            // installs alone.
            var officeSubKeys = GetOfficeSubKeysUnderInstallerProduct(14);

            // Installer data is read from the native view of the OS, whatever Office's own bitness
            // is.
            var registryViewFor2010MSIPatch = OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32;

            // Products without the patch key give a null or empty DisplayName and are dropped by
            // the where clause. The query is lazy: it runs when Any evaluates it and stops at the
            // first match.
            var registryValues =
                from officeKey in officeSubKeys select RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\{0}\Patches\{1}", officeKey, patchEndPath), "DisplayName", registryViewFor2010MSIPatch) into registryValue where !string.IsNullOrEmpty(registryValue) select registryValue;

            // The test is a substring match on the number alone, so any DisplayName containing
            // "2598139" counts as installed.
            return registryValues.Any(registryValue => registryValue.Contains("2598139"));
        }

        /// <summary>
        /// Lists the product key names under the Installer UserData key for S-1-5-18 and keeps
        /// those with the fixed suffix whose characters at index 5 and 4 are the first and second
        /// digits of the major. For 14, key[5] must be '1' and key[4] must be '4'.
        /// </summary>
        private static IEnumerable<string> GetOfficeSubKeysUnderInstallerProduct(int officeVersion)
        {
            const string baseSubkeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\";

            // Enumerated in the native OS view, the same view isKB2598139Installed uses for the
            // patch lookups under these keys.
            var officeProductKeysUnderInstallerProduct = RegistryKeyUtils.GetSubKeysNames(RegistryHive.LocalMachine, baseSubkeyPath, OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32);

            // The filter indexes versionString[1], so the major must have two digits. A one-digit
            // major would throw IndexOutOfRangeException when the first key is tested.
            var versionString = officeVersion.ToString(CultureInfo.InvariantCulture);
            // ToArray evaluates the filter once, so the returned sequence does not rerun the Where
            // each time it is enumerated.
            return officeProductKeysUnderInstallerProduct.Where(
                key => key.EndsWith("000000F01FEC") && key[5] == versionString[0] && key[4] == versionString[1]).ToArray();
        }

        /// <summary>
        /// Returns the installed service pack version
        /// </summary>
        /// <param name="version"></param>
        /// <param name="viewType"></param>
        internal static string GetOfficeSP(int version, RegistryView viewType)
        {
            // For example, version 14 builds the Office 14.0 Registration path, with the same
            // doubled separators as the InstallRoot path.
            var regPath = "SOFTWARE\\\\Microsoft\\\\Office\\\\" + version + ".0\\Registration";

            var subKeysNames = RegistryKeyUtils.GetSubKeysNames(RegistryHive.LocalMachine, regPath, viewType);

            // A null subkey list gives null, which ExtractExcelSP_Patch treats as no service pack
            // and turns into "_SP0".
            if (subKeysNames != null)
            {
                // The first non-empty SPLevel among the Registration subkeys wins. Order follows
                // the subkey enumeration.
                var spLevels = subKeysNames.Select(keyName => RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, (regPath + "\\" + keyName), "SPLevel", viewType));
                // FirstOrDefault stops at the first non-empty SPLevel, so later subkeys are not
                // read once a match is found. If no subkey has one, the result is null, the same
                // as no service pack.
                return
                spLevels.FirstOrDefault(
                regValue => !String.IsNullOrEmpty(regValue));
            }

            return null;
        }

        /// <summary>
        /// Reads one fixed patch key's DisplayName in the native OS view and reports whether it
        /// contains "KB2687441". Every failure, including a missing value, returns false.
        /// </summary>
        internal static bool IsHotfix2007KB2687441Installed()
        {
            try
            {
                var regPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\00002119410000000000000000F01FEC\\Patches\\F7C5B5FEBC02A3A4CAD35FEDC2B2DF7C";

                // The native OS view is used, so on 64-bit Windows the 64-bit Installer data is
                // read whatever the bitness of this process.
                var regValue = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regPath, "DisplayName", (OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32));

                // Throws when the value is missing. The catch turns that into false.
                if (regValue.Contains("KB2687441"))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                Logger.Trace("ExcelVersion.IsHotfix2007KB2687441Installed(): Error occurred while reading registry SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\00002119410000000000000000F01FEC\\Patches\\F7C5B5FEBC02A3A4CAD35FEDC2B2DF7C");
                return false;
            }
        }

        /// <summary>
        /// Checks three fixed patch keys under one product key, in the native OS view. The path and
        /// view are rebuilt for each key, and the first match returns at once.
        /// </summary>
        internal static bool IsHotfixKB968863Installed()
        {
            try
            {
                var regPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\00002119410000000000000000F01FEC\\Patches\\94D27AE7AE09B39419270E580D488526";

                var regValue = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regPath, "DisplayName", (OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32));


                // Three patch keys are tried in turn. Any of them naming KB968863 counts as
                // installed.
                if (regValue != null && regValue.Contains("KB968863"))
                {
                    return true;
                }
                regPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\00002119410000000000000000F01FEC\\Patches\\C6A4E66C70E636C4C8DC42395B80C737";
                regValue = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regPath, "DisplayName", (OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32));
                if (regValue != null && regValue.Contains("KB968863"))
                {
                    return true;
                }
                regPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\00002119410000000000000000F01FEC\\Patches\\DB30830CA5478F64587518D7DE757808";
                regValue = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regPath, "DisplayName", (OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32));
                if (regValue != null && regValue.Contains("KB968863"))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                // Any exception is logged at Trace level and treated as not installed, so a
                // registry read failure never aborts version detection.
                Logger.Trace("ExcelVersion.IsHotfixKB968863Installed(): Error occurred while reading registry for KB968863");
                return false;
            }
        }

        /// <summary>
        /// Cleared first so the map can be rebuilt on every call without Dictionary.Add throwing
        /// for existing keys. The values are the short codes GetExcelVersionInternal returns; all
        /// three old majors collapse to "old".
        /// </summary>
        private void CreateMap_ExcelVersionRedefineForInternal()
        {
            _mapExcelVersionRedefineForInternal.Clear();
            _mapExcelVersionRedefineForInternal.Add("ExcelNotInstalled", "not_installed");
            _mapExcelVersionRedefineForInternal.Add("ExcelOld9", "old");
            _mapExcelVersionRedefineForInternal.Add("ExcelOld10", "old");
            _mapExcelVersionRedefineForInternal.Add("ExcelOld11", "old");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP0", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP1", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP1_KB968863", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP2", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP2_KB2345035", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP2_KB968863", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP2_KB2687441", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP2_KB968863_KB2687441", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP3", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel12_SP3_KB2687441", "12");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x86_SP0", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x86_SP0_KB2405840", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x86_SP1", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x86_SP1_KB2597986", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x86_SP2", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x86_SP2_KB2597986", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x64_SP0", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x64_SP0_KB2405840", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x64_SP1", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x64_SP1_KB2597986", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x64_SP2", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel14_x64_SP2_KB2597986", "14");
            _mapExcelVersionRedefineForInternal.Add("Excel15_x86_SP0", "15");
            _mapExcelVersionRedefineForInternal.Add("Excel15_x86_SP0_KB2597986", "15");
            _mapExcelVersionRedefineForInternal.Add("Excel15_x64_SP0", "15");
            _mapExcelVersionRedefineForInternal.Add("Excel15_x64_SP0_KB2597986", "15");
            _mapExcelVersionRedefineForInternal.Add("Excel16_x86_SP0", "16");
            _mapExcelVersionRedefineForInternal.Add("Excel16_x64_SP0", "16");
            _mapExcelVersionRedefineForInternal.Add("Excel17_32", "17");
            _mapExcelVersionRedefineForInternal.Add("Excel18_32", "18");
            _mapExcelVersionRedefineForInternal.Add("Excel16_64", "16");
            _mapExcelVersionRedefineForInternal.Add("Excel17_64", "17");
            _mapExcelVersionRedefineForInternal.Add("Excel18_64", "18");
            _mapExcelVersionRedefineForInternal.Add("ExcelSxS", "sxs");
            _mapExcelVersionRedefineForInternal.Add("ExcelUnknown", "unknown");
        }

        /// <summary>
        /// Return the Excel version registered
        /// PLEASE DON'T CHANGE THE WAY IT WORKS, BECAUSE IT WAS DEFINED LIKE THIS IN XT/WT/TT
        /// DUE TO BUSINESS RULES. IF BUSINESS RULES CHANGE, THEN THIS METHOD SHOULD BE DELETED.
        /// </summary>
        /// <returns></returns>
        public string GetExcelVersionInternal()
        {
            // The map is cleared and filled again on every call.
            CreateMap_ExcelVersionRedefineForInternal();
            // _sxsInstallationCount and _applicationPathList are not cleared here, so repeated
            // calls keep adding to the previous count and paths.
            _rawResult = "Excel";
            // returnVal is assigned only in the catch path. The normal path returns the map value
            // directly.
            string returnVal;
            try
            {
                FindExcelVersions(); // Compute _rawResult
                // Unlike GetValue, a one-install run keeps the full name from FindExcelVersions,
                // for example "Excel14_x86_SP1", which the map turns into "14".
                if (_sxsInstallationCount > 1)
                {
                    _rawResult = "ExcelSxS";
                }
                else if (_sxsInstallationCount == 0)
                {
                    // Overwrites the "ExcelNotInstalled" that FindExcelVersions already built, so
                    // the map lookup uses the same key either way.
                    _rawResult = "ExcelNotInstalled";
                }
                Logger.Trace("ExcelVersion.GetExcelVersionInternal() _rawResult: " + _rawResult);

                // Throws KeyNotFoundException for raw results missing from the internal map, e.g.
                // "Excel14_x86_SP0_KB2598139" or any "Excel365..." value. The catch below turns
                // that into the two-digit fallback.
                return _mapExcelVersionRedefineForInternal[_rawResult];
            }
            catch(Exception ex)
            {
                // Fallback when detection fails part-way: chars 5-6 of the raw result, e.g.
                // "Excel14_x86_SP1" gives "14". If those two chars are not an integer, e.g.
                // "ExcelSxS" gives "Sx", the result becomes "unknown".
                returnVal = _rawResult.Length >= 7 ? _rawResult.Substring(5, 2) : "";
                Logger.Error("ExcelVersion.GetExcelVersionInternal(): error execption message = " + ex.Message);
                Logger.Trace("ExcelVersion.GetExcelVersionInternal(): exeption stack trace: " + ex.StackTrace);
                // Set before the parse check, so the nested fallback below looks up "ExcelUnknown"
                // and returns "unknown".
                _rawResult = "ExcelUnknown";
                try
                {
                    // This only validates the text: the parsed number is discarded and returnVal
                    // keeps its two characters, for example "14". An empty returnVal from a short
                    // raw name throws FormatException and so also ends as "unknown".
                    Convert.ToInt32(returnVal);
                }
                catch (Exception)
                {
                    // This lookup is outside any further try, so it relies on the "ExcelUnknown"
                    // key that CreateMap_ExcelVersionRedefineForInternal always adds.
                    returnVal = _mapExcelVersionRedefineForInternal[_rawResult];
                }
                return returnVal;
            }
        }

        internal static int GetMSODBuildVersion(int officeMajorVersion)
        {
            // For example, major 14 gives Common Files\microsoft shared\OFFICE14\MSO.DLL, which is
            // then joined to the Program Files folder.
            var desPathString = @"Common Files\microsoft shared\OFFICE" + officeMajorVersion + @"\MSO.DLL";
            var windowsPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            var pathString = Path.Combine(windowsPath, desPathString);
            if (!File.Exists(pathString))
            {
                // For a 32-bit process on a 64-bit OS, ProgramFiles already points to the x86
                // folder, so the replace would double it. Any failure returns 0.
                pathString= pathString.Replace("Program Files", "Program Files (x86)");
            }
            try
            {
                // A missing file or version data throws inside GetFileBuildVersion or int.Parse.
                // Both cases land in the catch and the method returns 0.
                var buildVersion = int.Parse(GetFileBuildVersion(pathString));
                return buildVersion;
            }
            catch (Exception ex)
            {
                Logger.Error("ExcelVersion.GetMSODBuildVersion(): error message = " + ex.Message);
            }
            return 0;
        }

        internal static string GetFileMajorVersion(string filePath)
        {
            var versionInfo = FileVersionInfo.GetVersionInfo(filePath);
            // FileVersionInfo.GetVersionInfo throws FileNotFoundException for a missing file.
            // FileVersion is null when the file has no version resource, and the extraction then
            // throws.
            return ExtractMajorVersionFromVersionString(versionInfo.FileVersion);
        }

        //Example of the versionFullString = 13.0.4128.1016, extractedVersion=13
        internal static string ExtractMajorVersionFromVersionString(string versionFullString)
        {
            // Returns the text before the first dot, not a number; callers convert it with
            // int.Parse.
            var firstDotPos = versionFullString.IndexOf(".", StringComparison.Ordinal);
            // Throws when the version string has no dot. Example: "14.0.7010.1001" gives "14".
            return versionFullString.Substring(0, firstDotPos);
        }

        //Example of the versionFullString = 13.0.4128.1016, extractedVersion=4128
        internal static string GetFileBuildVersion(string filePath)
        {
            var versionInfo = FileVersionInfo.GetVersionInfo(filePath);
            // Shares the file-reading behaviour of GetFileMajorVersion, so a missing file or a
            // null FileVersion throws before any parsing.
            return ExtractBuildVersionFromVersionString(versionInfo.FileVersion);
        }

        private static string ExtractBuildVersionFromVersionString(string versionFullString)
        {
            var firstDotPos = versionFullString.IndexOf(".", StringComparison.Ordinal);
            // Each search starts just after the previous dot. With a single dot, as in "14.0", the
            // second search gives -1, the third finds the first dot again, and the result is "14",
            // the major.
            var secondDotPos = versionFullString.IndexOf(".", firstDotPos + 1, StringComparison.Ordinal);
            var thirdDotPos = versionFullString.IndexOf(".", secondDotPos + 1, StringComparison.Ordinal);
            if (thirdDotPos >= 0)
            {
                // Example: "14.0.7010.1001" gives "7010". With only three parts, e.g. "14.0.7010",
                // it takes the rest after the second dot.
                return versionFullString.Substring(secondDotPos + 1, thirdDotPos - secondDotPos - 1);
            }
            return versionFullString.Substring(secondDotPos + 1);
        }

        /// <summary>
        /// Decides whether the short side-by-side list needs a ", " separator before the next entry
        /// is added.
        /// </summary>
        internal static bool IsEmptyOrWhiteSpace(string value)
        {
            // An empty string gives true, the same as whitespace-only. Null throws.
            return value.All(char.IsWhiteSpace);
        }

        /// <summary>
        /// This method checks the office registry entries for the correct path for file availability
        /// </summary>
        /// <param name="regPath"></param>
        /// <param name="keyName"></param>
        /// <param name="regView"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        internal static bool IsOfficeRegistryFilePathExist(String regPath, String keyName, RegistryView regView, string fileName)
        {
            // Same check as IsSpecificExcelVersionInstalled, without recording the path. The value
            // is read in the given view, the file name is joined with no separator, and the file's
            // existence on disk is tested.
            var regInstallPath = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, regPath, keyName, regView);
            if (!string.IsNullOrEmpty(regInstallPath))
            {
                var fullPath = regInstallPath + fileName;
                if (File.Exists(fullPath))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This method checks office is 32 bit or 64 bit version
        /// </summary>
        /// <param name="fileName">Office file name, eg winword.exe</param>
        /// <returns></returns>
        internal static bool IsOffice64Bit(string fileName)
        {
            // Environment.Is64BitOperatingSystem reports the OS, not the process, so a 32-bit
            // process on 64-bit Windows still tries the 64-bit view first.
            var is64Bit = Environment.Is64BitOperatingSystem;
            // Uses the static _majorVersion, not the fileName argument, to choose the registry
            // key. It must be set by single-install detection first. In the side-by-side loop it
            // still holds the CurVer major, not the version of the file being checked.
            var regPath = "SOFTWARE\\Microsoft\\Office\\" + _majorVersion + ".0\\Excel\\InstallRoot\\";

            // A 64-bit view entry wins over a 32-bit one when both exist on a 64-bit OS.
            if (is64Bit && IsOfficeRegistryFilePathExist(regPath, "Path", RegistryView.Registry64, fileName))
            {
                return true;
            }
            // On a 32-bit OS only this view is tried. Finding the file here means 32-bit, even on
            // a 64-bit OS whose 64-bit view had no entry.
            if (IsOfficeRegistryFilePathExist(regPath, "Path", RegistryView.Registry32, fileName))
            {
                return false;
            }
            // Neither view has the file, so the OS bitness decides the answer.
            return is64Bit;
        }
    }
}
