/*
 * Decides whether the installed Excel, Word and PowerPoint fit the target Office bitness. GetValue
 * collects each app's detected version data, and checkAndGenerateVersion turns it into a key
 * string such as "Excel14_x86_SP1". validateOfficeVersion then matches the three keys to pick a
 * result id plus description, installed and missing texts, which GetValue stores in RawValue and
 * through SetVariable. Init must run first, because it registers the result ids that RawValue must
 * match and sets the Windows 10 flag and product version that the validator reads. Registry reads
 * supply the cached ClickToRun label and the add-in signature policy behind the SHA2 results.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
	/// <summary>
	/// Init runs from the constructor and must finish before GetValue, because it registers every
	/// result id and sets _isRunningOnWin10 and _currEikonVersion. The string fields ending in Mock
	/// are null unless set through the internal properties, and null means the detected value is
	/// used.
	/// </summary>
	[Eikon4Required]
	public class Office : Test
	{
		#region local members
        /// <summary>
        /// This field is static, so a title set through _officeTitle applies to every instance.
        /// </summary>
        private static string _officeTitleMock = null;
		/// <summary>
		/// The getter reads the same field that GetValue checks first, so a non-null value replaces
		/// Excel's computed key. It must equal a key that validateOfficeVersion compares, such as
		/// "Excel15_x86_SP0"; otherwise the result falls to the else branches.
		/// </summary>
		internal string _excel
		{
			get { return _excelVersionFullMock; }
			// Each setter also records the value through SetVariable under the backing field's
			// name.
			set { _excelVersionFullMock = value; SetVariable("_excelVersionFullMock", value); }
		}
		/// <summary>
		/// Works like _excel, but for Word. The key needs the "Word" prefix, for example
		/// "Word14_x64_SP1", because every comparison includes the app name.
		/// </summary>
		internal string _word
		{
			get { return _wordVersionFullMock; }
			set { _wordVersionFullMock = value; SetVariable("_wordVersionFullMock", value); }
		}
		/// <summary>
		/// Works like _excel, but for PowerPoint, with keys such as "PowerPoint16_x86_SP0".
		/// </summary>
		internal string _powerpoint
		{
			get { return _powerpointVersionFullMock; }
			set { _powerpointVersionFullMock = value; SetVariable("_powerpointVersionFullMock", value); }
		}
		/// <summary>
		/// Writes the static _officeTitleMock, so every instance and the static
		/// IsOffice365SupportedWithEikon see the value. A non-empty value makes the 365 keys end in
		/// "_PASS", and the Unsupported descriptions use it as the product name.
		/// </summary>
		internal string _officeTitle
		{
			get { return _officeTitleMock; }
			set { _officeTitleMock = value; SetVariable("_officeTitleMock", value); }
		}
        /// <summary>
        /// Only the exact string "true" selects the pre-install target. Any other non-null value,
        /// such as "True" or "false", selects the installed product's target and skips the mode
        /// checks.
        /// </summary>
        internal string _preInstall
        {
            get { return _preInstallMock; }
            set { _preInstallMock = value; SetVariable("_preInstallMock", value); }
        }
        /// <summary>
        /// Replaces both excelTargetPre and excelTargetPost. The validator's switch is
        /// case-sensitive, so only "x86" or "x64" give a result, and "X64" leaves RawValue empty.
        /// </summary>
        internal string _excelTarget
        {
            get { return _excelTargetMock; }
            set { _excelTargetMock = value; SetVariable("_excelTargetMock", value); }
        }
        internal string _runningOnWin10
        {
            get { return _runningOnWin10Mock; }
            set { _runningOnWin10Mock = value; SetVariable("_runningOnWin10Mock", value); }
        }
        #endregion

        /// <summary>
        /// Works in four steps: read and key the three apps, apply any override keys, pick the
        /// target bitness for the current run mode, then validate and publish. The overrides must
        /// be applied after checkAndGenerateVersion, because that call writes fullInfo and would
        /// overwrite them.
        /// </summary>
        protected override void GetValue()
        {
            // A missing version becomes "unabletoretrievedata", which later yields the
            // Unable_Retrieve_Data result.
            var excel = new OfficeAppInfo() { versionNumber = GetGlobalReDefineResult("excel.version") ?? "unabletoretrievedata",
                                                subVersion = GetGlobalReDefineResult("excel.sub_version"),
                                                sp = GetGlobalReDefineResult("excel.SP"),
                                                patch = GetGlobalReDefineResult("excel.patch"),
                                                bit = GetGlobalReDefineResult("excel.bit") };
            // Word and PowerPoint read the same five values under their own prefixes. A null
            // sub_version, SP, patch or bit stays null and changes the key; for example, a null SP
            // adds no "_SP" part.
            var word = new OfficeAppInfo() { versionNumber = GetGlobalReDefineResult("word.version") ?? "unabletoretrievedata",
                                                subVersion = GetGlobalReDefineResult("word.sub_version"),
                                                sp = GetGlobalReDefineResult("word.SP"),
                                                patch = GetGlobalReDefineResult("word.patch"),
                                                bit = GetGlobalReDefineResult("word.bit") };
            var powerpoint = new OfficeAppInfo() { versionNumber = GetGlobalReDefineResult("powerpoint.version") ?? "unabletoretrievedata",
                                                subVersion = GetGlobalReDefineResult("powerpoint.sub_version"),
                                                sp = GetGlobalReDefineResult("powerpoint.SP"),
                                                patch = GetGlobalReDefineResult("powerpoint.patch"),
                                                bit = GetGlobalReDefineResult("powerpoint.bit") };

            // Each call fills fullInfo, version and moreInfo on the object passed in. For example,
            // versionNumber "14", bit "32", sp "1" and a null patch give fullInfo
            // "Excel14_x86_SP1" and version "2010", while versionNumber "10" gives "ExcelOld" and
            // version "XP".
            var excelInfo = checkAndGenerateVersion("Excel", excel);
            var wordInfo = checkAndGenerateVersion("Word", word);
            var powerpointInfo = checkAndGenerateVersion("PowerPoint", powerpoint);
            // A mocked full info replaces the computed key, but the version, sp and bit stay as
            // detected.
            excelInfo.fullInfo = _excelVersionFullMock ?? excelInfo.fullInfo;
            wordInfo.fullInfo = _wordVersionFullMock ?? wordInfo.fullInfo;
            powerpointInfo.fullInfo = _powerpointVersionFullMock ?? powerpointInfo.fullInfo;
            // A mock target overrides both targets. The pre-install target is lowercased so it can
            // match "x86" or "x64".
            var excelTargetPre = _excelTargetMock ?? SystemTestProxy.Instance.EikonDMInfo?.ExcelTargetToInstall.ToLower();
            // The installed product's Excel target is used without lowercasing, so the switch only
            // matches when DeclaredName already returns "x86" or "x64". Both targets are null when
            // EikonDMInfo is null and no override is set.
            var excelTargetPost = _excelTargetMock ?? SystemTestProxy.Instance.EikonDMInfo?.Product.ExcelTarget.DeclaredName();
            // Stays false when EikonDMInfo is null. validateOfficeVersion reads it only where
            // 32-bit Office version 16 is found for an x64 target. There, a standalone run with no
            // product installed gives PASS_Office_16_365_x64.
            var isProductInstalled = SystemTestProxy.Instance.EikonDMInfo != null && SystemTestProxy.Instance.EikonDMInfo.IsProductInstalled;
            var preInstall = false;
            // When _preInstallMock is set, it decides on its own and bypasses both the mode flags
            // and the check-update rule.
            if(_preInstallMock != null)
            {
                preInstall = _preInstallMock == "true";
            }
            else{
                // Install, upgrade and standalone runs use the pre-install target. A check-update
                // run always uses the installed product's target.
                preInstall = SystemTestProxy.Instance.EikonDMInfo != null && (SystemTestProxy.Instance.EikonDMInfo.IsInUpgradeMode || SystemTestProxy.Instance.EikonDMInfo.IsInstallMode || SystemTestProxy.Instance.EikonDMInfo.IsRunningSystemtestStandalone);
                if (CommonUtil.IsRunningByCheckUpdate())
                {
                    preInstall = false;
                }
            }
            // The mode flags are traced only when EikonDMInfo exists. The traces after this block
            // run every time, and a null value prints as empty text.
            if (SystemTestProxy.Instance.EikonDMInfo != null)
            {
                Logger.Trace("Office.cs: IsInUpgradeMode = " + SystemTestProxy.Instance.EikonDMInfo.IsInUpgradeMode);
                Logger.Trace("Office.cs: IsProductInstalled = " + SystemTestProxy.Instance.EikonDMInfo.IsProductInstalled);
                Logger.Trace("Office.cs: IsInstallMode = " + SystemTestProxy.Instance.EikonDMInfo.IsInstallMode);
            }
            Logger.Trace("Office.cs: preInstall = " + preInstall);
            Logger.Trace("Office.cs: excelTargetPre = " + excelTargetPre);
            Logger.Trace("Office.cs: excelTargetPost = " + excelTargetPost);
            Logger.Trace("Office.cs: excelVersionFull = " + excelInfo.fullInfo);
            Logger.Trace("Office.cs: wordVersionFull = " + wordInfo.fullInfo);
            Logger.Trace("Office.cs: powerpointVersionFull = " + powerpointInfo.fullInfo);

            // A target other than "x86" or "x64" leaves RawValue empty.
            var resultFinal = validateOfficeVersion(preInstall ? excelTargetPre : excelTargetPost, excelInfo, wordInfo, powerpointInfo, isProductInstalled);
            // RawValue selects one of the results registered in CreateResultsList by id. An empty
            // string, which comes from an unmatched target, matches none of them.
            RawValue = resultFinal.rawValue;
            // These three hold the texts after string.Format has filled the Click-to-Run
            // placeholder. Any of them can be empty when the chosen branch did not set it.
            SetVariable("OfficeDescription", resultFinal.description);
            SetVariable("InstalledPackage", resultFinal.installed);
            SetVariable("MissingPackage", resultFinal.missing);
            Logger.Trace("Office.cs: RawValue = " + RawValue);
        }
        /// <summary>
        /// Backing fields for the internal properties. Each one is null until set, and where
        /// GetValue or the validator reads one, null means the detected value is used.
        /// </summary>
        private string _excelVersionFullMock, _wordVersionFullMock, _powerpointVersionFullMock, _preInstallMock, _excelTargetMock, _runningOnWin10Mock;

        /// <summary>
        /// Has three states. Null means not computed yet, empty means the Excel version was checked
        /// and no matching uninstall key was found, and "Click-to-Run" means one was found.
        /// validateOfficeVersion computes it on its first call and reuses it afterwards.
        /// </summary>
        internal string ClickToRun { get; set; }

        /// <summary>
        /// Compared with _currEikonVersion through Version's operators. A three-part version leaves
        /// Revision undefined, so "4.0.33000.0" compares greater than this value and passes.
        /// "4.0.32999.9" is below it and, outside standalone or installer runs, yields the
        /// FAIL_Eikon_Version results for Office 16.
        /// </summary>
        private readonly Version _minEikonVersionForOffice2016 = new Version("4.0.33000");
        /// <summary>
        /// Threshold for the SHA2 and KB2598139 rules. Outside standalone and installer runs,
        /// ShouldFailForSHA2 and IsCheckingKB2598139Required return true only when
        /// _currEikonVersion is at least this value, for example "4.0.36000.1".
        /// </summary>
        private readonly Version _minEikonVersionForSHA2 = new Version("4.0.36000");
        /// <summary>
        /// Root path under HKLM. It is joined with each formatted key from the two lists below to
        /// form the uninstall key used to detect Click-to-Run.
        /// </summary>
        private const string ctrBasePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// Each template is formatted with the Excel version number. The first list is read through
        /// the 32-bit registry view and the second through the 64-bit view, and the 64-bit list is
        /// searched first.
        /// </summary>
        private readonly List<string> ctr32BitKeyList = new List<string>() { "{{90{0}0000-008C-0000-0000-0000000FF1CE}}", "{{90{0}0000-008F-0000-0000-0000000FF1CE}}" };
        private readonly List<string> ctr64BitKeyList = new List<string>() { "{{90{0}0000-008C-0000-1000-0000000FF1CE}}", "{{90{0}0000-008F-0000-1000-0000000FF1CE}}" };

        /// <summary>
        /// Null until the x86 SP0 path assigns it. From then on it appears in the missing text or
        /// the description as the required update.
        /// </summary>
        string _kb2405840;
        /// <summary>
        /// False on a new instance. Init sets it from runOnWin10Mock when that argument is given,
        /// and the WMI path only ever assigns true. It chooses the recommendation wording and
        /// whether the non-Windows-10 block in validateOfficeVersion runs.
        /// </summary>
        private bool _isRunningOnWin10;
        /// <summary>
        /// Compared against the two threshold versions. It comes from CommonUtil.GetEikonVersion or
        /// from an override string parsed by Version.
        /// </summary>
        private Version _currEikonVersion;
        /// <summary>
        /// Both arguments are strings. runOnWin10Mock counts as Windows 10 only when it is "true",
        /// and currEikonVersionMock must be a valid version such as "4.0.36000".
        /// </summary>
        public Office(string runOnWin10Mock = null, string currEikonVersionMock = null)
        {
            // Null makes the first validateOfficeVersion call search the registry for the
            // Click-to-Run keys.
            ClickToRun = null;
            Init(runOnWin10Mock, currEikonVersionMock);
        }
        /// <summary>
        /// Sets the test's identity, decides the Windows 10 flag, loads the product version and
        /// registers the results. CreateResultsList must come last, because the recommendation
        /// wording it picks depends on the flag set here.
        /// </summary>
        public void Init(string runOnWin10Mock = null, string currEikonVersionMock = null)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_138;
            _groupId = "#group.prerequisites.software";
            _testId = "138";
            _defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138;
            _groupName = "Prerequisites";
            // A non-null override skips WMI entirely, and "false" or any other text gives false.
            if (runOnWin10Mock != null)
            {
                _isRunningOnWin10 = runOnWin10Mock == "true";
            }
            else
            {
                // The version string begins with the major and minor number, so "10.0.19045" sets
                // the flag and "6.1.7601" leaves it false. Windows 11 also reports "10.0", so it
                // counts as Windows 10 here.
                var ver = WMIQuery.GetWMIStringValue("SELECT Version FROM Win32_OperatingSystem", "Version");
                // WMI gives an empty version when it cannot answer; that is not Windows 10.
                if (ver.StartsWith("10.0"))
                {
                    _isRunningOnWin10 = true;
                }
            }
            // A mocked version must parse as a Version, or the constructor throws.
            _currEikonVersion = currEikonVersionMock != null ? new Version(currEikonVersionMock) : CommonUtil.GetEikonVersion();
            CreateResultsList();
        }

        /// <summary>
        /// Registers every result id that validateOfficeVersion or GetResultForKB2598139 can
        /// produce. Each entry pairs an id with a message code, a status, a description and a
        /// recommendation, and the id's _x86 or _x64 suffix follows the target bitness.
        /// </summary>
        private void CreateResultsList()
        {
            // These two recommendation texts are used by most entries below, and the Windows 10
            // check right after swaps them.
            string EIKONX86 = Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_138_EIKONX86_INSTALL;
            string EIKONX64 = Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL;
            // On Windows 10 the install recommendations switch to their Win10 wording. Entries
            // built from the Messages fields directly are not affected.
            if (_isRunningOnWin10)
            {
                EIKONX86 = Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_138_EIKONX86_INSTALL_WIN10;
                EIKONX64 = Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL_WIN10;
            }

            // Each id here must equal a rawValue string built in validateOfficeVersion, because
            // RawValue picks the result by that string.
            AddTestResult(new TestResult("ALERT_Office_Not_Support_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_SUPPORTED_NOTFOUND, Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_138_EIKONX86_INSTALL));
            // This entry and the one above read the plain recommendation fields. Those are the
            // same texts EIKONX86 and EIKONX64 hold here anyway, because these ids come only from
            // the block that runs when not on Windows 10.
            AddTestResult(new TestResult("FAIL_Office_Not_Support_x64", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_SUPPORTED_NOTFOUND, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL));
            // The final else of each target branch produces these, and they are kept only on
            // Windows 10, so EIKONX86 and EIKONX64 carry the Win10 wording here.
            AddTestResult(new TestResult("ALERT_Office_Not_Support_Win10_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OLD, EIKONX86));
            AddTestResult(new TestResult("ALERT_Office_Not_Support_Win10_x64", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OLD, EIKONX64));
            // Chosen when any of the three apps reports "not_install". For the mixed case,
            // validateOfficeVersion builds a separate description part for each app.
            AddTestResult(new TestResult("ALERT_Office_Not_Installed_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_PRODUCTS_NOT_INSTALLED, EIKONX86));
            AddTestResult(new TestResult("ALERT_Office_Not_Installed_x64", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_PRODUCTS_NOT_INSTALLED, EIKONX64));
            // For the x64 target, three 32-bit validating keys give FAIL and three 64-bit ones
            // give ALERT. For the x86 target, any three validating keys give
            // ALERT_Office_Validating_x86.
            AddTestResult(new TestResult("ALERT_Office_Validating_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX86));
            AddTestResult(new TestResult("ALERT_Office_Validating_x64", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX64));
            AddTestResult(new TestResult("FAIL_Office_Validating_x86", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX86));
            AddTestResult(new TestResult("FAIL_Office_Validating_x64", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX64));
            // Chosen when any app reports "sxs" or when the three apps map to different year
            // versions, such as Excel "2010" with Word "2013".
            AddTestResult(new TestResult("ALERT_Office_SxS_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MULTIPLE_INSTALLED, EIKONX86));
            AddTestResult(new TestResult("ALERT_Office_SxS_x64", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MULTIPLE_INSTALLED, EIKONX64));
            // Like the Not_Support entries, the 12_14 ids come only from the non-Windows-10 block,
            // where the plain recommendation fields match EIKONX86 and EIKONX64.
            AddTestResult(new TestResult("ALERT_Office_12_14_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_138_EIKONX86_INSTALL));
            AddTestResult(new TestResult("ALERT_Office_12_14_x64", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL));
            AddTestResult(new TestResult("FAIL_Office_12_14_x86", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_138_EIKONX86_INSTALL));
            AddTestResult(new TestResult("FAIL_Office_12_14_x64", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL));
            AddTestResult(new TestResult("PASS_Office_12_14_x86", "tr.138.aaa", TestStatus.Pass, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_138_EIKONX86_INSTALL));
            AddTestResult(new TestResult("PASS_Office_12_14_x64", "tr.138.aaa", TestStatus.Pass, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX64_INSTALL));
            // The recommendation is built with string.Format from the plain x86 recommendation,
            // two Environment.NewLine values and a fixed notice string that carries an HTML
            // anchor.
            AddTestResult(new TestResult("ALERT_Office_12_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, string.Format("{0}{1}{2}{3}", Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_138_EIKONX86_INSTALL, Environment.NewLine, Environment.NewLine,
            "Microsoft Office 2007 will no longer actively be supported as Microsoft is ending support for that version in October 2017. " +
            "Users can still use Solneto Eikon – Microsoft Office in Office 2007 however if any bugs or issues arise we will not be enhancing the product to support any deficiencies specific to this environment. " +
            "Please note, once Solneto Eikon v 4.0.43 has been released in March 2018 you will not be able to upgrade your Solneto Eikon - Microsoft Office until you upgrade your Microsoft Office version to a newer one. " +
            "Please see <a href='https://support.microsoft.com/en-us/help/3198497/office-2007-approaching-end-of-extended-support'>Microsoft’s notification.</a>")));

            // The 15_365 ids cover version 15 and Office 365. PASS and ALERT also receive some
            // Office 16 outcomes, such as 64-bit Office 16 found for an x86 target.
            AddTestResult(new TestResult("ALERT_Office_15_365_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, EIKONX86));
            AddTestResult(new TestResult("ALERT_Office_15_365_x64", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, EIKONX64));
            AddTestResult(new TestResult("FAIL_Office_15_365_x86", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, EIKONX86));
            AddTestResult(new TestResult("FAIL_Office_15_365_x64", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, EIKONX64));
            AddTestResult(new TestResult("PASS_Office_15_365_x86", "tr.138.aaa", TestStatus.Pass, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX86));
            AddTestResult(new TestResult("PASS_Office_15_365_x64", "tr.138.aaa", TestStatus.Pass, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX64));
            // Chosen when all three keys end in "_ALERT" and match the target bitness, which means
            // IsOffice365SupportedWithEikon found no Office 365 title.
            AddTestResult(new TestResult("ALERT_Office_15_365_Unsupported_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX86));
            AddTestResult(new TestResult("ALERT_Office_15_365_Unsupported_x64", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX64));
            // Covers Office 16 found with the bitness opposite to the target when the Office 16
            // rule is met. The result is ALERT for 64-bit Office 365 version 16 on an x86 target,
            // and FAIL for 32-bit version 16 on an x64 target unless the standalone, no-product
            // case passes.
            AddTestResult(new TestResult("ALERT_Office_Platform_16_365_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, EIKONX86));
            AddTestResult(new TestResult("FAIL_Office_Platform_16_365_x64", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, EIKONX64));
            // Chosen for Office 16 when the run is neither standalone nor by the installer and
            // _currEikonVersion is below _minEikonVersionForOffice2016.
            AddTestResult(new TestResult("FAIL_Eikon_Version_16_365_x86", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OLD, EIKONX86));
            AddTestResult(new TestResult("FAIL_Eikon_Version_16_365_x64", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OLD, EIKONX64));
            AddTestResult(new TestResult("ALERT_Office_16_365_x86", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX86));
            AddTestResult(new TestResult("ALERT_Office_16_365_x64", "tr.138.aaa", TestStatus.Alert, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX64));
            AddTestResult(new TestResult("PASS_Office_16_365_x86", "tr.138.aaa", TestStatus.Pass, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX86));
            AddTestResult(new TestResult("PASS_Office_16_365_x64", "tr.138.aaa", TestStatus.Pass, Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_138, EIKONX64));

            // These two use a shared error message code instead of "tr.138.aaa". They come from
            // sentinel keys ("unknown", "unabletoretrievedata" or null), or from an unmatched key
            // off Windows 10.
            AddTestResult(new TestResult("ALERT_Unable_Retrieve_Data_x86", "tr.error.unable_to_retrieve_data", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA, EIKONX86));
            AddTestResult(new TestResult("ALERT_Unable_Retrieve_Data_x64", "tr.error.unable_to_retrieve_data", TestStatus.Alert, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA, EIKONX64));

            // SHA2 failures are chosen when add-in signatures are required and KB2598139 is not in
            // the key. These plain ids are used when missing is blank.
            AddTestResult(new TestResult("FAIL_Office_2007_SHA2_x86", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_FAILED_SHA2, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2007));
            AddTestResult(new TestResult("FAIL_Office_2010_SHA2_x86", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_FAILED_SHA2, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2010_X86));
            AddTestResult(new TestResult("FAIL_Office_2010_SHA2_x64", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_FAILED_SHA2, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2010_X64));

            // The WITH_MISSING forms reuse the same recommendations but take the more-info
            // description. They are chosen whenever the missing text is not blank.
            AddTestResult(new TestResult("FAIL_Office_2007_SHA2_x86_WITH_MISSING", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2007));
            AddTestResult(new TestResult("FAIL_Office_2010_SHA2_x86_WITH_MISSING", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2010_X86));
            AddTestResult(new TestResult("FAIL_Office_2010_SHA2_x64_WITH_MISSING", "tr.138.aaa", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_138_OFFICE_MOREINFO, Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_138_EIKONX86_FAILED_SHA2_2010_X64));
        }

        /// <summary>
        /// Bitness is hidden when it is empty or when the product is 2007 or older.
        /// </summary>
        internal static bool ShowBit(string bit, string version)
        {
            string[] notShowList = { "2000", "XP", "2003", "2007" };
            // Contains does an exact, case-sensitive match on the year string. ShowBit("32",
            // "2010") is true, while ShowBit("64", "2007") and ShowBit("", "2013") are false.
            return !string.IsNullOrEmpty(bit) && !notShowList.Contains(version);
        }
        /// <summary>
        /// The method is static, so it reads only the static title override and OfficeVersionUtils.
        /// checkAndGenerateVersion calls it once for each Office 365 app, so at most three times
        /// per run.
        /// </summary>
        private static bool IsOffice365SupportedWithEikon()
        {
            // A non-empty Office 365 title, real or set by the mock, counts as supported. An
            // exception from the lookup counts as unsupported.
            var office365Name = _officeTitleMock ?? OfficeVersionUtils.GetOffice365Name();
            try
            {
                if (!string.IsNullOrEmpty(office365Name))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Warning("Office.IsOffice365SupportedWithEikon() : Failed with an exception: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Called by checkAndGenerateVersion for versions 12, 14, 15 and 16. The 365 path passes
        /// only name, "365" and bit, so its key has no SP or patch part.
        /// </summary>
        private string generateVersionKey(string name, string version, string bit = null, string sp = null, string patch = null)
        {
			// Builds the key that validateOfficeVersion compares against. For example ("Excel",
			// "14", "32", "1", "KB2598139") gives "Excel14_x86_SP1_KB2598139". A null sp adds no
			// SP part, while an empty sp becomes "_SP0". Any bit other than "32" maps to "_x64",
			// and the version "validating" gives "Excel_validating_32".
			return name + (version == "validating" ? "_" + version + "_" + bit :
				version + (bit == null ? "" : bit == "32" ? "_x86" : "_x64") + (sp == null ? "" : sp != "" ? "_SP" + sp : "_SP0") + (string.IsNullOrEmpty(patch) ? "" : "_" + patch));
        }
        /// <summary>
        /// The update number matched in the Excel patch suffix of Office 2010 keys. When it is
        /// present, the SHA2 failure is skipped.
        /// </summary>
        const string _kb2598139 = "KB2598139";

    /// <summary>
    /// fullInfo is set on every path, while version and moreInfo are set only where a case assigns
    /// them. For sentinel and unmatched versions, those two keep whatever appInfo already held.
    /// </summary>
    private OfficeAppInfo checkAndGenerateVersion(string name, OfficeAppInfo appInfo)
        {
            switch (appInfo.versionNumber)
            {
                case "not_install":
                case "unknown":
                case "unabletoretrievedata":
                    // Sentinel states are copied unchanged so that the validator can match them by
                    // name.
                    appInfo.fullInfo = appInfo.versionNumber;
                    break;
                // A side-by-side install has no version to compare, so only the marker is set. The
                // validator checks for it right after the unreadable-data test.
                case "sxs":
					appInfo.fullInfo = "sxs";
					break;
				case "9":
				case "10":
				case "11":
					// For example, "10" gives version "XP" and fullInfo "ExcelOld". Old keys match
					// no explicit branch in the validator, so they reach the final else.
					appInfo.version = appInfo.versionNumber == "9" ? "2000" :
					     (appInfo.versionNumber == "10" ? "XP" : "2003");
					// 2000, XP and 2003 collapse into a single "Old" key without bit, SP or patch.
					appInfo.fullInfo = name + "Old";
					break;
				case "12":
				case "14":
					// For example, "12" with bit "64", sp "3" and a null patch gives
					// "Excel12_x64_SP3" and version "2007". "14" with bit "32", sp "" and patch
					// "KB2405840" gives "Excel14_x86_SP0_KB2405840".
					appInfo.fullInfo = generateVersionKey(name, appInfo.versionNumber, appInfo.bit, appInfo.sp, appInfo.patch);
					appInfo.version = appInfo.versionNumber == "12" ? "2007" : "2010";
					break;
				case "15":
				case "16":
					// Office 365 keys ignore SP and patch, so the validator compares the exact
					// strings "Excel365_x64_PASS" or "Excel365_x64_ALERT".
					if (!string.IsNullOrEmpty(appInfo.subVersion) && appInfo.subVersion == "365")
					{
						appInfo.fullInfo = generateVersionKey(name, "365", appInfo.bit) + (!IsOffice365SupportedWithEikon() ? "_ALERT" : "_PASS");
					}
					else
					{
						// For example, "15" with bit "64", sp "" and a null patch gives
						// "Excel15_x64_SP0", which is the key the x64 branch accepts as a pass.
						appInfo.fullInfo = generateVersionKey(name, appInfo.versionNumber, appInfo.bit, appInfo.sp, appInfo.patch);
					}

					if (appInfo.versionNumber == "15")
					{
						appInfo.version = "2013";
						// moreInfo carries a leading space and parentheses, for example " (2013)",
						// so it can be appended straight after "Office 365".
						appInfo.moreInfo = string.Format(" ({0})", appInfo.version);
					}
					else
					{
						// For a result such as "2016", version becomes "2016" and moreInfo "
						// (2016)". Each app makes its own call, and the SxS test then compares
						// these values.
						var office16version = OfficeVersionUtils.GetOffice16IdVersion();
						appInfo.version = office16version;
						// For a 365 product, moreInfo stays empty so that "Office 365" is not
						// shown twice.
						appInfo.moreInfo = office16version == "365" ? "" : string.Format(" ({0})", office16version);
					}
					break;
				case "17":
				case "18":
					// Versions 17 and 18 go into validation with only the bit. An unknown bit
					// becomes "Excel_validating_".
					appInfo.fullInfo = name + "_validating_" + appInfo.bit;
					// moreInfo holds the raw number, such as "17". All three apps share the
					// version "validating", so the SxS test does not fire between them.
					appInfo.moreInfo = appInfo.versionNumber;
					appInfo.version = "validating";
					break;
				default:
					// Any other version string is kept as the key and will reach the final else
					// branch.
					appInfo.fullInfo = appInfo.versionNumber;
					break;
			}
			return appInfo;
		}

		/// <summary>
		/// Maps the three keys and the target bitness to a result. Within each target branch the
		/// if/else chain is ordered, and the first match wins. The final else sets a Windows 10
		/// marker, which a second block refines when not on Windows 10. description and installed
		/// may hold a "{0}" that is filled with the Click-to-Run label at the end.
		/// </summary>
		private ValidationResult validateOfficeVersion(string targetPlatform, OfficeAppInfo excel, OfficeAppInfo word, OfficeAppInfo powerpoint, bool isProductInstalled)
        {
            String rawValue = "";
			String description = "";
			String installed = "";
			String missing = "";
            int excelVersionNumber;

            // ClickToRun is computed at most once per instance and then reused on later calls. It
            // stays null when the Excel version does not parse or is below 14, because TryParse
            // leaves 0 on failure.
            if (ClickToRun == null)
            {
                // For example, "16" parses to 16 and triggers the search. "not_install" or "12"
                // leave the value below 14, so ClickToRun stays null and a later call tries again.
                int.TryParse(excel.versionNumber, out excelVersionNumber);
                if (excelVersionNumber >= 14)
                {
                    bool isCtrFound = false;

                    // ForEach visits every key even after a match, and the flag only ever turns
                    // true.
                    ctr64BitKeyList.ForEach(k =>
                    {
                        // The doubled braces survive string.Format as literal braces, and {0}
                        // takes the Excel version number. For "14" the first key becomes
                        // "{90140000-008C-0000-1000-0000000FF1CE}". Any one match among the keys
                        // is enough.
                        if (RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(ctrBasePath + string.Format(k, excel.versionNumber)) != null)
                        {
                            isCtrFound = true;
                        }
                    });
                    // The 32-bit registry view is only searched when no 64-bit key was found.
                    if (!isCtrFound)
                    {
                        ctr32BitKeyList.ForEach(k =>
                        {
                            if (RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(ctrBasePath + string.Format(k, excel.versionNumber)) != null)
                            {
                                isCtrFound = true;
                            }
                        });
                    }

                    // Once ClickToRun is set, even to empty, the null test above skips the
                    // registry on later calls.
                    ClickToRun = isCtrFound ? "Click-to-Run" : string.Empty;

                }
            }

			// Any other target, including null or "X64", matches neither case and leaves every
			// text empty.
			switch (targetPlatform)
			{
				case "x64":
                {
                    // These checks run in a fixed order, and the first match wins. Unreadable data
                    // beats side-by-side, which beats validating, which beats not installed. The
                    // null checks here also protect the StartsWith calls further down.
                    if (excel.fullInfo == "unknown" || word.fullInfo == "unknown" || powerpoint.fullInfo == "unknown" ||
						excel.fullInfo == "unabletoretrievedata" || word.fullInfo == "unabletoretrievedata" || powerpoint.fullInfo == "unabletoretrievedata" ||
						excel.fullInfo == null || word.fullInfo == null || powerpoint.fullInfo == null )
					{
						rawValue = "ALERT_Unable_Retrieve_Data_x64";
					}
					else if (excel.fullInfo == "sxs" || word.fullInfo == "sxs" || powerpoint.fullInfo == "sxs"
                        || (excel.version != null && word.version != null && powerpoint.version != null && ( excel.version != word.version || excel.version != powerpoint.version || word.version != powerpoint.version)))
					{
						rawValue = "ALERT_Office_SxS_x64";
					}
					else if (excel.fullInfo == "Excel_validating_32" && word.fullInfo == "Word_validating_32" && powerpoint.fullInfo == "PowerPoint_validating_32")
					{
						rawValue = "FAIL_Office_Validating_x64";
						description = "Solneto is currently validating Solneto Eikon with this Office version.";
					}
					else if (excel.fullInfo == "Excel_validating_64" && word.fullInfo == "Word_validating_64" && powerpoint.fullInfo == "PowerPoint_validating_64")
					{
						rawValue = "ALERT_Office_Validating_x64";
						description = "Solneto is currently validating Solneto Eikon with this Office version.";
					}
					else if (excel.fullInfo == "not_install" || word.fullInfo == "not_install" || powerpoint.fullInfo == "not_install")
					{
						rawValue = "ALERT_Office_Not_Installed_x64";
						if (excel.fullInfo == "not_install" && word.fullInfo == "not_install" && powerpoint.fullInfo == "not_install")
						{
							description = "Microsoft Office is not installed.";
						}
						else
						{
							// For example, Excel 2010 32-bit, a missing PowerPoint and Word 2010
							// 32-bit give "Excel 2010 32-bit PowerPoint is not installed. Word
							// 2010 32-bit". Unlike the x86 branch, the SP is not shown here.
							var e = excel.fullInfo == "not_install" ? "Excel is not installed." : "Excel " + excel.version + (!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit");
							var w = word.fullInfo == "not_install" ? "Word is not installed." : "Word " + word.version + (!ShowBit(word.bit, word.version) ? "" : " " + word.bit + "-bit");
							var p = powerpoint.fullInfo == "not_install" ? "PowerPoint is not installed." : "PowerPoint " + powerpoint.version + (!ShowBit(powerpoint.bit, powerpoint.version) ? "" : " " + powerpoint.bit + "-bit");
							// The parts are joined in the order Excel, PowerPoint, Word.
							description = e + " " + p + " " + w;
						}
					}
					else if (excel.fullInfo.StartsWith("Excel15_x86") && word.fullInfo.StartsWith("Word15_x86") && powerpoint.fullInfo.StartsWith("PowerPoint15_x86"))
					{
                        rawValue = "FAIL_Office_15_365_x64";
                        // For example, version "2013", sp "" and bit "32" give "Office 2013
                        // 32-bit{0}". The "{0}" appears only when ShowBit is true, so without a
                        // bit no Click-to-Run label is added.
                        installed = "Office " + excel.version +
                            (string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) +
                            (!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit{0}");
                        missing = "Office 64-bit";
                    }
					else if (excel.fullInfo.StartsWith("Excel16_x86") && word.fullInfo.StartsWith("Word16_x86") && powerpoint.fullInfo.StartsWith("PowerPoint16_x86"))
					{
						// For 32-bit Office 16 on an x64 target, a standalone run with no product
						// installed passes. Standalone with the product installed, an installer
						// run or a new enough product version fails on platform, and anything else
						// fails on the product version.
						if (CommonUtil.IsRunningInStandaloneVersion() && !isProductInstalled)
						{
							rawValue = "PASS_Office_16_365_x64";
							// The bit comes from Excel alone and is printed without ShowBit.
							description = "Office " + excel.version + " " + excel.bit + "-bit{0}";
						}
						else if (CommonUtil.IsRunningInStandaloneVersion() || CommonUtil.IsRunningByInstaller() || _currEikonVersion >= _minEikonVersionForOffice2016)
						{
							rawValue = "FAIL_Office_Platform_16_365_x64";
							installed = "Office " + excel.version +
                                (string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) +
                                (!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit{0}");
                            missing = "Office 64-bit";
                        } 
                        else
                        {
                            rawValue = "FAIL_Eikon_Version_16_365_x64";
							description = "Office " + excel.version + " 64-bit{0}";
						}
					}
					else if (excel.fullInfo == "Excel365_x86_PASS" && word.fullInfo == "Word365_x86_PASS" && powerpoint.fullInfo == "PowerPoint365_x86_PASS"
						  || excel.fullInfo == "Excel365_x86_ALERT" && word.fullInfo == "Word365_x86_ALERT" && powerpoint.fullInfo == "PowerPoint365_x86_ALERT")
					{
						// Version 16 starts from FAIL_Eikon_Version and is then upgraded by the
						// standalone, installer or version checks. Version 15 goes straight to
						// FAIL_Office_15_365.
						if (excel.versionNumber == "16")
						{
							rawValue = "FAIL_Eikon_Version_16_365_x64";
							description = "Office " + excel.version + " 64-bit{0}";
							if (CommonUtil.IsRunningInStandaloneVersion() && !isProductInstalled)
							{
								rawValue = "PASS_Office_16_365_x64";
							}
							else if (CommonUtil.IsRunningInStandaloneVersion() || CommonUtil.IsRunningByInstaller() || _currEikonVersion >= _minEikonVersionForOffice2016)
							{
								rawValue = "FAIL_Office_Platform_16_365_x64";
								installed = "Office 365" + excel.moreInfo +
									(string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) +
									(!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit{0}");
								missing = "Office 64-bit";
							}
						}
						else
						{
							rawValue = "FAIL_Office_15_365_x64";
							installed = "Office 365" + excel.moreInfo + " 32-bit{0}";
							missing = "Office 64-bit";
						}
					}
					else if (excel.fullInfo == "Excel15_x64_SP0" && word.fullInfo == "Word15_x64_SP0" && powerpoint.fullInfo == "PowerPoint15_x64_SP0")
					{
						rawValue = "PASS_Office_15_365_x64";
						description = "Office " + excel.version + " 64-bit{0}";
					}
					else if (excel.fullInfo == "Excel15_x64_SP0_KB2597986")
					{
						rawValue = "PASS_Office_15_365_x64";
						description = "Office " + excel.version + " 64-bit{0} + KB2597986";
					}
					else if (excel.fullInfo == "Excel16_x64_SP0" && word.fullInfo == "Word16_x64_SP0" && powerpoint.fullInfo == "PowerPoint16_x64_SP0")
					{
						// For example, 64-bit Office 16 with no SP or patch and a
						// _currEikonVersion of "4.0.33000" passes even outside standalone and
						// installer runs. With "4.0.32000" in such a run, it stays
						// FAIL_Eikon_Version_16_365_x64.
						rawValue = "FAIL_Eikon_Version_16_365_x64";
						// Office 16 passes only when running standalone, running from the
						// installer, or when the current version is at least
						// _minEikonVersionForOffice2016.
						if (CommonUtil.IsRunningInStandaloneVersion() || CommonUtil.IsRunningByInstaller() || _currEikonVersion >= _minEikonVersionForOffice2016)
						{
							rawValue = "PASS_Office_16_365_x64";
						}
						description = "Office " + excel.version + " 64-bit{0}";
					}
					else if (excel.fullInfo == "Excel365_x64_PASS" && word.fullInfo == "Word365_x64_PASS" && powerpoint.fullInfo == "PowerPoint365_x64_PASS")
					{
						// The PASS key for Office 365 version 15 stays PASS_Office_15_365_x64,
						// while version 16 must also meet the Office 16 rule.
						rawValue = "PASS_Office_15_365_x64";
						if (excel.versionNumber == "16")
						{
							rawValue = "FAIL_Eikon_Version_16_365_x64";
							if (CommonUtil.IsRunningInStandaloneVersion() || CommonUtil.IsRunningByInstaller() || _currEikonVersion >= _minEikonVersionForOffice2016)
							{
								rawValue = "PASS_Office_16_365_x64";
							}
						}
						description = "Office 365" + excel.moreInfo + " 64-bit{0}";
					}
					else if (excel.fullInfo == "Excel365_x64_ALERT" && word.fullInfo == "Word365_x64_ALERT" && powerpoint.fullInfo == "PowerPoint365_x64_ALERT")
					{
						// Reads the same title source as IsOffice365SupportedWithEikon and places
						// it in front of moreInfo and the bit text.
						var office365Name = _officeTitleMock ?? OfficeVersionUtils.GetOffice365Name();
						rawValue = "ALERT_Office_15_365_Unsupported_x64";
						description = office365Name + excel.moreInfo + " 64-bit{0}";
					}
					else
					{
						// This value also acts as a marker. When not on Windows 10, the block
						// below re-examines any result that is still this value.
						rawValue = "ALERT_Office_Not_Support_Win10_x64";
					}

					// Off Windows 10, every fallthrough case is mapped to a more specific result.
					// The default here is ALERT_Unable_Retrieve_Data_x64, not the Win10 alert.
					if (!_isRunningOnWin10 && rawValue == "ALERT_Office_Not_Support_Win10_x64")
					{
						// A single Old app is enough here, whatever the other two keys are.
						if (excel.fullInfo == "ExcelOld" || word.fullInfo == "WordOld" || powerpoint.fullInfo == "PowerPointOld")
						{
							// Only this branch prefixes missing with "Missing: ".
							missing = "Missing: Office 64-bit";
							rawValue = "FAIL_Office_Not_Support_x64";
						}
						else if (excel.fullInfo.Contains("x86") && word.fullInfo.Contains("x86") && powerpoint.fullInfo.Contains("x86"))
						{
                            rawValue = "FAIL_Office_12_14_x64";
                            installed = "Office " + excel.version +
                                (string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) +
                                (!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit{0}");
                            missing = "Office 64-bit";
                        }
						else if (excel.fullInfo != null && excel.fullInfo.StartsWith("Excel14_x64_SP0")
							&& word.fullInfo == "Word14_x64_SP0" && powerpoint.fullInfo == "PowerPoint14_x64_SP0")
						{
							description = "Office 2010 64-bit{0}";

							// Whatever follows the SP prefix is the patch suffix. For example
							// "Excel14_x64_SP0_KB2598139" leaves "_KB2598139".
							var onlyKB = excel.fullInfo.Replace("Excel14_x64_SP0", string.Empty);
							var hasOnlyKB2598139 = false;
							if (onlyKB.Contains(_kb2598139))
							{
								description += " + " + _kb2598139;
								hasOnlyKB2598139 = true;
							}

							installed = description;

							rawValue = "ALERT_Office_12_14_x64";
							// SP0 always reports SP1 as missing, so the SHA2 failure below always
							// takes the WITH_MISSING form.
							missing = "SP1";
							// When the check applies and KB2598139 is not in the suffix, the
							// helper returns ALERT_Office_12_14_x64 and an installed value equal
							// to description. rawValue therefore keeps its value, and missing
							// becomes "SP1 + KB2598139".
							if (IsCheckingKB2598139Required())
							{
								var res = GetResultForKB2598139(onlyKB, "Office_12_14_x64", description);
								if (res != null)
								{
									rawValue = res["rawValue"];
									installed = res["installed"];
									// Here the helper only adds to missing. It does not replace
									// the SP1 entry.
									missing += " + " + _kb2598139;
								}
							}

							// The SHA2 block is skipped when KB2598139 is already present.
							if (!hasOnlyKB2598139 && ShouldBlockInstallationForSHA2(excel.versionNumber))
							{
								// For example, with no patch and all checks applying, installed
								// becomes "Office 2010 64-bit{0}". The result is
								// FAIL_Office_2010_SHA2_x64_WITH_MISSING with missing "SP1 +
								// KB2598139".
								installed = description;
								// WITH_MISSING is chosen whenever anything is listed as missing.
								rawValue = string.IsNullOrWhiteSpace(missing) ? "FAIL_Office_2010_SHA2_x64" : "FAIL_Office_2010_SHA2_x64_WITH_MISSING";
							}
						}
						else if (excel.fullInfo != null && excel.fullInfo.StartsWith("Excel14_x64_SP1")
							&& word.fullInfo == "Word14_x64_SP1" && powerpoint.fullInfo == "PowerPoint14_x64_SP1")
                        {
                            // SP1 starts as a pass. It turns into ALERT_Office_12_14_x64 only when
                            // the KB2598139 check applies and the update is absent.
                            rawValue = "PASS_Office_12_14_x64";
                            description = "Office 2010 SP1 64-bit{0}";

                            // For example, "Excel14_x64_SP1_KB2598139" leaves "_KB2598139", which
                            // adds " + KB2598139" to the description and keeps PASS. The helper
                            // then returns null, and the SHA2 block is skipped.
                            var onlyKB = excel.fullInfo.Replace("Excel14_x64_SP1", string.Empty);
							var hasOnlyKB2598139 = false;
							if (onlyKB.Contains(_kb2598139))
							{
								description += " + " + _kb2598139;
								hasOnlyKB2598139 = true;
							}
							if (IsCheckingKB2598139Required())
							{
								var res = GetResultForKB2598139(onlyKB, "Office_12_14_x64", description);
								if (res != null)
								{
									rawValue = res["rawValue"];
									installed = res["installed"];
									// This replaces missing entirely, which leaves only KB2598139.
									missing = res["missing"];
								}
							}

							// With the checks applying and no KB2598139, the helper sets missing
							// to "KB2598139". This yields the WITH_MISSING form, and installed
							// becomes the description "Office 2010 SP1 64-bit{0}".
							if (!hasOnlyKB2598139 && ShouldBlockInstallationForSHA2(excel.versionNumber))
							{
								installed = description;
								rawValue = string.IsNullOrWhiteSpace(missing) ? "FAIL_Office_2010_SHA2_x64" : "FAIL_Office_2010_SHA2_x64_WITH_MISSING";
							}
						}
						else if (excel.fullInfo == "Excel14_x64_SP2" && word.fullInfo == "Word14_x64_SP2" && powerpoint.fullInfo == "PowerPoint14_x64_SP2")
                        {
                            // SP2 passes without any KB2598139 or SHA2 handling, and all three
                            // keys must match exactly. The next branch allows only the KB2597986
                            // patch on Excel.
                            rawValue = "PASS_Office_12_14_x64";
                            description = "Office 2010 SP2 64-bit{0}";
                        }
                        else if (excel.fullInfo == "Excel14_x64_SP2_KB2597986" && word.fullInfo == "Word14_x64_SP2" && powerpoint.fullInfo == "PowerPoint14_x64_SP2")
                        {
                            rawValue = "PASS_Office_12_14_x64";
                            description = "Office 2010 SP2 64-bit{0} + KB2597986";
                        }
                        else
                        {
                            // Any other key combination off Windows 10 is reported as unreadable
                            // data. One example is mixed bitness such as "Excel14_x64_SP1" with
                            // "Word14_x86_SP1".
                            rawValue = "ALERT_Unable_Retrieve_Data_x64";
                        }
                    }
					break;
				}
				// The x86 target repeats the first tests of the x64 branch, then accepts 32-bit
				// keys and alerts on 64-bit ones.
				case "x86":
					if (excel.fullInfo == "unknown" || word.fullInfo == "unknown" || powerpoint.fullInfo == "unknown" ||
						excel.fullInfo == "unabletoretrievedata" || word.fullInfo == "unabletoretrievedata" || powerpoint.fullInfo == "unabletoretrievedata" ||
						excel.fullInfo == null || word.fullInfo == null || powerpoint.fullInfo == null)
					{
						rawValue = "ALERT_Unable_Retrieve_Data_x86";
					}
					else if (excel.fullInfo == "sxs" || word.fullInfo == "sxs" || powerpoint.fullInfo == "sxs"
                        || (excel.version != null && word.version != null && powerpoint.version != null && ( excel.version != word.version || excel.version != powerpoint.version || word.version != powerpoint.version)))
					{
						rawValue = "ALERT_Office_SxS_x86";
					}
					else if (excel.fullInfo.Contains("validating") && word.fullInfo.Contains("validating") && powerpoint.fullInfo.Contains("validating"))
					{
						rawValue = "ALERT_Office_Validating_x86";
						description = "Solneto is currently validating Solneto Eikon with this Office version.";
					}
					else if (excel.fullInfo == "not_install" || word.fullInfo == "not_install" || powerpoint.fullInfo == "not_install")
					{
						rawValue = "ALERT_Office_Not_Installed_x86";
						if (excel.fullInfo == "not_install" && word.fullInfo == "not_install" && powerpoint.fullInfo == "not_install")
						{
							description = "Microsoft Office is not installed.";
						}
						else
						{
							// Here each installed app also shows its SP, for example "Excel 2010
							// SP1 32-bit PowerPoint is not installed. Word 2010 SP1 32-bit".
							var e = excel.fullInfo == "not_install" ? "Excel is not installed." : "Excel " + excel.version + (string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) + (!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit");
							var w = word.fullInfo == "not_install" ? "Word is not installed." : "Word " + word.version + (string.IsNullOrEmpty(word.sp) ? "" : " SP" + word.sp) + (!ShowBit(word.bit, word.version) ? "" : " " + word.bit + "-bit");
							var p = powerpoint.fullInfo == "not_install" ? "PowerPoint is not installed." : "PowerPoint " + powerpoint.version + (string.IsNullOrEmpty(powerpoint.sp) ? "" : " SP" + powerpoint.sp) + (!ShowBit(powerpoint.bit, powerpoint.version) ? "" : " " + powerpoint.bit + "-bit");
							description = e + " " + p + " " + w;
						}
					}
					else if (excel.fullInfo == "Excel15_x86_SP0" && word.fullInfo == "Word15_x86_SP0" && powerpoint.fullInfo == "PowerPoint15_x86_SP0")
					{
						rawValue = "PASS_Office_15_365_x86";
						description = "Office " + excel.version + " 32-bit{0}";
					}
					else if (excel.fullInfo == "Excel15_x86_SP0_KB2597986" && word.fullInfo == "Word15_x86_SP0" && powerpoint.fullInfo == "PowerPoint15_x86_SP0")
                    {
						// Only Excel may carry the KB2597986 patch, while Word and PowerPoint must
						// still be exact SP0 keys.
						rawValue = "PASS_Office_15_365_x86";
						description = "Office " + excel.version + " 32-bit{0} + KB2597986";
                    }
					else if (excel.fullInfo == "Excel15_x64_SP0" && word.fullInfo == "Word15_x64_SP0" && powerpoint.fullInfo == "PowerPoint15_x64_SP0")
                    {
						// 64-bit version 15 on an x86 target alerts rather than fails, and names
						// 32-bit Office as missing.
						rawValue = "ALERT_Office_15_365_x86";
                        installed = "Office " + excel.version +
                            (string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) +
                            (!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit{0}");
                        missing = "Office 32-bit";

                    }
                    else if (excel.fullInfo == "Excel15_x64_SP0_KB2597986")
                    {
                        rawValue = "ALERT_Office_15_365_x86";
						installed = "Office " + excel.version +
							(string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) +
							(!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit{0}");
						// Unlike the branch above, missing names the version, for example "Office
						// 2013 32-bit".
						missing = "Office " + excel.version + " 32-bit";
					}
					else if (excel.fullInfo == "Excel16_x86_SP0" && word.fullInfo == "Word16_x86_SP0" && powerpoint.fullInfo == "PowerPoint16_x86_SP0")
					{
						// Uses the same Office 16 rule as the x64 target: a standalone run, an
						// installer run or a product version of at least
						// _minEikonVersionForOffice2016 passes.
						rawValue = "FAIL_Eikon_Version_16_365_x86";
						if (CommonUtil.IsRunningInStandaloneVersion() || CommonUtil.IsRunningByInstaller() || _currEikonVersion >= _minEikonVersionForOffice2016)
						{
							rawValue = "PASS_Office_16_365_x86";
						}
						description = "Office " + excel.version + " 32-bit{0}";
					}
					else if (excel.fullInfo.StartsWith("Excel16_x64") && word.fullInfo.StartsWith("Word16_x64") && powerpoint.fullInfo.StartsWith("PowerPoint16_x64"))
					{
						// 64-bit Office 16 with any SP or patch on an x86 target alerts, with
						// 32-bit Office missing, when the Office 16 rule is met. Otherwise it
						// fails on the product version.
						if (CommonUtil.IsRunningInStandaloneVersion() || CommonUtil.IsRunningByInstaller() || _currEikonVersion >= _minEikonVersionForOffice2016)
						{
							rawValue = "ALERT_Office_15_365_x86";
							installed = "Office " + excel.version +
								(string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) +
								(!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit{0}");
							missing = "Office 32-bit";
						} 
                        else
                        {
                            rawValue = "FAIL_Eikon_Version_16_365_x86";
							description = "Office " + excel.version + " 32-bit{0}";
						}
					}
					else if (excel.fullInfo == "Excel365_x86_PASS" && word.fullInfo == "Word365_x86_PASS" && powerpoint.fullInfo == "PowerPoint365_x86_PASS")
					{
						// The 365 PASS keys pass for version 15 and apply the Office 16 rule for
						// version 16. The description uses moreInfo, for example "Office 365
						// (2013) 32-bit{0}".
						rawValue = "PASS_Office_15_365_x86";
						if (excel.versionNumber == "16")
						{
							rawValue = "FAIL_Eikon_Version_16_365_x86";
							if (CommonUtil.IsRunningInStandaloneVersion() || CommonUtil.IsRunningByInstaller() || _currEikonVersion >= _minEikonVersionForOffice2016)
							{
								rawValue = "PASS_Office_16_365_x86";
							}
						}
						description = "Office 365" + excel.moreInfo + " 32-bit{0}";
					}
					else if (excel.fullInfo == "Excel365_x86_ALERT" && word.fullInfo == "Word365_x86_ALERT" && powerpoint.fullInfo == "PowerPoint365_x86_ALERT")
					{
						var office365Name = _officeTitleMock ?? OfficeVersionUtils.GetOffice365Name();
						rawValue = "ALERT_Office_15_365_Unsupported_x86";
						description = office365Name + excel.moreInfo + " 32-bit{0}";
					}
					else if (excel.fullInfo == "Excel365_x64_PASS" && word.fullInfo == "Word365_x64_PASS" && powerpoint.fullInfo == "PowerPoint365_x64_PASS"
						  || excel.fullInfo == "Excel365_x64_ALERT" && word.fullInfo == "Word365_x64_ALERT" && powerpoint.fullInfo == "PowerPoint365_x64_ALERT")
					{
						// 64-bit Office 365 on an x86 target never passes. Version 15 alerts, and
						// version 16 alerts on platform when the Office 16 rule is met and
						// otherwise fails on the product version.
						if (excel.versionNumber == "16")
						{
							rawValue = "FAIL_Eikon_Version_16_365_x86";
							if (CommonUtil.IsRunningInStandaloneVersion() || CommonUtil.IsRunningByInstaller() || _currEikonVersion >= _minEikonVersionForOffice2016)
							{
								rawValue = "ALERT_Office_Platform_16_365_x86";
							}
						}
						else
						{
							rawValue = "ALERT_Office_15_365_x86";
						}
						installed = "Office 365" + excel.moreInfo +
                            " 64-bit{0}";
                        missing = "Office 32-bit";
                    }
					else
					{
						rawValue = "ALERT_Office_Not_Support_Win10_x86";
					}

					// Off Windows 10, the leftover cases are resolved into Not_Support, 12_14,
					// SHA2 or unreadable-data results. On Windows 10, the marker itself is
					// reported.
					if (!_isRunningOnWin10 && rawValue == "ALERT_Office_Not_Support_Win10_x86")
					{
						if (excel.fullInfo == "ExcelOld" || word.fullInfo == "WordOld" || powerpoint.fullInfo == "PowerPointOld")
						{
							rawValue = "ALERT_Office_Not_Support_x86";
						}
						else if (!String.IsNullOrWhiteSpace(excel.fullInfo)
                            && !String.IsNullOrWhiteSpace(word.fullInfo)
                            && !String.IsNullOrWhiteSpace(powerpoint.fullInfo)
                            && excel.fullInfo.StartsWith("Excel12_x86")
                            && word.fullInfo.StartsWith("Word12_x86")
                            && powerpoint.fullInfo.StartsWith("PowerPoint12_x86"))
                        {
                            rawValue = "ALERT_Office_Not_Support_x86";
                        }
                        else if (excel.fullInfo != null && excel.fullInfo.StartsWith("Excel14_x86_SP0")
							&& word.fullInfo == "Word14_x86_SP0" && powerpoint.fullInfo == "PowerPoint14_x86_SP0")
						{
							rawValue = "ALERT_Office_12_14_x86";
							var onlyKB = excel.fullInfo.Replace("Excel14_x86_SP0", string.Empty);
							var hasOnlyKB2598139 = false;
							var isSecondKBAdded = false;
                            // The KB number is stored in an instance field that is set on this
                            // path only.
                            _kb2405840 = "KB2405840";

                            // With no patch suffix, installed holds a "{0}" that the final
                            // string.Format fills.
                            if (string.IsNullOrWhiteSpace(onlyKB))
							{
                                // For example, sp "" and bit "32" give "Office 2010 32-bit{0}".
                                // When the KB2598139 check applies, missing becomes "KB2405840 +
                                // KB2598139", and if signatures are required the result becomes
                                // FAIL_Office_2010_SHA2_x86_WITH_MISSING.
                                installed = "Office " + excel.version +
                                (string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) +
                                (!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit{0}");
                                missing = _kb2405840;
								if (IsCheckingKB2598139Required())
								{
									missing += " + " + _kb2598139;
								}
								description = installed;

							}
							else
							{
								// With a patch suffix, the description is rebuilt from fixed text,
								// and each update found is appended in turn.
								description = "Office 2010 32-bit{0}";

								// For example, "_KB2405840" turns the result into
								// PASS_Office_12_14_x86 with the description "Office 2010
								// 32-bit{0} + KB2405840".
								if (onlyKB.Contains(_kb2405840))
								{
                                    rawValue = "PASS_Office_12_14_x86";
									description += " + " + _kb2405840;
                                }
								else
								{
									isSecondKBAdded = true;
									// Missing is still empty at this point, so KB2405840 is always
									// listed first.
									missing += _kb2405840;
								}

								// Read once here, and used only when KB2598139 is absent from the
								// suffix.
								var isCheckingKB2598139Required = IsCheckingKB2598139Required();
								if (onlyKB.Contains(_kb2598139))
								{
									description += " + " + _kb2598139;
									hasOnlyKB2598139 = true;
								}
								else if(isCheckingKB2598139Required)
								{
									// Here installed is taken from description rather than from
									// the helper's result.
									var res = GetResultForKB2598139(onlyKB, "Office_12_14_x86", description);
									if (res != null)
									{
										// The helper's rawValue is ALERT_Office_12_14_x86, which
										// also overrides a PASS set by KB2405840 above.
										rawValue = res["rawValue"];
										// The " + " separator is added only when KB2405840 is
										// already in missing.
										missing += (isSecondKBAdded ? " + " : string.Empty) + _kb2598139;
									}
								}
								// Both branches leave installed equal to description, including
								// the "{0}" placeholder.
								installed = description;
							}

							// For example, the suffix "_KB2405840" with the checks applying gives
							// missing "KB2598139". If signatures are required, it then gives
							// FAIL_Office_2010_SHA2_x86_WITH_MISSING.
							if (!hasOnlyKB2598139 && ShouldBlockInstallationForSHA2(excel.versionNumber))
							{
                                installed = description;
                                rawValue = string.IsNullOrWhiteSpace(missing) ? "FAIL_Office_2010_SHA2_x86" : "FAIL_Office_2010_SHA2_x86_WITH_MISSING";
                            }
						}
						else if (excel.fullInfo != null && excel.fullInfo.StartsWith("Excel14_x86_SP1")
							&& word.fullInfo == "Word14_x86_SP1" && powerpoint.fullInfo == "PowerPoint14_x86_SP1")
						{
							// Follows the same flow as the x64 SP1 branch. It passes by default,
							// becomes ALERT with missing "KB2598139" when the check applies and
							// the update is absent, and takes the SHA2 failure on top when
							// signatures are required.
							rawValue = "PASS_Office_12_14_x86";
							description = "Office 2010 SP1 32-bit{0}";

							var onlyKB = excel.fullInfo.Replace("Excel14_x86_SP1", string.Empty);
							var hasOnlyKB2598139 = false;
							if (onlyKB.Contains(_kb2598139))
							{
								description += " + " + _kb2598139;
								hasOnlyKB2598139 = true;
							}
							if (IsCheckingKB2598139Required())
							{
								var res = GetResultForKB2598139(onlyKB, "Office_12_14_x86", description);
								if (res != null)
								{
									rawValue = res["rawValue"];
									installed = res["installed"];
									missing = res["missing"];
								}
							}

							if (!hasOnlyKB2598139 && ShouldBlockInstallationForSHA2(excel.versionNumber))
							{
								installed = description;
								rawValue = string.IsNullOrWhiteSpace(missing) ? "FAIL_Office_2010_SHA2_x86" : "FAIL_Office_2010_SHA2_x86_WITH_MISSING";
							}
                        }
						else if (excel.fullInfo == "Excel14_x86_SP2" && word.fullInfo == "Word14_x86_SP2" && powerpoint.fullInfo == "PowerPoint14_x86_SP2")
						{
							// SP2, and the SP2 key with only KB2597986 on Excel, pass without any
							// KB2598139 or SHA2 check.
							rawValue = "PASS_Office_12_14_x86";
							description = "Office 2010 SP2 32-bit{0}";
                        } 
                        else if (excel.fullInfo == "Excel14_x86_SP2_KB2597986" && word.fullInfo == "Word14_x86_SP2" && powerpoint.fullInfo == "PowerPoint14_x86_SP2")
                        {
							rawValue = "PASS_Office_12_14_x86";
							description = "Office 2010 SP2 32-bit{0} + KB2597986";
						}
						else if (excel.fullInfo.Contains("x64") && word.fullInfo.Contains("x64") && powerpoint.fullInfo.Contains("x64"))
						{
                            // Any 64-bit 2007 or 2010 keys on an x86 target alert with 32-bit
                            // Office missing. For example, "Excel12_x64_SP3" gives installed
                            // "Office 2007 SP3", because ShowBit hides the bit and its "{0}" for
                            // 2007.
                            rawValue = "ALERT_Office_12_14_x86";
                            installed = "Office " + excel.version +
                            (string.IsNullOrEmpty(excel.sp) ? "" : " SP" + excel.sp) +
                            (!ShowBit(excel.bit, excel.version) ? "" : " " + excel.bit + "-bit{0}");
                            missing = "Office 32-bit";
                        }
                        else
                        {
							// Everything else, such as mixed bitness between the apps, is reported
							// as unreadable data.
							rawValue = "ALERT_Unable_Retrieve_Data_x86";
						}
					}
					break;
			}
			// Every "{0}" placed in description or installed is filled here with " Click-to-Run",
			// or with nothing when ClickToRun is null or empty. Missing is not formatted, so it
			// must never carry a "{0}".
			return new ValidationResult() { rawValue = rawValue, description = string.Format(description, string.IsNullOrEmpty(ClickToRun) ? "" : " " + ClickToRun),
                installed = string.Format(installed, string.IsNullOrEmpty(ClickToRun) ? "" : " " + ClickToRun), missing = missing };
        }

        /// <summary>
        /// Both conditions must hold: the product-version or run-mode rule of ShouldFailForSHA2,
        /// and a RequireAddinSig value of 1 for the given Office version. Callers pass
        /// excel.versionNumber, such as "14".
        /// </summary>
        protected virtual bool ShouldBlockInstallationForSHA2(string excelVersion)
        {
            return ShouldFailForSHA2() && IsRequiredAppTobeSignedInOffice(excelVersion);
        }

        /// <summary>
        /// For example, officeVersion "14" builds keys such as
        /// "SOFTWARE\policies\Microsoft\Office\14.0\Excel\Security" and the same paths without
        /// "policies". The method returns true as soon as one RequireAddinSig value equals 1, and
        /// false otherwise or on any exception.
        /// </summary>
        protected virtual bool IsRequiredAppTobeSignedInOffice(string officeVersion)
        {
            try
            {
                var officePolicies = new[]
                {
                    string.Format("SOFTWARE\\policies\\Microsoft\\Office\\{0}.0\\Excel\\Security", officeVersion),
                    string.Format("SOFTWARE\\policies\\Microsoft\\Office\\{0}.0\\Word\\Security", officeVersion),
                    string.Format("SOFTWARE\\policies\\Microsoft\\Office\\{0}.0\\PowerPoint\\Security", officeVersion)
                };

                var subKeyNames = new[]
                {
                    string.Format("SOFTWARE\\Microsoft\\Office\\{0}.0\\Excel\\Security", officeVersion),
                    string.Format("SOFTWARE\\Microsoft\\Office\\{0}.0\\Word\\Security", officeVersion),
                    string.Format("SOFTWARE\\Microsoft\\Office\\{0}.0\\PowerPoint\\Security", officeVersion)
                };

                // The view follows the OS bitness, not Office's bitness.
                var viewType = OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32;
                object value = null;
                // The lookup order is machine policy, then user policy, then machine settings,
                // then user settings. The first value equal to 1 decides.
                foreach(var item in officePolicies)
                {
                    value = GetRegistryValue(RegistryHive.LocalMachine, viewType, item, "RequireAddinSig");
                    // The cast assumes a DWORD. Any other value type throws, and the catch below
                    // turns that into false.
                    if (value != null && ((int)value) == 1)
                    {
                        return true;
                    }
                }
                // This loop reads officePolicies again, but under CurrentUser.
                foreach (var item in officePolicies)
                {
                    value = GetRegistryValue(RegistryHive.CurrentUser, viewType, item, "RequireAddinSig");
                    if (value != null && ((int)value) == 1)
                    {
                        return true;
                    }
                }
                // The non-policy settings are read only after all six policy lookups have found no
                // 1.
                foreach (var item in subKeyNames)
                {
                    value = GetRegistryValue(RegistryHive.LocalMachine, viewType, item, "RequireAddinSig");
                    if (value != null && ((int)value) == 1)
                    {
                        return true;
                    }
                }
                // User settings are the last place searched.
                foreach (var item in subKeyNames)
                {
                    value = GetRegistryValue(RegistryHive.CurrentUser, viewType, item, "RequireAddinSig");
                    if (value != null && ((int)value) == 1)
                    {
                        return true;
                    }
                }
                // Reached when all twelve lookups returned null or a value other than 1.
                return false;
            }
            catch(System.Exception)
            {
                // This includes an InvalidCastException from a non-integer value, which ends the
                // search even if a later key holds 1.
                return false;
            }
        }
 
        /// <summary>
        /// Missing hive, key or value, and any access error, all return null.
        /// </summary>
        protected virtual object GetRegistryValue(RegistryHive hive, RegistryView viewType, string subkeyName, string name)
        {
            try
            {
                // The using blocks dispose both keys. A missing subkey makes OpenSubKey return
                // null, which falls through to the null return.
                using (var localKey = RegistryKey.OpenBaseKey(hive, viewType))
                {
                    using (var regKey = localKey.OpenSubKey(subkeyName))
                    {
                        if (regKey != null)
                        {
                            // GetValue returns null when the key exists but has no value of that
                            // name, and a DWORD comes back boxed as an int.
                            return regKey.GetValue(name);
                        }
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A virtual wrapper around CommonUtil, so a derived class can change the answer.
        /// </summary>
        protected virtual bool IsRunningInStandaloneVersion()
        {
            return CommonUtil.IsRunningInStandaloneVersion();
        }

        protected virtual bool IsRunningByInstaller()
        {
            return CommonUtil.IsRunningByInstaller();
        }

        protected virtual bool ShouldFailForSHA2()
        {
            // The test !(a < b) is the same as a >= b. IsCheckingKB2598139Required applies the
            // identical condition.
            return CommonUtil.IsRunningInStandaloneVersion()
                || CommonUtil.IsRunningByInstaller()
                || !(_currEikonVersion < _minEikonVersionForSHA2);
        }

        /// <summary>
        /// Uses the same condition as ShouldFailForSHA2. Unless one of them is overridden, the
        /// KB2598139 check runs in every case where the SHA2 block can fail.
        /// </summary>
        protected virtual bool IsCheckingKB2598139Required()
        {
            return CommonUtil.IsRunningInStandaloneVersion()
				|| CommonUtil.IsRunningByInstaller()
				|| !(_currEikonVersion < _minEikonVersionForSHA2);
        }
        /// <summary>
        /// Returns null when KB2598139 is one of the underscore-separated parts of onlyKB.
        /// Otherwise it returns a dictionary with installed set to description, missing set to
        /// "KB2598139", and rawValue set to "ALERT_" plus officePlatform, such as
        /// "ALERT_Office_12_14_x86".
        /// </summary>
        static Dictionary<string, string> GetResultForKB2598139(string onlyKB, string officePlatform, string description)
        {
            // A suffix such as "_KB2598139" splits into "" and "KB2598139". Split always returns
            // at least one element, so the length test always holds.
            var arrOfKB = onlyKB.Split('_');
			// An exact part match is required. "_KB2597986_KB2598139" splits into "", "KB2597986"
			// and "KB2598139" and returns null, while "_KB25981390" does not match.
			var hasKB2598139 = arrOfKB.Length > 0 && arrOfKB.Any(item => item == _kb2598139);
            if(hasKB2598139)
            {
                // Null tells the caller that KB2598139 is present and that its results should stay
                // unchanged.
                return null;
            }

            var res = new Dictionary<string, string>()
            {
                      { "installed", description}
                    , { "missing",_kb2598139}
                    , { "rawValue", "ALERT_" + officePlatform}
                };

            return res;
        }
    }
}
