/*
 * Detects which PowerPoint release is installed and turns it into one result name for prerequisite
 * check 137, with version, sub-version, service pack and bitness values for the report. A registry
 * probe over major versions 9 to 18 counts the installations that have both an InstallRoot path
 * and POWERPNT.EXE on disk. Zero, one or several installations decide which path runs next. A
 * single installation is identified through the CurVer, CLSID and LocalServer32 chain and the
 * exe's file version, and the Extract helpers then add bitness and service-pack suffixes. Several
 * installations are identified from the exe paths collected during the probe. The built name must
 * equal a name registered by CreateResultsList, which runs at construction, and Reset clears the
 * per-run counters and path list between runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

using Microsoft.Win32;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Utils;
using QUADARIO.SystemTest.Messages;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    /// <summary>
    /// Prerequisite check 137. It reports one warning result naming the installed PowerPoint
    /// release, "not installed", "several side by side", or an info result when data cannot be
    /// read.
    /// </summary>
    public class PowerPointVersion : Test
    {
        // PowerPoint Version Table (Globally UNIQUE File Version Number) constants
        private const int PowerpointMinVersion = 9;
        /// <summary>
        /// The upper bound of the registry probe. Raising it also needs matching result names for
        /// the new majors.
        /// </summary>
        private const int PowerpointMaxVersion = 18;

        // Map of MS PowerPoint File Version used for quick look up.
        private readonly Dictionary<string, int> _mapFileVersionFromProgramId = new Dictionary<string, int>();
        /// <summary>
        /// Full POWERPNT.EXE paths added by IsSpecificPowerPointVersionInstalled, at most one per
        /// major version per run. Only the side-by-side pass reads this list. It is cleared only by
        /// Reset, so it grows across runs without a Reset.
        /// </summary>
        private readonly List<string> _applicationPathList = new List<string>();

        // Indicative Strings for the PowerPoint.
        private string _rawResult = "";
        /// <summary>
        /// Comma-separated display text such as "PowerPoint 2010 SP1 64-bit, PowerPoint 2016
        /// 32-bit", built by AppendSxSVersions. GetValue publishes it as "detectedVersions" for one
        /// or more installations.
        /// </summary>
        private string _sxsDetectedVersion = "";
        /// <summary>
        /// Comma-separated short names such as "2007, 2013", built with IsEmptyOrWhiteSpace checks
        /// so that the first entry has no leading separator.
        /// </summary>
        private string _sxsDetectedVersionRedefine = "";  // Version shown in redefine explaination.
        /// <summary>
        /// Set from the exe's file major version by FindPowerPointVersion_SingleInstall, both at
        /// Init and again during a single-install run. The 365 results read the Init value when
        /// they are created, and ExtractPowerPoint365SP reads the current value for majors other
        /// than 15 and 16.
        /// </summary>
        private int _majorVersion;              // build first version or side_by_side first version.
        /// <summary>
        /// Parsed from the exe's file build version next to the major version. Inside this class
        /// only Reset writes it again.
        /// </summary>
        private int _buildVersion;
        /// <summary>
        /// Number of major versions found by the registry probe. It is 0, 1 or more, and that value
        /// selects not-installed, single-install or side-by-side handling. Without Reset a second
        /// run would keep adding to the previous count.
        /// </summary>
        private int _sxsInstallationCount;

        /// <summary>
        /// Zero when the parameterless constructor is used. Only the two 365 version entries in
        /// CreateResultsList read it.
        /// </summary>
        private int _majorVersionMock;

        /// <summary>
        /// A nonzero majorVersion replaces the detected major version in the 365 version variable
        /// only.
        /// </summary>
        public PowerPointVersion(int majorVersion)
        {
            // It is assigned before Init because CreateResultsList, which Init calls, reads it.
            // Assigned afterwards, it would not reach the 365 results.
            _majorVersionMock = majorVersion;
            // Init builds the results and the map once per instance. A second call would throw,
            // because Dictionary.Add rejects the keys that are already present.
            Init();
        }

        public PowerPointVersion(){
            // Same set-up as the int constructor, but with the mock left at 0, so the 365 version
            // entries take the major version detected at Init.
            Init();
        }

        /// <summary>
        /// Must run exactly once per instance, because both CreateResultsList and
        /// CreateMap_ProgramId_FileVersion only add entries. The major-version lookups in
        /// FindPowerPointVersions index the map and throw KeyNotFoundException if it has not been
        /// built.
        /// </summary>
        public void Init()
        {
            // These protected fields come from the Test base class. The test id "137" matches the
            // tr.137 prefix used by most result keys below.
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_137;
            _groupId = "#group.prerequisites.software";
            _testId = "137";
            _defaultDescription = null;
            _defaultRecommendation = Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_137;
            _groupName = "Prerequisites";

            // Runs before CreateResultsList so that _majorVersion is already set when the 365
            // results copy it into their version variable. That value is fixed at construction
            // time. Reset clears the field but does not rebuild the results.
            try
            {
                // At this point _rawResult is empty, so a failed CurVer lookup leaves it as
                // "Unknown". GetValue replaces it with "PowerPoint" before each run, so that
                // leftover does not reach a result.
                FindPowerPointVersion_SingleInstall();
            }
            catch (Exception ex)
            {
                // A failure here only logs. _majorVersion then stays 0, and the 365 version
                // entries are built with "0" unless a mock value was given.
                Logger.Error("PowerPointVersion.Init(): error execption message = " + ex.Message);
            }

            // Results are built before the map. They do not need the map, but they do need
            // _majorVersion from the step above.
            CreateResultsList();

            // Construct version number nad programId table.
            CreateMap_ProgramId_FileVersion();
        }

        /// <summary>
        /// Every name RawValue can take must be registered here. Each result also sets the version,
        /// sub_version, SP, patch and bit variables for the report.
        /// </summary>
        private void CreateResultsList()
        {
            // Each AddTestResult pairs a RawValue name with a result key. The ReDefineResult
            // entries that follow reuse that key as their first argument and give the five
            // powerpoint.* variables their values. The not-installed case is the only Warning here
            // that uses the run-description message instead of the default description.
            AddTestResult( new TestResult("PowerPointNotInstalled", "tr.137.powerpoint.not_installed", TestStatus.Warning,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_137_POWERPOINT_NOT_INSTALLED, null, ""));
            // Every variable is set to "not_install", so the report shows the same marker in all
            // five fields.
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.not_installed", "redef.powerpoint.notInstall.version",   "powerpoint.version", "not_install" ));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.not_installed", "redef.powerpoint.notInstall.sub_version", "powerpoint.sub_version", "not_install" ));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.not_installed", "redef.powerpoint.notInstall.sp",      "powerpoint.SP", "not_install" ));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.not_installed", "redef.powerpoint.notInstall.patch",   "powerpoint.patch", "not_install" ));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.not_installed", "redef.powerpoint.notInstall.bit",     "powerpoint.bit", "not_install" ));

            // 9, 10, 11 and unknown will use the default status, message, recommendation.
            AddTestResult( new TestResult("PowerPointOld9", "tr.137.powerpoint.old9", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            // Versions 9 to 11 have no service pack or bitness detection. Their variables are
            // fixed to the major number and "32".
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old9", "redef.powerpoint.old9.version",   "powerpoint.version", "9") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old9", "redef.powerpoint.old9.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old9", "redef.powerpoint.old9.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old9", "redef.powerpoint.old9.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old9", "redef.powerpoint.old9.bit",     "powerpoint.bit", "32") );

            // Same pattern as PowerPointOld9, with "10" as the version value.
            AddTestResult( new TestResult("PowerPointOld10", "tr.137.powerpoint.old10", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old10", "redef.powerpoint.old10.version",   "powerpoint.version", "10") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old10", "redef.powerpoint.old10.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old10", "redef.powerpoint.old10.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old10", "redef.powerpoint.old10.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old10", "redef.powerpoint.old10.bit",     "powerpoint.bit", "32") );

            // Same pattern as PowerPointOld9, with "11" as the version value.
            // FindPowerPointVersions produces this name for major 11 through the "Old" prefix.
            AddTestResult( new TestResult("PowerPointOld11", "tr.137.powerpoint.old11", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old11", "redef.powerpoint.old11.version",   "powerpoint.version", "11") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old11", "redef.powerpoint.old11.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old11", "redef.powerpoint.old11.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old11", "redef.powerpoint.old11.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.old11", "redef.powerpoint.old11.bit",     "powerpoint.bit", "32") );

            // The four major-12 results share the same redefine keys as their second argument.
            // Their values differ only in the SP value: "", "1", "2" and "3". Their names have no
            // bitness part, matching ExtractPowerPointSP, which adds no bitness suffix for code
            // 12.
            AddTestResult( new TestResult("PowerPoint12_SP0", "tr.137.powerpoint.2007", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007", "redef.powerpoint.2007.version",   "powerpoint.version", "12") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007", "redef.powerpoint.2007.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007", "redef.powerpoint.2007.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007", "redef.powerpoint.2007.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007", "redef.powerpoint.2007.bit",     "powerpoint.bit", "32") );

            // Reached when GetOfficeSP returns "SP1" for code 12, giving "PowerPoint12" + "_SP1".
            AddTestResult( new TestResult("PowerPoint12_SP1", "tr.137.powerpoint.2007.sp1", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp1", "redef.powerpoint.2007.version",   "powerpoint.version", "12") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp1", "redef.powerpoint.2007.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp1", "redef.powerpoint.2007.sp",      "powerpoint.SP", "1") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp1", "redef.powerpoint.2007.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp1", "redef.powerpoint.2007.bit",     "powerpoint.bit", "32") );

            // Reached when GetOfficeSP returns "SP2" for code 12.
            AddTestResult( new TestResult("PowerPoint12_SP2", "tr.137.powerpoint.2007.sp2", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp2", "redef.powerpoint.2007.version",   "powerpoint.version", "12") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp2", "redef.powerpoint.2007.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp2", "redef.powerpoint.2007.sp",      "powerpoint.SP", "2") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp2", "redef.powerpoint.2007.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp2", "redef.powerpoint.2007.bit",     "powerpoint.bit", "32") );

            // Reached when GetOfficeSP returns "SP3" for code 12.
            AddTestResult( new TestResult("PowerPoint12_SP3", "tr.137.powerpoint.2007.sp3", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp3", "redef.powerpoint.2007.version",   "powerpoint.version", "12") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp3", "redef.powerpoint.2007.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp3", "redef.powerpoint.2007.sp",      "powerpoint.SP", "3") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp3", "redef.powerpoint.2007.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.2007.sp3", "redef.powerpoint.2007.bit",     "powerpoint.bit", "32") );

            // The major-14 names carry "_x86" or "_x64" from ExtractPowerPointSP, followed by the
            // SP suffix. The bit variable follows that suffix: "32" for x86 here and "64" for the
            // x64 entries below.
            AddTestResult( new TestResult("PowerPoint14_x86_SP0", "tr.137.powerpoint.x86.2010", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010", "redef.powerpoint.2010.version",   "powerpoint.version", "14") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010", "redef.powerpoint.2010.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010", "redef.powerpoint.2010.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010", "redef.powerpoint.2010.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010", "redef.powerpoint.2010.bit",     "powerpoint.bit", "32") );

            // 32-bit major 14 with GetOfficeSP returning "SP1".
            AddTestResult( new TestResult("PowerPoint14_x86_SP1", "tr.137.powerpoint.x86.2010.sp1", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp1", "redef.powerpoint.2010.version",   "powerpoint.version", "14") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp1", "redef.powerpoint.2010.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp1", "redef.powerpoint.2010.sp",      "powerpoint.SP", "1") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp1", "redef.powerpoint.2010.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp1", "redef.powerpoint.2010.bit",     "powerpoint.bit", "32") );

            // 32-bit major 14 with GetOfficeSP returning "SP2".
            AddTestResult( new TestResult("PowerPoint14_x86_SP2", "tr.137.powerpoint.x86.2010.sp2", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp2", "redef.powerpoint.2010.version",   "powerpoint.version", "14") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp2", "redef.powerpoint.2010.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp2", "redef.powerpoint.2010.sp",      "powerpoint.SP", "2") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp2", "redef.powerpoint.2010.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2010.sp2", "redef.powerpoint.2010.bit",     "powerpoint.bit", "32") );

            // 64-bit major 14 with no service pack read, so "_SP0" is appended.
            AddTestResult( new TestResult("PowerPoint14_x64_SP0", "tr.137.powerpoint.x64.2010", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010", "redef.powerpoint.2010.version",   "powerpoint.version", "14") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010", "redef.powerpoint.2010.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010", "redef.powerpoint.2010.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010", "redef.powerpoint.2010.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010", "redef.powerpoint.2010.bit",     "powerpoint.bit", "64") );

            // 64-bit major 14 with GetOfficeSP returning "SP1".
            AddTestResult( new TestResult("PowerPoint14_x64_SP1", "tr.137.powerpoint.x64.2010.sp1", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp1", "redef.powerpoint.2010.version",   "powerpoint.version", "14") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp1", "redef.powerpoint.2010.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp1", "redef.powerpoint.2010.sp",      "powerpoint.SP", "1") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp1", "redef.powerpoint.2010.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp1", "redef.powerpoint.2010.bit",     "powerpoint.bit", "64") );

            // 64-bit major 14 with GetOfficeSP returning "SP2".
            AddTestResult( new TestResult("PowerPoint14_x64_SP2", "tr.137.powerpoint.x64.2010.sp2", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp2", "redef.powerpoint.2010.version",   "powerpoint.version", "14") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp2", "redef.powerpoint.2010.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp2", "redef.powerpoint.2010.sp",      "powerpoint.SP", "2") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp2", "redef.powerpoint.2010.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2010.sp2", "redef.powerpoint.2010.bit",     "powerpoint.bit", "64") );

            // Major 15 is registered for SP0 and SP1 in each bitness. A 15 only reaches these
            // names when the 365 check in FindPowerPointVersions is false, because that check is
            // tested first.
            AddTestResult( new TestResult("PowerPoint15_x86_SP0", "tr.137.powerpoint.x86.2013", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013", "redef.powerpoint.2013.version",   "powerpoint.version", "15") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013", "redef.powerpoint.2013.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013", "redef.powerpoint.2013.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013", "redef.powerpoint.2013.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013", "redef.powerpoint.2013.bit",     "powerpoint.bit", "32") );

            // 32-bit major 15 with GetOfficeSP returning "SP1".
            AddTestResult( new TestResult("PowerPoint15_x86_SP1", "tr.137.powerpoint.x86.2013.sp1", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.sp1", "redef.powerpoint.2013.version",   "powerpoint.version", "15") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.sp1", "redef.powerpoint.2013.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.sp1", "redef.powerpoint.2013.sp",      "powerpoint.SP", "1") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.sp1", "redef.powerpoint.2013.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.sp1", "redef.powerpoint.2013.bit",     "powerpoint.bit", "32") );

            // 64-bit major 15 with no service pack read.
            AddTestResult( new TestResult("PowerPoint15_x64_SP0", "tr.137.powerpoint.x64.2013", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013", "redef.powerpoint.2013.version",   "powerpoint.version", "15") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013", "redef.powerpoint.2013.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013", "redef.powerpoint.2013.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013", "redef.powerpoint.2013.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013", "redef.powerpoint.2013.bit",     "powerpoint.bit", "64") );

            // 64-bit major 15 with GetOfficeSP returning "SP1".
            AddTestResult( new TestResult("PowerPoint15_x64_SP1", "tr.137.powerpoint.x64.2013.sp1", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.sp1", "redef.powerpoint.2013.version",   "powerpoint.version", "15") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.sp1", "redef.powerpoint.2013.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.sp1", "redef.powerpoint.2013.sp",      "powerpoint.SP", "1") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.sp1", "redef.powerpoint.2013.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.sp1", "redef.powerpoint.2013.bit",     "powerpoint.bit", "64") );

            // Major 16 is registered only with "_SP0". The name keeps the number 16 even when
            // GetOffice16IdVersion gives a different display label.
            AddTestResult( new TestResult("PowerPoint16_x86_SP0", "tr.137.powerpoint.x86.2016", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2016", "redef.powerpoint.2016.version",   "powerpoint.version", "16") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2016", "redef.powerpoint.2016.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2016", "redef.powerpoint.2016.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2016", "redef.powerpoint.2016.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2016", "redef.powerpoint.2016.bit",     "powerpoint.bit", "32") );

            // 64-bit counterpart of PowerPoint16_x86_SP0, with the bit variable set to "64".
            AddTestResult( new TestResult("PowerPoint16_x64_SP0", "tr.137.powerpoint.x64.2016", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2016", "redef.powerpoint.2016.version",   "powerpoint.version", "16") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2016", "redef.powerpoint.2016.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2016", "redef.powerpoint.2016.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2016", "redef.powerpoint.2016.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2016", "redef.powerpoint.2016.bit",     "powerpoint.bit", "64") ); 

            // "PowerPoint365" + "_x86" + "_SP0" is built when ExtractPowerPoint365SP runs in a
            // 32-bit install and GetOfficeSP returns null for code 365. Unlike the other entries,
            // the sub_version variable is "365".
            AddTestResult( new TestResult("PowerPoint365_x86_SP0", "tr.137.powerpoint.x86.2013.365", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            // A nonzero value from the int constructor replaces the detected major version in the
            // reported 365 version. With 0, the value read at Init is used.
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.365", "redef.powerpoint.2013.version",   "powerpoint.version", _majorVersionMock == 0 ? _majorVersion.ToString() : _majorVersionMock.ToString()) );
            // The fixed "365" sub-version tells these results apart from the plain 2013 results,
            // which share the same redefine key names.
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.365", "redef.powerpoint.2013.sub_version", "powerpoint.sub_version", "365") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.365", "redef.powerpoint.2013.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.365", "redef.powerpoint.2013.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x86.2013.365", "redef.powerpoint.2013.bit",     "powerpoint.bit", "32") );
            // 64-bit counterpart of the 365 result. Its version value is computed the same way,
            // from the mock or the Init-time major version.
            AddTestResult( new TestResult("PowerPoint365_x64_SP0", "tr.137.powerpoint.x64.2013.365", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.365", "redef.powerpoint.2013.version",   "powerpoint.version", _majorVersionMock == 0 ? _majorVersion.ToString() : _majorVersionMock.ToString()) );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.365", "redef.powerpoint.2013.sub_version", "powerpoint.sub_version", "365") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.365", "redef.powerpoint.2013.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.365", "redef.powerpoint.2013.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.x64.2013.365", "redef.powerpoint.2013.bit",     "powerpoint.bit", "64") );

            // Used when two or more installations are counted. Bitness is left empty, because the
            // installations may differ. The detected list is published through the
            // "detectedVersions" and "sxs" variables instead.
            AddTestResult( new TestResult("PowerPointSxS", "tr.137.powerpoint.multi", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.multi", "redef.powerpoint.multi.version",   "powerpoint.version", "sxs") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.multi", "redef.powerpoint.multi.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.multi", "redef.powerpoint.multi.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.multi", "redef.powerpoint.multi.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.multi", "redef.powerpoint.multi.bit",     "powerpoint.bit", "") );

            // Majors 17 and 18 use "_32" and "_64" endings rather than "_x86" and "_x64", because
            // FindPowerPointVersions builds these names directly instead of going through
            // ExtractPowerPointSP. Their result keys use the tr.36 prefix.
            AddTestResult( new TestResult("PowerPoint17_32", "tr.36.powerpoint.x86.17", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.17", "redef.powerpoint.17.version",   "powerpoint.version", "17") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.17", "redef.powerpoint.17.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.17", "redef.powerpoint.17.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.17", "redef.powerpoint.17.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.17", "redef.powerpoint.17.bit",     "powerpoint.bit", "32") );
            // 32-bit major 18, built as "PowerPoint" + 18 + "_32".
            AddTestResult( new TestResult("PowerPoint18_32", "tr.36.powerpoint.x86.18", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.18", "redef.powerpoint.18.version",   "powerpoint.version", "18") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.18", "redef.powerpoint.18.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.18", "redef.powerpoint.18.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.18", "redef.powerpoint.18.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x86.18", "redef.powerpoint.18.bit",     "powerpoint.bit", "32") );
            // 64-bit major 17, built as "PowerPoint" + 17 + "_64".
            AddTestResult( new TestResult("PowerPoint17_64", "tr.36.powerpoint.x64.17", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.17", "redef.powerpoint.17.version",   "powerpoint.version", "17") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.17", "redef.powerpoint.17.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.17", "redef.powerpoint.17.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.17", "redef.powerpoint.17.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.17", "redef.powerpoint.17.bit",     "powerpoint.bit", "64") );
            // 64-bit major 18. 18 is also PowerpointMaxVersion, the last major the registry probe
            // checks.
            AddTestResult( new TestResult("PowerPoint18_64", "tr.36.powerpoint.x64.18", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.18", "redef.powerpoint.18.version",   "powerpoint.version", "18") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.18", "redef.powerpoint.18.sub_version", "powerpoint.sub_version", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.18", "redef.powerpoint.18.sp",      "powerpoint.SP", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.18", "redef.powerpoint.18.patch",   "powerpoint.patch", "") );
            AddGlobalResult( new ReDefineResult( "tr.36.powerpoint.x64.18", "redef.powerpoint.18.bit",     "powerpoint.bit", "64") );

            // Reached when exactly one installation is counted but the CurVer, CLSID and
            // LocalServer32 chain gives no exe path. FindPowerPointVersion_SingleInstall then
            // appends "Unknown" to "PowerPoint". All five variables read "unknown".
            AddTestResult( new TestResult("PowerPointUnknown", "tr.137.powerpoint.unknown", TestStatus.Warning,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_137, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unknown", "redef.powerpoint.unknown.version",   "powerpoint.version", "unknown") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unknown", "redef.powerpoint.unknown.sub_version", "powerpoint.sub_version", "unknown") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unknown", "redef.powerpoint.unknown.sp",      "powerpoint.SP", "unknown") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unknown", "redef.powerpoint.unknown.patch",   "powerpoint.patch", "unknown") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unknown", "redef.powerpoint.unknown.bit",     "powerpoint.bit", "unknown") );            

            // Info status rather than Warning, because the version could not be read at all.
            // GetValue sets this name from its catch block.
            AddTestResult( new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.Info,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA, null, ""));
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unabletoretrievedata", "redef.powerpoint.unabletoretrievedata.version",   "powerpoint.version", "unabletoretrievedata") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unabletoretrievedata", "redef.powerpoint.unabletoretrievedata.sub_version", "powerpoint.sub_version", "unabletoretrievedata") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unabletoretrievedata", "redef.powerpoint.unabletoretrievedata.sp",      "powerpoint.SP", "unabletoretrievedata") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unabletoretrievedata", "redef.powerpoint.unabletoretrievedata.patch",   "powerpoint.patch", "unabletoretrievedata") );
            AddGlobalResult( new ReDefineResult( "tr.137.powerpoint.unabletoretrievedata", "redef.powerpoint.unabletoretrievedata.bit",     "powerpoint.bit", "unabletoretrievedata") );
        }

        /// <summary>
        /// Maps the detection to one registered result name. The catch turns any exception from
        /// registry, file or parse calls into unableToRetrieveDataError, so a failed read is
        /// reported rather than raised.
        /// </summary>
        protected override void GetValue()
        {
            
            // The base name is set on every run before any suffix is appended. For example,
            // "PowerPoint" + "NotInstalled", + "SxS", or + "14_x64_SP1".
            _rawResult = "PowerPoint";
            try
            {
                // Relies on Reset having zeroed the count and cleared the path list. Otherwise
                // installations from an earlier run would be counted again.
                FindPowerPointVersions();

                // Uses the count rather than _rawResult, so the side-by-side name does not depend
                // on what FindPowerPointVersion_SideBySideInstall appends.
                if (_sxsInstallationCount > 1)
                {
                    RawValue = "PowerPointSxS";
                    SetVariable("detectedVersions", _sxsDetectedVersion);
                    // Only the side-by-side case sets "sxs". It holds short names such as "2010,
                    // 2016" for the redefine text, while "detectedVersions" holds the full display
                    // strings.
                    SetVariable("sxs", _sxsDetectedVersionRedefine);

                }
                else if (_sxsInstallationCount == 1)
                {
                    // Here _rawResult is the name built in FindPowerPointVersions, for example
                    // "PowerPoint14_x86_SP2". It must match a result name from CreateResultsList.
                    RawValue = _rawResult;
                    // With one installation the display list holds a single entry, for example
                    // "PowerPoint 2013 SP1 32-bit". After a failed CurVer lookup it stays empty.
                    SetVariable("detectedVersions", _sxsDetectedVersion);
                }
                else
                {
                    // Reached only when the probe counted nothing. No detected-version variables
                    // are set.
                    RawValue = "PowerPointNotInstalled";
                }
                
            }
            catch (Exception ex)
            {
                // The message and the stack trace are logged at different levels before the
                // fallback result is chosen.
                Logger.Error("PowerPointVersion.GetValue(): error execption message = " + ex.Message );
                Logger.Trace("PowerPointVersion.GetValue(): exeption stack trace: " + ex.StackTrace);
                // Any exception from the probe, the CurVer lookup, int.Parse or the helpers ends
                // here. The check still reports, with Info status.
                RawValue = "unableToRetrieveDataError";
            }
            
        }

        /// <summary>
        /// Clears the per-run detection state so a repeated run starts from zero counts and an
        /// empty path list. The map and the registered results are kept.
        /// </summary>
        public override void Reset()
        {
            // The base state is cleared first, then the detection fields. The int constructor's
            // mock value is kept, because it is not reset.
            base.Reset();
            _rawResult = "";
            _sxsDetectedVersion = "";
            _sxsDetectedVersionRedefine = "";
            // After this reset, ExtractPowerPoint365SP's fallback label reads "365 (0)" until a
            // single-install run sets the field again.
            _majorVersion = 0;
            _buildVersion = 0;
            _sxsInstallationCount = 0;
            // Without this clear, the side-by-side pass would read exe paths from earlier runs
            // next to the current ones.
            _applicationPathList.Clear();
        }

        /// <summary>
        /// Keys are names only. The lookups in this class read the plain major-version entries 9
        /// through 16.
        /// </summary>
        private void CreateMap_ProgramId_FileVersion()
        {
            // Each key is unique. Add throws ArgumentException on a duplicate, which is why this
            // method may run only once per instance.
            _mapFileVersionFromProgramId.Add( "reference2000", 9 );
            _mapFileVersionFromProgramId.Add("referenceXP", 10);
            _mapFileVersionFromProgramId.Add("reference2003", 11);

            _mapFileVersionFromProgramId.Add("reference2007", 12);
            _mapFileVersionFromProgramId.Add("reference2010", 14);
            _mapFileVersionFromProgramId.Add("reference2013", 15);
            _mapFileVersionFromProgramId.Add("reference2016", 16);

            // 2007 Sp0, Sp1, Sp2, Sp3
            _mapFileVersionFromProgramId.Add("reference2007SP0", 4518);
            // The 2007 service-pack entries hold build numbers rather than major versions. No
            // lookup in this class reads them.
            _mapFileVersionFromProgramId.Add("reference2007SP1", 6211);
            _mapFileVersionFromProgramId.Add("reference2007SP2", 6425);
            _mapFileVersionFromProgramId.Add("reference2007SP3", 6600);

            // 2010 Sp0, Sp1, Sp2
            _mapFileVersionFromProgramId.Add("reference2010SP0", 4754);
            // One entry covers both SP1 and SP2 of 2010 under a single key.
            _mapFileVersionFromProgramId.Add("reference2010SP1_SP2", 6009);

            // 2013 Sp0
            _mapFileVersionFromProgramId.Add("reference2013SP0", 4420);

            // MSO 2007 / 2010 / 2013
            _mapFileVersionFromProgramId.Add("referenceMSO2007SP0", 4518);
            // The MSO entries are kept separate from the PowerPoint ones above, and some numbers
            // differ between the two groups.
            _mapFileVersionFromProgramId.Add("referenceMSO2007SP1", 6213);
            _mapFileVersionFromProgramId.Add("referenceMSO2007SP2", 6425);
            _mapFileVersionFromProgramId.Add("referenceMSO2007SP3", 6607);

            // The 2010 MSO entries list SP0, SP1 and SP2 separately.
            _mapFileVersionFromProgramId.Add("referenceMSO2010SP0", 4760);
            _mapFileVersionFromProgramId.Add("referenceMSO2010SP1", 6023);
            _mapFileVersionFromProgramId.Add("referenceMSO2010SP2", 7015);

            // 2013 has a single SP0 entry in both groups.
            _mapFileVersionFromProgramId.Add("referenceMSO2013SP0", 4420);
        }

        /// <summary>
        /// Bitness is decided by the POWERPNT.EXE file name. Both the suffix and the registry view
        /// for the service pack depend on it.
        /// </summary>
        private bool IsPowerPoint64Bit()
        {
            // Only the exe name is passed, not a full path. The shared helper decides how to
            // resolve it.
            string path = "POWERPNT.EXE";
            // The helper is shared with the Excel check. Its result selects the "_x64" or "_x86"
            // suffix and the registry view for the service-pack lookup.
            return ExcelVersion.IsOffice64Bit(path);
        }

        /// <summary>
        /// Fills _sxsInstallationCount, _applicationPathList, _rawResult and the two display lists
        /// in one pass. It expects GetValue to have seeded _rawResult with "PowerPoint" and the map
        /// to be built.
        /// </summary>
        private void FindPowerPointVersions()
        {
            // Probes every major version from 9 through 18 in both registry views. A version found
            // in the 32-bit view is not checked again in the 64-bit view, so each major number
            // adds at most 1 to the count. The count decides single or side-by-side handling
            // below.
            for (int i = PowerpointMinVersion; i <= PowerpointMaxVersion; i++)
            {
                // Reset for each major version, so that a match in one version does not suppress
                // the 64-bit probe of the next.
                bool isVersionMatchInRegistry32Bit = false;

                // On a match, the probe also adds the exe path to _applicationPathList as a side
                // effect.
                if (IsSpecificPowerPointVersionInstalled(i, RegistryView.Registry32))
                {
                    // For example, 14 found in the 32-bit view and 16 found only in the 64-bit
                    // view give a count of 2, which leads to PowerPointSxS.
                    _sxsInstallationCount++;
                    isVersionMatchInRegistry32Bit = true;
                }

                // Skipping the 64-bit probe here also keeps _applicationPathList to one exe path
                // per major version. The side-by-side pass reads exactly that list.
                if (isVersionMatchInRegistry32Bit == false)
                {
                    // Reached only when the 32-bit view had no usable path or exe for this major
                    // version.
                    if (IsSpecificPowerPointVersionInstalled(i, RegistryView.Registry64))
                    {
                        _sxsInstallationCount++;
                    }
                }
            }

            // Zero gives "PowerPointNotInstalled". Two or more give "PowerPointSxS", and GetValue
            // sets that name directly. Exactly one switches to the CurVer-based lookup, whose
            // major version may differ from the installation found by the registry probe.
            switch (_sxsInstallationCount)
            {
                // With nothing counted, _rawResult becomes "PowerPointNotInstalled", which matches
                // the name GetValue also sets directly.
                case 0:
                    _rawResult += "NotInstalled";
                    break;

                case 1:
                    // The major version is read again from the CurVer chain, replacing the value
                    // stored at Init. The registry probe's path list is not used here.
                    FindPowerPointVersion_SingleInstall();
                    // A 0 here means the CurVer lookup failed. _rawResult then keeps
                    // "PowerPointUnknown" from FindPowerPointVersion_SingleInstall, and the
                    // detected-versions text stays empty.
                    if (_majorVersion > 0)
                    {
                        // Majors up to 11 (reference2003) are prefixed "Old" to match
                        // PowerPointOld9, PowerPointOld10 and PowerPointOld11. Newer ones get the
                        // bare number, for example "PowerPoint12", and the Extract helpers then
                        // extend it.
                        if (_majorVersion > _mapFileVersionFromProgramId["reference2003"])
                        {
                            _rawResult += _majorVersion;
                        }
                        else
                        {
                            _rawResult += "Old" + _majorVersion;
                        }
                        // Majors 9 to 11 get a display entry and a short name, but no bitness or
                        // service-pack suffix. Their results are fixed to 32-bit.
                        if (_majorVersion == _mapFileVersionFromProgramId["reference2000"])
                        {
                            AppendSxSVersions("PowerPoint 2000");
                            _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2000" : ", 2000";
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["referenceXP"])
                        {
                            AppendSxSVersions("PowerPoint XP");
                            _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "XP" : ", XP";
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2003"])
                        {
                            AppendSxSVersions("PowerPoint 2003");
                            _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2003" : ", 2003";
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2007"])
                        {
                            // For major 12: "PowerPoint12" with GetOfficeSP returning "SP2"
                            // becomes "PowerPoint12_SP2", and the display text becomes "PowerPoint
                            // 2007 SP2".
                            String powerPointVersionString;
                            powerPointVersionString = ExtractPowerPoint2007SP(ref _rawResult);
                            AppendSxSVersions(powerPointVersionString);
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2010"])
                        {
                            // For major 14: "PowerPoint14" on a 64-bit install with a null service
                            // pack becomes "PowerPoint14_x64_SP0", and the display text becomes
                            // "PowerPoint 2010 64-bit".
                            String powerPointVersionString;
                            powerPointVersionString = ExtractPowerPoint2010SP(ref _rawResult);
                            AppendSxSVersions(powerPointVersionString);
                        }
                        else if (QUADARIO.SystemTest.Utils.OfficeVersionUtils.IsOffice365Installed())
                        {
                            // The numeric part is replaced, so "PowerPoint16" becomes
                            // "PowerPoint365" before the suffixes are added. A 32-bit install with
                            // no service pack read then gives "PowerPoint365_x86_SP0".
                            _rawResult = "PowerPoint365";
                            String powerPointVersionString;
                            powerPointVersionString = ExtractPowerPoint365SP(_majorVersion, ref _rawResult);
                            AppendSxSVersions(powerPointVersionString);
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2013"])
                        {
                            // For major 15 without Office 365: a 32-bit install with "SP1" gives
                            // "PowerPoint15_x86_SP1".
                            String powerPointVersionString;
                            powerPointVersionString = ExtractPowerPoint2013SP(ref _rawResult);
                            AppendSxSVersions(powerPointVersionString);
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2016"])
                        {
                            // For major 16 without Office 365: a 64-bit install with no service
                            // pack gives "PowerPoint16_x64_SP0". The display label comes from
                            // GetOffice16IdVersion.
                            String powerPointVersionString;
                            powerPointVersionString = ExtractPowerPoint2016SP(ref _rawResult);
                            AppendSxSVersions(powerPointVersionString);
                        }
                        else if (_majorVersion > _mapFileVersionFromProgramId["reference2016"])
                        {
                            // Uses the same file-name-based bitness check as ExtractPowerPointSP.
                            // No service pack is read for these majors.
                            if (IsPowerPoint64Bit())
                            {
                                // Versions above 16 get bitness only, with no service-pack suffix,
                                // so a 64-bit 17 gives "PowerPoint17_64", matching the
                                // PowerPoint17_64 result name registered in CreateResultsList.
                                _rawResult = "PowerPoint" + _majorVersion + "_64";
                                AppendSxSVersions("PowerPoint " + _majorVersion + "64-bit");
                            }
                            else
                            {
                                // The whole name is assigned rather than appended, so the "17"
                                // added earlier is not repeated. For a 32-bit 17 this gives
                                // "PowerPoint17_32".
                                _rawResult = "PowerPoint" + _majorVersion + "_32";
                                AppendSxSVersions("PowerPoint " + _majorVersion + "32-bit");
                            }
                        }
                    }
                    break;

                default:
                    // The suffix matches "PowerPointSxS", although GetValue sets that name itself
                    // for counts above 1.
                    _rawResult += "SxS";
                    // The side-by-side pass appends to the same display lists, but does not change
                    // _rawResult again.
                    FindPowerPointVersion_SideBySideInstall();
                    break;
            }
        }

        /// <summary>
        /// Counts an installation only when the InstallRoot Path value exists and POWERPNT.EXE
        /// exists under it. A registry entry left over without the exe does not count. Path is used
        /// as read, so it must end with a separator.
        /// </summary>
        private bool IsSpecificPowerPointVersionInstalled(int version, RegistryView viewType)
        {
            // The key is built from the loop's major number, for example 16 becomes "16.0". It is
            // read from HKEY_LOCAL_MACHINE in the requested 32-bit or 64-bit view.
            string officeRootKey = "SOFTWARE\\\\Microsoft\\\\Office\\\\" + version + ".0\\PowerPoint\\InstallRoot\\";
            // The default value name is not used. Only the "Path" value under InstallRoot is read.
            string path = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, officeRootKey, "Path", viewType);
            // A missing key or an empty value both count as not installed, and nothing is added to
            // the path list.
            if (String.IsNullOrEmpty(path))
                return false;

            // Plain concatenation: a Path value of "C:\\Office\\" gives
            // "C:\\Office\\POWERPNT.EXE".
            string fullpath = path + "POWERPNT.EXE";

            // check the file is exist.
            if (!File.Exists(fullpath))
                return false;

            // The path is recorded only after the file check passes, so every entry in the list
            // names an existing exe.
            _applicationPathList.Add(fullpath);
            return true;
        }

        // Build/get the majorVersion of single side_by_side installation powerpoint
        private void FindPowerPointVersion_SingleInstall()
        {
            // First step of the chain: the default value under PowerPoint.Application's CurVer key
            // in HKEY_CLASSES_ROOT. The later steps only run if it is present.
            string registryValue = RegistryKeyUtils.GetRegistryValue(RegistryHive.ClassesRoot, @"PowerPoint.Application\\CurVer\\", "");

            string applicationClassGUID = null;
            // A null at any step of the chain leaves the following variables null, and the method
            // falls through to "Unknown".
            if (registryValue != null)
            {
                // The CurVer value is treated as a key name, and its CLSID default value gives the
                // class id used in the next step.
                applicationClassGUID = RegistryKeyUtils.GetRegistryValue(RegistryHive.ClassesRoot, registryValue + @"\CLSID\", "");
            }

            string applicationFilePath = null;
            if (applicationClassGUID != null)
            {
                // LocalServer32 holds the command line that starts the server, which may be quoted
                // and followed by switches.
                applicationFilePath = RegistryKeyUtils.GetRegistryValue(RegistryHive.ClassesRoot, @"CLSID\\" + applicationClassGUID + @"\LocalServer32\", "");
            }

            // ToLower makes the ".exe" test case-insensitive, so "POWERPNT.EXE" also matches.
            if (applicationFilePath != null && applicationFilePath.ToLower().Contains(".exe"))
            {
                // The ordinal search finds the first ".exe" in the command line, so an earlier
                // ".exe" inside a folder name would end the path there.
                int idxOfExe = applicationFilePath.ToLower().IndexOf(".exe", StringComparison.Ordinal);

                // Cuts the command line after ".exe" and drops any leading quote. For
                // "\"C:\\P.EXE\" /a" the ".exe" index is 5, and Substring(1, 8) gives "C:\\P.EXE".
                // For "C:\\P.EXE /a" the index is 4, and Substring(0, 8) gives the same path. The
                // index is taken on the lowered text, but the original casing is kept.
                applicationFilePath = applicationFilePath.StartsWith("\"") ? applicationFilePath.Substring(1, idxOfExe+3) : applicationFilePath.Substring(0, idxOfExe+4);

                // int.Parse throws when the file version text is not numeric. Inside GetValue that
                // becomes unableToRetrieveDataError. During Init it is only logged.
                _majorVersion = int.Parse(ExcelVersion.GetFileMajorVersion(applicationFilePath));
                // A non-numeric build version also throws, after _majorVersion has already been
                // set from the major version.
                _buildVersion = int.Parse(ExcelVersion.GetFileBuildVersion(applicationFilePath));
            }
            else
            {
                // The suffix is appended to whatever _rawResult holds. During Init that is empty,
                // and during GetValue it is "PowerPoint".
                _rawResult += "Unknown";
            }
        }

        /// <summary>
        /// Runs only for two or more installations. It works from the exe paths collected by the
        /// registry probe, not from CurVer. Each branch adds one display entry and one short name,
        /// such as "2010" or "365", to the comma-separated lists GetValue publishes.
        /// </summary>
        private void FindPowerPointVersion_SideBySideInstall()
        {
            // The build version is parsed but not kept. The final select yields only the major
            // number. Both parses throw on non-numeric text, and because of LINQ deferred
            // execution they run during the foreach below.
            IEnumerable volumes = _applicationPathList.Select(filePath => new { filePath, majorVersion = int.Parse(ExcelVersion.GetFileMajorVersion(filePath)) })
                .Select(a => new { a, buildVersion = int.Parse(ExcelVersion.GetFileBuildVersion(a.filePath)) })
                .Select(a => a.a.majorVersion);
            
            // Each path yields one major version. Because the enumeration is untyped, each value
            // is unboxed to int here.
            foreach (int majorVersion in volumes)
            {
                // Major numbers 0 or below are skipped without adding an entry.
                if (majorVersion > 0)
                {
                    // Majors 9 to 11 add fixed labels and short names directly. The Extract
                    // helpers, which read bitness and service pack, are used only from 12 up.
                    if (majorVersion == _mapFileVersionFromProgramId["reference2000"])
                    {
                        AppendSxSVersions("PowerPoint 2000");
                        _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2000" : ", 2000";
                    }
                    else if (majorVersion == _mapFileVersionFromProgramId["referenceXP"])
                    {
                        AppendSxSVersions("PowerPoint XP");
                        _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "XP" : ", XP";
                    }
                    else if (majorVersion == _mapFileVersionFromProgramId["reference2003"])
                    {
                        AppendSxSVersions("PowerPoint 2003");
                        _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2003" : ", 2003";
                    }
                    else if (majorVersion == _mapFileVersionFromProgramId["reference2007"])
                    {
                        // A local string is passed by ref so that the Extract helpers'
                        // "_x86"/"_SPn" suffixes do not touch _rawResult, which already holds
                        // "PowerPointSxS".
                        String powerPointVersionString = ""; // Do not Check the registry index for SxS metod
                        // The local starts empty and ends as, for example, "_SP1". Only the
                        // returned display text, such as "PowerPoint 2007 SP1", is kept.
                        powerPointVersionString = ExtractPowerPoint2007SP(ref powerPointVersionString);
                        AppendSxSVersions(powerPointVersionString);
                        // The short name is added after the display entry, so both lists stay in
                        // the same order as the exe paths.
                        _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2007" : ", 2007";
                    }
                    else if (majorVersion == _mapFileVersionFromProgramId["reference2010"])
                    {
                        string powerPointVersionString = ""; // Do not Check the registry index for SxS metod
                        // For a 64-bit 2010 with no service pack, the display entry becomes
                        // "PowerPoint 2010 64-bit".
                        powerPointVersionString = ExtractPowerPoint2010SP(ref powerPointVersionString);
                        AppendSxSVersions(powerPointVersionString);
                        _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2010" : ", 2010";
                    }
                    else if (QUADARIO.SystemTest.Utils.OfficeVersionUtils.IsOffice365Installed())
                    {
                        string powerPointVersionString = ""; // Do not Check the registry index for SxS metod
                        // As in the single-install path, the 365 test comes before the 15 and 16
                        // tests. With Office 365 reported, each exe of major 15 or above adds a
                        // "365" short name.
                        powerPointVersionString = ExtractPowerPoint365SP(majorVersion, ref powerPointVersionString);
                        AppendSxSVersions(powerPointVersionString);
                        _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "365" : ", 365";
                    }
                    else if (majorVersion == _mapFileVersionFromProgramId["reference2013"])
                    {
                        string powerPointVersionString = ""; // Do not Check the registry index for SxS metod
                        // Reached for major 15 only when the 365 helper reports false.
                        powerPointVersionString = ExtractPowerPoint2013SP(ref powerPointVersionString);
                        AppendSxSVersions(powerPointVersionString);
                        _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2013" : ", 2013";
                    }
                    else if (majorVersion == _mapFileVersionFromProgramId["reference2016"])
                    {
                        string powerPointVersionString = ""; // Do not Check the registry index for SxS metod
                        // Reached for major 16 only when the 365 helper reports false. The display
                        // label still comes from GetOffice16IdVersion.
                        powerPointVersionString = ExtractPowerPoint2016SP(ref powerPointVersionString);
                        AppendSxSVersions(powerPointVersionString);
                        _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2016" : ", 2016";
                    }
                }
            }
        }

        /// <summary>
        /// Joins entries with ", ". The first entry is stored without a separator.
        /// </summary>
        private void AppendSxSVersions(string appendedVersion)
        {
            // Tests Length, so a first entry made only of whitespace would still be stored without
            // a separator before later entries.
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
        /// Code 12 makes ExtractPowerPointSP skip bitness and read the service pack from the 32-bit
        /// view.
        /// </summary>
        private String ExtractPowerPoint2007SP(ref String versionForRawResult)
        {
            return ExtractPowerPointSP("2007", 12, ref versionForRawResult);
        }
        
        /// <summary>
        /// Code 14 is passed both to the bitness branch and as the version code for GetOfficeSP.
        /// </summary>
        private String ExtractPowerPoint2010SP(ref String versionForRawResult)
        {
            return ExtractPowerPointSP("2010", 14, ref versionForRawResult);
        }

        /// <summary>
        /// Code 15 with the fixed label "2013". The Office 365 case uses ExtractPowerPoint365SP
        /// instead.
        /// </summary>
        private String ExtractPowerPoint2013SP(ref String versionForRawResult)
        {
            return ExtractPowerPointSP("2013", 15, ref versionForRawResult);
        }

        /// <summary>
        /// The display label comes from GetOffice16IdVersion, but the result name still uses major
        /// 16. A 64-bit 16 with no service pack gives "PowerPoint16_x64_SP0".
        /// </summary>
        private String ExtractPowerPoint2016SP(ref String versionForRawResult)
        {
            // The label is called once per use, so the single-install and side-by-side paths each
            // query it separately.
            string version = QUADARIO.SystemTest.Utils.OfficeVersionUtils.GetOffice16IdVersion(); // version maybe 365 after 16.
            return ExtractPowerPointSP(version, 16, ref versionForRawResult);
        }

        /// <summary>
        /// Labels are "365 (2013)" for 15 and "365" or "365 (x)" for 16, where x is the label
        /// returned by GetOffice16IdVersion. Any other major number uses the _majorVersion field in
        /// the label. 365 is passed as the version code to GetOfficeSP and keeps the bitness
        /// branch.
        /// </summary>
        private string ExtractPowerPoint365SP(int majorVersion, ref string versionForRawResult)
        {
            // for 365.
            string versionStr;
            // The parameter decides between the 2013 and 2016 labels. Only the fallback label
            // reads the field instead.
            if (majorVersion == _mapFileVersionFromProgramId["reference2013"])
            {
                versionStr = "365 (2013)";
            }
            else if (majorVersion == _mapFileVersionFromProgramId["reference2016"])
            {
                // Called only for major 16. The returned text goes into the label as is.
                string version = QUADARIO.SystemTest.Utils.OfficeVersionUtils.GetOffice16IdVersion();
                // The label is shown bare when GetOffice16IdVersion itself returns "365", which
                // avoids "365 (365)".
                versionStr = (version == "365") ? "365" : string.Format("365 ({0})", version);
            }
            else
            {
                // Reached when 365 is reported for a major other than 15 or 16, for example 17,
                // whose label then reads "365 (17)" when the field holds 17.
                versionStr = "365 (" + _majorVersion + ")";
            }
            // Code 365 is above 12, so bitness is always detected, and the name gets "_x86" or
            // "_x64" before its SP suffix.
            return ExtractPowerPointSP(versionStr, 365, ref versionForRawResult);
        }
        
        /// <summary>
        /// Builds two strings at once. The return value is the display text, for example
        /// "PowerPoint 2010 SP1 64-bit". The ref argument gets "_x86"/"_x64" and then "_" plus the
        /// service pack, or "_SP0" when none is read. Starting from "PowerPoint14", a 64-bit
        /// install whose GetOfficeSP returns "SP1" yields "PowerPoint14_x64_SP1", which must equal
        /// a result name registered in CreateResultsList.
        /// </summary>
        private String ExtractPowerPointSP(String versionStr, int versionCode, ref String versionForRawResult)
        {
            // The display text starts as "PowerPoint " plus the label. The service pack and then
            // the bitness are added below, in that order.
            String powerPointVersionString = "PowerPoint "+ versionStr;
            String bitVersion = "";
            // It stays null when GetOfficeSP finds no service pack. That null selects the "_SP0"
            // branch below.
            String spVersion = null;

            // Only codes above 12 carry a bitness suffix and look up the service pack in the
            // matching registry view. 2007 (code 12) always reads the 32-bit view and stays
            // without the suffix, which keeps it in line with the PowerPoint12_SPn result names.
            if (versionCode > 12)
            {
                if (IsPowerPoint64Bit())
                {
                    // The leading space keeps the display text readable, for example "PowerPoint
                    // 2013 SP1" + " 64-bit".
                    bitVersion = " 64-bit";
                    versionForRawResult += "_x64";
                    // The 64-bit view is searched for the service pack of the 64-bit install.
                    spVersion = ExcelVersion.GetOfficeSP(versionCode, RegistryView.Registry64);
                }
                else
                {
                    bitVersion = " 32-bit";
                    versionForRawResult += "_x86";
                    // The 32-bit view matches the 32-bit install.
                    spVersion = ExcelVersion.GetOfficeSP(versionCode, RegistryView.Registry32);
                }
            }
            else
            {
                // A null service pack is not an error. It maps to "_SP0", the base release, and
                // adds nothing to the display text.
                spVersion = ExcelVersion.GetOfficeSP(versionCode, RegistryView.Registry32);
            }

            if (spVersion != null)
            {
                // The service-pack text is used as returned in both strings, so the result name
                // only matches a registered name when it reads like "SP1".
                powerPointVersionString += " " + spVersion;
                versionForRawResult += "_" + spVersion;
            }
            else
            {
                // The base release is named explicitly, so "PowerPoint16_x64" becomes
                // "PowerPoint16_x64_SP0", the only major-16 form that is registered.
                versionForRawResult += "_SP0";
            }
            // Bitness is added last, after the service pack. For code 12 it stays empty.
            powerPointVersionString += bitVersion;
            
            return powerPointVersionString;
        }
    }
}
