/*
 * Detects which Word versions are installed and turns that into a raw result id and variables for
 * a prerequisite test. Each constructor calls Init. Init reads the COM registration once to learn
 * the major version, registers the result ids with their field redefinitions, and then fills the
 * version lookup map. At run time GetValue calls FindWordVersions. That method counts the versions
 * from 9 to 18 that have an InstallRoot path and an existing WINWORD.EXE. It then reads one
 * version from the COM registration, or reads every found executable to build a side-by-side list.
 * The ExtractWord*SP helpers add bitness and service-pack suffixes to the raw id and build display
 * strings, which AppendSxSVersions joins; Reset must clear the per-run fields between runs.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.Utils;

    /// <summary>
    /// Test of version of Word
    /// </summary>
    public class WordVersion : Test
    {
        #region Version refererence program ID

        /// <summary>
        /// WordMinVersion
        /// </summary>
        private const int WordMinVersion = 9;

        /// <summary>
        /// WordMaxVersion
        /// </summary>
        private const int WordMaxVersion = 18;

        /// <summary>
        /// _mapFileVersionFromProgramId
        /// </summary>
        private readonly Dictionary<string, int> _mapFileVersionFromProgramId = new Dictionary<string, int>();

        #endregion

        #region Reference member variable

        /// <summary>
        /// _majorVersion
        /// </summary>
        private int _majorVersion;

        /// <summary>
        /// _buildVersion
        /// </summary>
        private int _buildVersion;

        /// <summary>
        /// _applicationPathList
        /// </summary>
        private readonly List<string> _applicationPathList = new List<string>();

        /// <summary>
        /// _sxsInstallationCount
        /// </summary>
        private int _sxsInstallationCount;

        /// <summary>
        /// _majorVersionMock
        /// </summary>
        private int _majorVersionMock;

        /// <summary>
        /// _rawResult
        /// </summary>
        private string _rawResult = "";

        /// <summary>
        /// _sxsDetectedVersion
        /// </summary>
        private string _sxsDetectedVersion = "";

        /// <summary>
        /// _sxsDetectedVersionRedefine
        /// </summary>
        private string _sxsDetectedVersionRedefine = "";
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of mock
        /// </summary>
        /// <param name="majorVersion"> major version </param>
        public WordVersion(int majorVersion)
        {
            // The mock value is stored before Init runs because CreateResultsList copies it into
            // the two Office 365 version redefinitions. Any nonzero value replaces the detected
            // major version there; for example, new WordVersion(16) makes both carry "16".
            _majorVersionMock = majorVersion;
            this.Init();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public WordVersion()
        {
            // _majorVersionMock stays 0 here, so the Office 365 redefinitions take whatever
            // _majorVersion the registration lookup in Init found.
            this.Init();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Init()
        {
            // basic information.
            _title = Messages.TESTMSG_DC_TITLE_TEST_136;
            _groupId = "#group.prerequisites.software";
            _testId = "136";
            _defaultDescription = null;
            _defaultRecommendation = Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_136;
            _groupName = "Prerequisites";
            // This must run before CreateResultsList, because the Office 365 redefinitions read
            // _majorVersion as a string when they are built and never re-read it. A failure here
            // is only logged, so the test is still created.
            // Anything it appends to _rawResult is discarded when GetValue resets it to "Word".
            try
            {
                this.FindWordVersion_SingleInstall();
            }
            catch (Exception error)
            {
                // Only the message is logged here, without the stack trace. If the lookup fails
                // before _majorVersion is assigned, the field stays 0, and both Office 365 version
                // redefinitions are then built with "0" unless a mock value was given.
                Logger.Error("WordVersion.Init(): error execption message = " + error.Message);
            }
            // CreateResultsList does not read _mapFileVersionFromProgramId, so it can run before
            // the map exists.
            CreateResultsList();
            // Init is public, but it can only run once per instance: a second call would re-add
            // existing keys, and Dictionary.Add throws ArgumentException on a duplicate key.
            CreateMap_ProgramId_FileVersion();
        }

        /// <summary>
        /// Create list of results
        /// </summary>
        private void CreateResultsList()
        {
            // Each block pairs a TestResult, whose first argument is the raw id that GetValue
            // writes to RawValue, with five redefinitions under the same result code. The five set
            // word.version, word.sub_version, word.SP, word.patch and word.bit. Every Word outcome
            // in this list has Pass status, including this not-installed one; only the retrieval
            // error below uses Error.
            AddTestResult(new TestResult("WordNotInstalled", Constants.TR_136_WORD_NOT_INSTALLED, 
                TestStatus.Pass, Messages.TESTMSG_RUN_DESCRIPTION_TO_136_WORD_NOT_INSTALLED));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_NOT_INSTALLED, "redef.word.notInstall.version", "word.version", "not_install"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_NOT_INSTALLED, "redef.word.notInstall.sub_version", "word.sub_version", "not_install"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_NOT_INSTALLED, "redef.word.notInstall.sp", "word.SP", "not_install"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_NOT_INSTALLED, "redef.word.notInstall.patch", "word.patch", "not_install"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_NOT_INSTALLED, "redef.word.notInstall.bit", "word.bit", "not_install"));
            
            // The ids WordOld9, WordOld10 and WordOld11 come from FindWordVersions appending "Old"
            // plus the major version when it is 11 or lower; for example, major 10 gives
            // "WordOld10".
            AddTestResult(new TestResult("WordOld9", Constants.TR_136_WORD_OLDER_9,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_9, "redef.word.old9.version", "word.version", "9"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_9, "redef.word.old9.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_9, "redef.word.old9.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_9, "redef.word.old9.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_9, "redef.word.old9.bit", "word.bit", "32"));

            AddTestResult(new TestResult("WordOld10", Constants.TR_136_WORD_OLDER_10,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_10, "redef.word.old10.version", "word.version", "10"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_10, "redef.word.old10.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_10, "redef.word.old10.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_10, "redef.word.old10.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_OLDER_10, "redef.word.old10.bit", "word.bit", "32"));

            AddTestResult(new TestResult("WordOld11", Constants.TR_136_WORD_2003,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2003, "redef.word.old11.version", "word.version", "11"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2003, "redef.word.old11.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2003, "redef.word.old11.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2003, "redef.word.old11.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2003, "redef.word.old11.bit", "word.bit", "32"));

            // The Word 12 ids carry no bit segment because ExtractWordSP adds _x86 or _x64 only
            // for version codes above 12. That is why word.bit is fixed to "32" for all four
            // service-pack blocks.
            AddTestResult(new TestResult("Word12_SP0", Constants.TR_136_WORD_2007,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007, "redef.word.2007.version", "word.version", "12"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007, "redef.word.2007.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007, "redef.word.2007.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007, "redef.word.2007.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007, "redef.word.2007.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word12_SP1", Constants.TR_136_WORD_2007_SP1,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            // The service-pack blocks reuse the same redefinition ids and are told apart by their
            // result code; only the word.SP value changes from block to block.
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP1, "redef.word.2007.version", "word.version", "12"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP1, "redef.word.2007.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP1, "redef.word.2007.sp", "word.SP", "1"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP1, "redef.word.2007.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP1, "redef.word.2007.bit", "word.bit", "32"));
            
            AddTestResult(new TestResult("Word12_SP2", Constants.TR_136_WORD_2007_SP2,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP2, "redef.word.2007.version", "word.version", "12"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP2, "redef.word.2007.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP2, "redef.word.2007.sp", "word.SP", "2"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP2, "redef.word.2007.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP2, "redef.word.2007.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word12_SP3", Constants.TR_136_WORD_2007_SP3,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP3, "redef.word.2007.version", "word.version", "12"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP3, "redef.word.2007.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP3, "redef.word.2007.sp", "word.SP", "3"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP3, "redef.word.2007.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2007_SP3, "redef.word.2007.bit", "word.bit", "32"));

            // The 2010 ids are built as "Word14" plus "_x86" or "_x64" plus an SP suffix; for
            // example, a 32-bit install with no service pack found gives "Word14_x86_SP0".
            AddTestResult(new TestResult("Word14_x86_SP0", Constants.TR_136_WORD_2010_X86,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86, "redef.word.2010.version", "word.version", "14"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86, "redef.word.2010.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86, "redef.word.2010.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86, "redef.word.2010.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86, "redef.word.2010.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word14_x86_SP1", Constants.TR_136_WORD_2010_X86_SP1,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP1, "redef.word.2010.version", "word.version", "14"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP1, "redef.word.2010.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP1, "redef.word.2010.sp", "word.SP", "1"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP1, "redef.word.2010.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP1, "redef.word.2010.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word14_x86_SP2", Constants.TR_136_WORD_2010_X86_SP2,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP2, "redef.word.2010.version", "word.version", "14"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP2, "redef.word.2010.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP2, "redef.word.2010.sp", "word.SP", "2"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP2, "redef.word.2010.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X86_SP2, "redef.word.2010.bit", "word.bit", "32"));

            // The 64-bit variants differ from the x86 ones only in the raw id segment and in
            // word.bit being "64".
            AddTestResult(new TestResult("Word14_x64_SP0", Constants.TR_136_WORD_2010_X64,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64, "redef.word.2010.version", "word.version", "14"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64, "redef.word.2010.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64, "redef.word.2010.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64, "redef.word.2010.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64, "redef.word.2010.bit", "word.bit", "64"));

            AddTestResult(new TestResult("Word14_x64_SP1", Constants.TR_136_WORD_2010_X64_SP1,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP1, "redef.word.2010.version", "word.version", "14"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP1, "redef.word.2010.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP1, "redef.word.2010.sp", "word.SP", "1"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP1, "redef.word.2010.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP1, "redef.word.2010.bit", "word.bit", "64"));

            AddTestResult(new TestResult("Word14_x64_SP2", Constants.TR_136_WORD_2010_X64_SP2,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP2, "redef.word.2010.version", "word.version", "14"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP2, "redef.word.2010.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP2, "redef.word.2010.sp", "word.SP", "2"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP2, "redef.word.2010.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2010_X64_SP2, "redef.word.2010.bit", "word.bit", "64"));

            // For major 15, only the SP0 and SP1 ids are registered, for each bitness.
            AddTestResult(new TestResult("Word15_x86_SP0", Constants.TR_136_WORD_2013_X86,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86, "redef.word.2013.version", "word.version", "15"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86, "redef.word.2013.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86, "redef.word.2013.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86, "redef.word.2013.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86, "redef.word.2013.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word15_x86_SP1", Constants.TR_136_WORD_2013_X86_SP1,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86_SP1, "redef.word.2013.version", "word.version", "15"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86_SP1, "redef.word.2013.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86_SP1, "redef.word.2013.sp", "word.SP", "1"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86_SP1, "redef.word.2013.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X86_SP1, "redef.word.2013.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word15_x64_SP0", Constants.TR_136_WORD_2013_X64,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64, "redef.word.2013.version", "word.version", "15"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64, "redef.word.2013.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64, "redef.word.2013.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64, "redef.word.2013.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64, "redef.word.2013.bit", "word.bit", "64"));

            AddTestResult(new TestResult("Word15_x64_SP1", Constants.TR_136_WORD_2013_X64_SP1,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64_SP1, "redef.word.2013.version", "word.version", "15"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64_SP1, "redef.word.2013.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64_SP1, "redef.word.2013.sp", "word.SP", "1"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64_SP1, "redef.word.2013.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2013_X64_SP1, "redef.word.2013.bit", "word.bit", "64"));

            // For major 16, only the SP0 id is registered for each bitness, so the raw value
            // matches here only when ExtractWordSP finds no service pack.
            AddTestResult(new TestResult("Word16_x86_SP0", Constants.TR_136_WORD_2016_X86,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X86, "redef.word.2016.version", "word.version", "16"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X86, "redef.word.2016.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X86, "redef.word.2016.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X86, "redef.word.2016.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X86, "redef.word.2016.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word16_x64_SP0", Constants.TR_136_WORD_2016_X64,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X64, "redef.word.2016.version", "word.version", "16"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X64, "redef.word.2016.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X64, "redef.word.2016.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X64, "redef.word.2016.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2016_X64, "redef.word.2016.bit", "word.bit", "64"));

            // The Office 365 ids arise when FindWordVersions replaces _rawResult with "Word365"
            // before ExtractWord365SP appends the bitness and SP suffixes. These blocks reuse the
            // redef.word.2013 ids under their own result codes and set word.sub_version to "365".
            AddTestResult(new TestResult("Word365_x86_SP0", Constants.TR_136_WORD_VER_365_X86,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            // This string is fixed when the list is built. Reset zeroing _majorVersion later does
            // not change it, and neither does a different major version found at run time.
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X86, "redef.word.2013.version", "word.version", 
                _majorVersionMock == 0 ? _majorVersion.ToString() : _majorVersionMock.ToString()));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X86, "redef.word.2013.sub_version", "word.sub_version", "365"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X86, "redef.word.2013.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X86, "redef.word.2013.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X86, "redef.word.2013.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word365_x64_SP0", Constants.TR_136_WORD_VER_365_X64,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X64, "redef.word.2013.version", "word.version",
                _majorVersionMock == 0 ? _majorVersion.ToString() : _majorVersionMock.ToString()));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X64, "redef.word.2013.sub_version", "word.sub_version", "365"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X64, "redef.word.2013.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X64, "redef.word.2013.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_VER_365_X64, "redef.word.2013.bit", "word.bit", "64"));

            // GetValue sets "WordSxS" as a literal whenever more than one registry version was
            // counted. The actual list of versions travels in the detectedVersions and sxs
            // variables rather than in these redefinitions.
            AddTestResult(new TestResult("WordSxS", Constants.TR_136_WORD_MULTI_VERSION,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_MULTI_VERSION, "redef.word.multi.version", "word.version", "sxs"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_MULTI_VERSION, "redef.word.multi.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_MULTI_VERSION, "redef.word.multi.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_MULTI_VERSION, "redef.word.multi.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_MULTI_VERSION, "redef.word.multi.bit", "word.bit", ""));

            // The ids Word17_32, Word17_64, Word18_32 and Word18_64 come from the last branch of
            // the single-install case, which applies to majors above 15 other than 16 when Office
            // 365 is not detected. These ids carry no SP segment.
            AddTestResult(new TestResult("Word17_32", Constants.TR_136_WORD_2019_X86,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X86, "redef.word.17.version", "word.version", "17"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X86, "redef.word.17.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X86, "redef.word.17.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X86, "redef.word.17.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X86, "redef.word.17.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word18_32", Constants.TR_136_WORD_2021_X86,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X86, "redef.word.18.version", "word.version", "18"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X86, "redef.word.18.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X86, "redef.word.18.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X86, "redef.word.18.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X86, "redef.word.18.bit", "word.bit", "32"));

            AddTestResult(new TestResult("Word17_64", Constants.TR_136_WORD_2019_X64,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X64, "redef.word.17.version", "word.version", "17"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X64, "redef.word.17.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X64, "redef.word.17.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X64, "redef.word.17.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2019_X64, "redef.word.17.bit", "word.bit", "64"));

            AddTestResult(new TestResult("Word18_64", Constants.TR_136_WORD_2021_X64,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X64, "redef.word.18.version", "word.version", "18"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X64, "redef.word.18.sub_version", "word.sub_version", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X64, "redef.word.18.sp", "word.SP", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X64, "redef.word.18.patch", "word.patch", ""));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_2021_X64, "redef.word.18.bit", "word.bit", "64"));

            // WordUnknown is produced when the COM registration chain does not lead to a path
            // containing ".exe". In that case FindWordVersion_SingleInstall appends "Unknown" to
            // the leading "Word".
            AddTestResult(new TestResult("WordUnknown", Constants.TR_136_WORD_UNKNOWN,
                TestStatus.Pass, Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_136));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNKNOWN, "redef.word.unknown.version", "word.version", "unknown"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNKNOWN, "redef.word.unknown.sub_version", "word.sub_version", "unknown"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNKNOWN, "redef.word.unknown.sp", "word.SP", "unknown"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNKNOWN, "redef.word.unknown.patch", "word.patch", "unknown"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNKNOWN, "redef.word.unknown.bit", "word.bit", "unknown"));

            // This is the only result with Error status; GetValue selects it when any exception
            // escapes the detection.
            AddTestResult(new TestResult("unableToRetrieveDataError", Constants.TR_ERROR_UNABLE_TO_RETRIEVE_DATA,
                TestStatus.Error, Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNABLE_TO_RETRIEVE_DATA, "redef.word.unabletoretrievedata.version", 
                "word.version", "unabletoretrievedata"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNABLE_TO_RETRIEVE_DATA, "redef.word.unabletoretrievedata.sub_version", 
                "word.sub_version", "unabletoretrievedata"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNABLE_TO_RETRIEVE_DATA, "redef.word.unabletoretrievedata.sp", 
                "word.SP", "unabletoretrievedata"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNABLE_TO_RETRIEVE_DATA, "redef.word.unabletoretrievedata.patch", 
                "word.patch", "unabletoretrievedata"));
            AddGlobalResult(new ReDefineResult(
                Constants.TR_136_WORD_UNABLE_TO_RETRIEVE_DATA, "redef.word.unabletoretrievedata.bit", 
                "word.bit", "unabletoretrievedata"));
        }

        #endregion

        #region Override basic method

        /// <summary>
        /// GetVale function
        /// </summary>
        protected override void GetValue()
        {
            // Every raw id starts with "Word", so the detection only appends to this seed or
            // replaces it with a full id. This also discards anything Init appended during
            // construction.
            _rawResult = "Word";
            try
            { 
                // GetValue does not clear the count, the path list or the detected-version strings
                // itself. If Reset has not run since the last call, the new findings add to the
                // old ones.
                this.FindWordVersions();
                // The count is the number of registry versions from 9 to 18 that have an existing
                // WINWORD.EXE. It is not the number of COM registrations.
                if (_sxsInstallationCount > 1) // found multi sxs installation, then return several versions
                {
                    RawValue = "WordSxS";
                    // detectedVersions holds the display strings joined by AppendSxSVersions, for
                    // example "Word 2010 32-bit, Word XP".
                    SetVariable("detectedVersions", _sxsDetectedVersion);
                    // sxs holds the short labels such as "2010, XP", which only the side-by-side
                    // scan builds for every version it recognises.
                    SetVariable("sxs", _sxsDetectedVersionRedefine);
                }
                else if (_sxsInstallationCount == 1)
                {
                    // With exactly one version found, the raw id is whatever FindWordVersions
                    // built from the COM registration, such as "Word14_x64_SP0".
                    RawValue = _rawResult;
                    SetVariable("detectedVersions", _sxsDetectedVersion);
                }
                else
                {
                    // A zero count always maps to the not-installed result, whatever
                    // FindWordVersions appended.
                    RawValue = "WordNotInstalled";
                }
            }
            catch (Exception error)
            {
                Logger.Error("WordVersion.GetValue(): error execption message = " + error.Message);
                Logger.Trace("WordVersion.GetValue(): exeption stack trace: " + error.StackTrace);
                // This catches failures from registry reads, File.Exists, int.Parse of file
                // versions and the Office helper calls alike, so any one of them turns the run
                // into the retrieval-error result.
                RawValue = "unableToRetrieveDataError";// catch exception and change to unable to retrieve data
            }
        }

        /// <summary>
        /// Reset the test
        /// </summary>
        public override void Reset()
        {
            // The base state is reset first, then the per-run fields. The map, the mock value and
            // the registered results are built once in Init and stay untouched here.
            base.Reset();
            _rawResult = "";
            _sxsDetectedVersion = "";
            _sxsDetectedVersionRedefine = "";
            // After this, a run whose COM lookup fails leaves _majorVersion at 0, so the
            // single-install branch appends nothing past "WordUnknown".
            _majorVersion = 0;
            _buildVersion = 0;
            _sxsInstallationCount = 0;
            // The side-by-side scan reads every path in this list. Without clearing it,
            // executables from an earlier run would be read again and listed twice.
            _applicationPathList.Clear();
        }
        #endregion

        ///
        /// Private method region
        /// 
        #region Private method

        /// <summary>
        /// Create map for ProgramId and its major version
        /// </summary>
        private void CreateMap_ProgramId_FileVersion()
        {
            // Only the seven major-version keys are read, in FindWordVersions,
            // FindWordVersion_SideBySideInstall and ExtractWord365SP. Indexing a key that is not
            // present would throw KeyNotFoundException.
            _mapFileVersionFromProgramId.Add("reference2000", 9);
            _mapFileVersionFromProgramId.Add("referenceXP", 10);
            _mapFileVersionFromProgramId.Add("reference2003", 11);
            _mapFileVersionFromProgramId.Add("reference2007", 12);
            _mapFileVersionFromProgramId.Add("reference2010", 14);
            _mapFileVersionFromProgramId.Add("reference2013", 15);
            _mapFileVersionFromProgramId.Add("reference2016", 16);


            // These build numbers share the dictionary with the major versions under separate
            // keys; because Add rejects duplicates, each label must stay unique.
            _mapFileVersionFromProgramId.Add("reference2007SP0", 4518);
            _mapFileVersionFromProgramId.Add("reference2007SP1", 6211);
            _mapFileVersionFromProgramId.Add("reference2007SP2", 6425);
            _mapFileVersionFromProgramId.Add("reference2007SP3", 6612);

            _mapFileVersionFromProgramId.Add("reference2010SP0", 4762);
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
        /// IsWord64-Bit
        /// </summary>
        /// <returns>bool</returns>
        private bool IsWord64Bit()
        {
            // Bitness is decided by the shared Office helper from the WINWORD.EXE image name, not
            // from the registry view in which the version was found.
            return ExcelVersion.IsOffice64Bit("WINWORD.EXE");
        }

        /// <summary>
        /// Find Word version according to installation
        /// </summary>
        private void FindWordVersions()
        {
            // WordMinVersion and WordMaxVersion bound the probe to the ten key numbers from 9 to
            // 18, including ones that have no reference entry in the map.
            for (int version = WordMinVersion; version <= WordMaxVersion; version++)
            {
                bool found = false;
                // The 32-bit view is tried first.
                if (IsSpecificWordVersionInstalled(version, RegistryView.Registry32))
                {
                    _sxsInstallationCount++;
                    found = true;
                }
                // The 64-bit view is read only when the 32-bit view did not match. So each version
                // number adds at most one to the count and at most one path to
                // _applicationPathList, even if both views register it.
                if (!found && IsSpecificWordVersionInstalled(version, RegistryView.Registry64))
                {
                    _sxsInstallationCount++;
                }
            }
            // The cases split on how many versions were found: none, one, or more than one.
            switch (_sxsInstallationCount)
            {
                case 0:
                    // GetValue sets "WordNotInstalled" itself when the count is 0, so this append
                    // only keeps _rawResult consistent with that id.
                    _rawResult += "NotInstalled";
                    // Not installed by default
                    break;
                case 1:// single installation of word and with one specific version
                    // The single-install case reads the version from the executable named in the
                    // COM registration. It does not use the path found by the registry scan, so
                    // the two sources can point at different installs.
                    this.FindWordVersion_SingleInstall();
                    // Major version greater than the reference 2003
                    if (_majorVersion > 0)
                    {
                        // Majors above 11 are appended as digits, otherwise "Old" is added first;
                        // for example, 14 gives "Word14", 11 gives "WordOld11" and 9 gives
                        // "WordOld9".
                        if (_majorVersion > _mapFileVersionFromProgramId["reference2003"])
                        {
                            _rawResult += _majorVersion.ToString();
                        }
                        else
                        {
                            _rawResult += "Old" + _majorVersion;
                        }

                        // equal to word 2000
                        if (_majorVersion == _mapFileVersionFromProgramId["reference2000"])
                        {
                            // For 2000, XP and 2003 the raw id is already complete, so only the
                            // display list and the short label list are extended.
                            AppendSxSVersions("Word 2000");
                            _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2000" : ", 2000";
                        }
                        // equal to word xp
                        else if (_majorVersion == _mapFileVersionFromProgramId["referenceXP"])
                        {
                            AppendSxSVersions("Word XP");
                            _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "XP" : ", XP";
                        }
                        // equal to word 2003
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2003"])
                        {
                            AppendSxSVersions("Word 2003");
                            _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2003" : ", 2003";
                        }
                        // equal to word 2007
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2007"])
                        {
                            // _rawResult is passed by reference so that the SP suffix lands on the
                            // id; for example, "Word12" becomes "Word12_SP0" when no service pack
                            // is found.
                            string wordVersionString = ExtractWord2007SP(ref _rawResult);
                            AppendSxSVersions(wordVersionString);
                        }
                        // equal to word 2010
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2010"])
                        {
                            // Major 14 adds a bitness segment as well, giving ids such as
                            // "Word14_x86_SP0".
                            string wordVersionString = ExtractWord2010SP(ref _rawResult);
                            AppendSxSVersions(wordVersionString);
                        }
                        else if (OfficeVersionUtils.IsOffice365Installed()) // Office365
                        {
                            // The id is replaced rather than extended, which drops the "Word15" or
                            // "Word16" appended above; ExtractWord365SP then gives ids such as
                            // "Word365_x64_SP0".
                            _rawResult = "Word365";
                            string wordVersionString;
                            wordVersionString = ExtractWord365SP(_majorVersion, ref _rawResult);
                            AppendSxSVersions(wordVersionString);
                        }
                        // equal to word 2013
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2013"])
                        {
                            // This is reached only when Office 365 is not detected, producing ids
                            // such as "Word15_x86_SP1".
                            string wordVersionString = ExtractWord2013SP(ref _rawResult);
                            AppendSxSVersions(wordVersionString);
                        }
                        else if (_majorVersion == _mapFileVersionFromProgramId["reference2016"])
                        {
                            // ExtractWord2016SP uses a display string from the Office helper but
                            // still appends the usual bitness and SP suffixes to the id.
                            string wordVersionString = ExtractWord2016SP(ref _rawResult);
                            AppendSxSVersions(wordVersionString);
                        }
                        else if (_majorVersion > _mapFileVersionFromProgramId["reference2013"])
                        {
                            // Majors above 15 other than 16 replace the id completely; for
                            // example, 17 on a 64-bit install gives "Word17_64" and the display
                            // "Word 17 64-bit", with no service-pack lookup.
                            if (IsWord64Bit())
                            {
                                _rawResult = "Word" + _majorVersion + "_64";
                                this.AppendSxSVersions("Word " + _majorVersion + " 64-bit");
                            }
                            else
                            {
                                _rawResult = "Word" + _majorVersion + "_32";
                                this.AppendSxSVersions("Word " + _majorVersion + " 32-bit");
                            }
                        }
                    }
                    break;
                // multiple versions found
                default: 
                    // GetValue sets "WordSxS" itself when the count exceeds 1, so this append does
                    // not decide the raw value.
                    _rawResult += "SxS";
                    // The side-by-side scan reads the executables collected by
                    // IsSpecificWordVersionInstalled, not the COM registration.
                    FindWordVersion_SideBySideInstall();  
                    break;
            }
        }

        /// <summary>
        /// Find specific version of Word interpreter according to the version number of Word
        /// </summary>
        /// <param name="version">version number: 9,10,11,12,14,15</param>
        /// <param name="viewType">View of 32-bit or 64-bit</param>
        /// <returns>True: found the specific version of Word interpreter False: not found</returns>
        private bool IsSpecificWordVersionInstalled(int version, RegistryView viewType)
        {
            // For example, version 12 probes a key ending in "Office\12.0\Word\InstallRoot\" under
            // the local machine hive.
            string subKeyPath = @"SOFTWARE\\Microsoft\\Office\\" + version + @".0\Word\InstallRoot\";
            // The registry view passed in picks the 32-bit or 64-bit branch of the hive; a missing
            // or empty Path value means the version is not counted.
            string installFilePath = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, subKeyPath, "Path", viewType);
            if (string.IsNullOrEmpty(installFilePath))
            {
                return false;
            }
            // The Path value is joined to the file name with no separator added, so only a value
            // that already ends in a separator can produce a path that exists.
            string wordInterpreterPath = installFilePath + "WINWORD.EXE";
            // A registry entry whose executable is absent, for example one left after an
            // uninstall, is not counted.
            if (!File.Exists(wordInterpreterPath)) 
            {
                return false;
            }
            // The list grows in loop order, from lower version numbers to higher ones, and
            // FindWordVersion_SideBySideInstall reads it in that order.
            _applicationPathList.Add(wordInterpreterPath);             
            return true;
        }

        /// <summary>
        /// Find Word version on single version of Word installation
        /// </summary>
        private void FindWordVersion_SingleInstall()
        {
            // The chain runs in three steps: the default value of Word.Application\CurVer names
            // the current ProgID, that ProgID's CLSID subkey gives a class id, and the class id's
            // LocalServer32 default value gives the server command line.
            string wordClsid = RegistryKeyUtils.GetRegistryValue(RegistryHive.ClassesRoot, @"Word.Application\\CurVer\\", "", RegistryView.Default);
            string clsid = null;
            string wordPath = null;
            // Each lookup runs only if the previous one returned a value, so a break anywhere in
            // the chain leaves wordPath null and leads to the Unknown branch.
            if (wordClsid != null)
            {
                clsid = RegistryKeyUtils.GetRegistryValue(RegistryHive.ClassesRoot, wordClsid + @"\CLSID\", "", RegistryView.Default);
            }
            if (clsid != null)
            {
                wordPath = RegistryKeyUtils.GetRegistryValue(RegistryHive.ClassesRoot, @"CLSID\\" + clsid + @"\LocalServer32\", "", RegistryView.Default);
            }
            // The ".exe" test is case-insensitive because it runs on a lowercased copy; a command
            // line without it is treated as unknown.
            if (wordPath != null && wordPath.ToLower().Contains(".exe"))
            {
                int exePos = wordPath.ToLower().IndexOf(".exe", StringComparison.Ordinal);
                // This strips a leading quote and everything after ".exe". For example, a quoted
                // command line ending in WINWORD.EXE" /Automation keeps just the path, because
                // Substring(1, exePos + 3) ends on the final "e". An unquoted one is cut with
                // Substring(0, exePos + 4).
                wordPath = wordPath.StartsWith(@"""") ? wordPath.Substring(1, exePos + 3) : wordPath.Substring(0, exePos + 4);
                // int.Parse throws if the helper returns null or non-numeric text. The exception
                // reaches Init's handler during construction or GetValue's handler at run time.
                _majorVersion = int.Parse(ExcelVersion.GetFileMajorVersion(wordPath));
                _buildVersion = int.Parse(ExcelVersion.GetFileBuildVersion(wordPath));      
            }
            else
            {
                // _majorVersion is left as it was, so after Reset the raw id stays "WordUnknown".
                _rawResult += "Unknown";
            }
        }

        /// <summary>
        /// Find Word version on side-by-side installation
        /// </summary>
        private void FindWordVersion_SideBySideInstall()
        {
            // major version of each installed Word interpreter
            var wordMajorVersions = _applicationPathList.Select(filePath => 
                new { filePath, majorVersion = int.Parse(ExcelVersion.GetFileMajorVersion(filePath)) }) 
                .Select(a => new { a, buildVersion = int.Parse(ExcelVersion.GetFileBuildVersion(a.filePath)) })
                .Select(a => a.a.majorVersion);
            // The query is lazy, so each file version is read and parsed here during the loop. The
            // build version is parsed and then discarded, but a parse failure there still throws.
            foreach (int majorVersion in wordMajorVersions)
            {
                // The checks run in a fixed order: 2000, XP, 2003, 2007, 2010, then Office 365,
                // then 2013 and 2016. The majorVersion > 0 guard keeps a zero file version out of
                // every branch.
                if (majorVersion > 0 && majorVersion == _mapFileVersionFromProgramId["reference2000"])
                {
                    AppendSxSVersions("Word 2000");
                    _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2000" : ", 2000";
                }
                else if (majorVersion > 0 && majorVersion == _mapFileVersionFromProgramId["referenceXP"])
                {
                    AppendSxSVersions("Word XP");
                    _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "XP" : ", XP";
                }
                else if (majorVersion > 0 && majorVersion == _mapFileVersionFromProgramId["reference2003"])
                {
                    AppendSxSVersions("Word 2003");
                    _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2003" : ", 2003";
                }
                else if (majorVersion > 0 && majorVersion == _mapFileVersionFromProgramId["reference2007"])
                {
                    string temp = "";
                    // A local temp takes the raw suffix so that _rawResult, which GetValue ignores
                    // for side-by-side runs, is not changed. The service pack is looked up by
                    // version code, not from this executable's path.
                    string wordVersionString = ExtractWord2007SP(ref temp);
                    AppendSxSVersions(wordVersionString);
                    _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2007" : ", 2007";
                }
                else if (majorVersion > 0 && majorVersion == _mapFileVersionFromProgramId["reference2010"])
                {
                    string temp = "";
                    string wordVersionString = ExtractWord2010SP(ref temp);
                    AppendSxSVersions(wordVersionString);
                    // Short labels are comma-joined the same way AppendSxSVersions joins display
                    // strings; for example, finding 2003 and then 2010 gives "2003, 2010".
                    _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2010" : ", 2010";
                }
                else if (majorVersion > 0 && OfficeVersionUtils.IsOffice365Installed()) // Office365
                {
                    string temp = "";
                    // The loop variable is passed so that the 2013 and 2016 checks inside
                    // ExtractWord365SP test this executable's major version.
                    string wordVersionString = ExtractWord365SP(majorVersion, ref temp);
                    AppendSxSVersions(wordVersionString);
                    _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "365" : ", 365";
                }
                else if (majorVersion > 0 && majorVersion == _mapFileVersionFromProgramId["reference2013"])
                {
                    string temp = "";
                    string wordVersionString = ExtractWord2013SP(ref temp);
                    AppendSxSVersions(wordVersionString);
                    _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2013" : ", 2013";
                }
                else if (majorVersion > 0 && majorVersion == _mapFileVersionFromProgramId["reference2016"])
                {
                    string temp = "";
                    string wordVersionString = ExtractWord2016SP(ref temp);
                    AppendSxSVersions(wordVersionString);
                    _sxsDetectedVersionRedefine += ExcelVersion.IsEmptyOrWhiteSpace(_sxsDetectedVersionRedefine) ? "2016" : ", 2016";
                }
            }
        }

        /// <summary>
        /// Appended version to _sxsDetectedVersion
        /// </summary>
        /// <param name="appendedVersion">appended version in string</param>
        private void AppendSxSVersions(string appendedVersion)
        {
            // The first entry is stored alone and later ones follow a comma and space; for
            // example, "Word XP" then "Word 2010 32-bit" gives "Word XP, Word 2010 32-bit".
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
        /// Extract the version and sp and return sp
        /// </summary>
        /// <param name="versionForRawResult">reference for raw result</param>
        /// <returns>generated version string</returns>
        private string ExtractWord2007SP(ref string versionForRawResult)
        {
            // Version code 12 keeps ExtractWordSP on its no-bitness path, so the display reads
            // "Word 2007" plus any service pack.
            return ExtractWordSP("2007", 12, ref versionForRawResult);
        }

        /// <summary>
        /// Extract the version and sp and return sp
        /// </summary>
        /// <param name="versionForRawResult">reference for raw result</param>
        /// <returns>generated version string</returns>
        private string ExtractWord2010SP(ref string versionForRawResult)
        {
            // Version code 14 is above 12, so the display gains " 32-bit" or " 64-bit" and the raw
            // id gains "_x86" or "_x64".
            return ExtractWordSP("2010", 14, ref versionForRawResult);
        }

        /// <summary>
        /// Extract the version and sp and return sp
        /// </summary>
        /// <param name="versionForRawResult">reference for raw result</param>
        /// <returns>generated version string</returns>
        private string ExtractWord2013SP(ref string versionForRawResult)
        {
            // Version code 15 follows the same bitness path as 2010.
            return ExtractWordSP("2013", 15, ref versionForRawResult);
        }

        /// <summary>
        /// Extract the version and sp and return sp
        /// </summary>
        /// <param name="versionForRawResult">reference for raw result</param>
        /// <returns>generated version string</returns>
        private string ExtractWord2016SP(ref string versionForRawResult)
        {
            // The display text comes from the Office helper instead of a fixed year, while code 16
            // selects the service-pack lookup and bitness handling.
            string version = OfficeVersionUtils.GetOffice16IdVersion();
            return ExtractWordSP(version, 16, ref versionForRawResult);
        }

        /// <summary>
        /// Extract the version and sp and return sp
        /// </summary>
        /// <param name="majorVersion">office majorversion</param>
        /// <param name="versionForRawResult">reference for raw result</param>
        /// <returns>generated version string</returns>
        private string ExtractWord365SP(int majorVersion, ref string versionForRawResult)
        {
            string version;
            // The major version is tested against the map, so 15 is labelled "365 (2013)".
            if (majorVersion == _mapFileVersionFromProgramId["reference2013"])
            {
                version = "365 (2013)";
            }
            else if (majorVersion == _mapFileVersionFromProgramId["reference2016"])
            {
                version = OfficeVersionUtils.GetOffice16IdVersion();
                // A helper result of "365" is kept as it is; any other text is wrapped, so "2019"
                // becomes "365 (2019)".
                version = version == "365" ? version : string.Format("365 ({0})", version);            
            }
            else
            {
                // Other majors are labelled from the _majorVersion field, not the parameter; for
                // example, a field value of 17 gives "365 (17)".
                version = "365 (" + _majorVersion + ")" ;
            }
            // Code 365 is above 12, so the result gets a bitness segment, and the service-pack
            // lookup is asked for code 365.
            return ExtractWordSP(version, 365, ref versionForRawResult);
        }

        /// <summary>
        /// Extract the version and sp, return version string to log in result, 
        /// return sp to raw result for possible server upload
        /// </summary>
        /// <param name="versionStr">version string</param>
        /// <param name="versionCode">major version code</param>
        /// <param name="versionForRawResult">reference for raw result</param>
        /// <returns>generated version string</returns>
        private string ExtractWordSP(string versionStr, int versionCode, ref string versionForRawResult)
        {
            // The display string starts as "Word " plus the version text, and the raw id is
            // extended in parallel through the ref parameter.
            string wordVersionString = "Word " + versionStr;
            string bitIdentifier = "";
            string sp = null;
            // Codes above 12 pick the registry view and the bit label from IsWord64Bit. That makes
            // the service-pack lookup and the "_x64" or "_x86" id segment agree with each other.
            if (versionCode > 12)
            {
                if (IsWord64Bit())
                {
                    bitIdentifier = " 64-bit";
                    versionForRawResult += "_x64";
                    sp = ExcelVersion.GetOfficeSP(versionCode, RegistryView.Registry64);
                }
                else
                {
                    bitIdentifier = " 32-bit";
                    versionForRawResult += "_x86";
                    sp = ExcelVersion.GetOfficeSP(versionCode, RegistryView.Registry32);
                }
            }
            else // 2007 and earlier are the same
            {
                // Codes 12 and below always read the 32-bit view and add no bit label, matching
                // the Word12 ids, which carry no bitness.
                sp = ExcelVersion.GetOfficeSP(versionCode, RegistryView.Registry32);
            }

            // A found service pack is appended to both strings. When none is found, the id gets
            // "_SP0" and the display gets nothing, so both 2010 SP0 and an unpatched 2013 read
            // without an SP.
            if (sp != null)
            {
                wordVersionString = wordVersionString + " " + sp;
                versionForRawResult = versionForRawResult + "_" + sp;
            }
            else
            {
                versionForRawResult = versionForRawResult + "_SP0"; ;
            }

            // The bit label always goes last; for example, "2010" with code 14, 64-bit and no
            // service pack returns "Word 2010 64-bit" and adds "_x64_SP0" to the id.
            wordVersionString += bitIdentifier;
            return wordVersionString;
        }
        #endregion
    }
}
