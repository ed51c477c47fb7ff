/*
 * Detects installed VBA runtime versions and rates them against supported ranges. GetValue gathers
 * product facts from SystemTestProxy and fills _versionList from DLL paths registered under
 * SOFTWARE\Microsoft\VBA in both registry views, plus one click-to-run install folder.
 * ProcessValue builds RawValue from that list, picks a status through an ordered chain of range
 * checks, and for unsupported cases adds a download link chosen by OS bitness to the
 * recommendation. The internal _excel, _version and _isOS64bit properties inject detections into
 * the same list and state. RunTestCase runs GetValue, ProcessValue and variable replacement in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.External;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    [Eikon4RequiredAttribute]
    public class VBAVersion : BaseTestCase<string>
    {
        public const string valueNotInstalled = "NOT_INSTALLED";

        /// <summary>
        /// Registry value names under this key each hold a DLL path, and the file version of that
        /// DLL is taken as the VBA version.
        /// </summary>
        private const string vbaDllRegKeyBase = "SOFTWARE\\Microsoft\\VBA";
        private const string oldVBAllRegKeyValue = "VbeDllPath";
        private const string vba6DllRegKeyValue = "Vbe6DllPath";
        private const string vba7RegKeyValue = "Vbe7DllPath";
        private const string vba71RegKeyValue = "Vbe71DllPath";
        /// <summary>
        /// Format pattern whose {0} callers fill with "15.0" or with an empty string.
        /// </summary>
        private const string office365RegPath = @"SOFTWARE\Microsoft\Office\{0}\ClickToRun";
        /// <summary>
        /// The ranges are inclusive at both ends (see IsVersionWithinRange), so 6.4 and 7.1 both
        /// count as supported.
        /// </summary>
        public static readonly Version minSupportedVersionX86 = new Version("6.4");
        public static readonly Version maxSupportedVersionX86 = new Version("7.1");
        public static readonly Version minSupportedVersionX64 = new Version("6.4");
        public static readonly Version maxSupportedVersionX64 = new Version("7.1");
        /// <summary>
        /// Versions at or above this threshold get a 32-bit or 64-bit suffix in
        /// VBAVersionInstalled.ToString, and lower ones print bare.
        /// </summary>
        private static readonly Version minVersionX64 = new Version("7.0");

        public ExcelTarget excelTarget;
        public bool isInstalled;
        public string excelTargetToInstall = "";
        public bool isOS64bit;
        /// <summary>
        /// Set only in FindInstalledVBAVersions, and only after the click-to-run probe has found a
        /// DLL.
        /// </summary>
        public bool isOffice365;

        private static readonly string[] vbaDllRegKeyValueList = new string[]
        {
            oldVBAllRegKeyValue,
            vba6DllRegKeyValue,
            vba7RegKeyValue,
            vba71RegKeyValue
        };
        /// <summary>
        /// Every detection for this instance, in discovery order: registry value names in list
        /// order, each read in the 32-bit view and then the 64-bit view, followed by the
        /// click-to-run entry. The list is never cleared, so each GetValue call appends to it.
        /// </summary>
        List<VBAVersionInstalled> _versionList = new List<VBAVersionInstalled>();
       
        private string _excelTargetMock;
        /// <summary>
        /// Injection hook. Each assignment to this property or to _version appends an entry when
        /// both are non-null, so setting both adds one entry and later assignments add more. A
        /// target other than "x64" or "x86" adds nothing.
        /// </summary>
        internal string _excel
        {
            get { return _excelTargetMock; }
            set
            {
                _excelTargetMock = value;
                if (_versionMock != null && _excelTargetMock != null)
                {
                    switch (_excelTargetMock)
                    {
                        case "x64":
                            _versionList.Add(new VBAVersionInstalled(_versionMock, ExcelTarget.x64));
                            break;
                        case "x86":
                            _versionList.Add(new VBAVersionInstalled(_versionMock, ExcelTarget.x86));
                            break;
                    }
                }
            }
        }

        private string _isProductInstallMock;
        internal string _isProductInstall
        {
            get { return _isProductInstallMock; }
            set { _isProductInstallMock = value; }
        }


        private string _isOS64bitMock;
        internal string _isOS64bit
        {
            get { return _isOS64bitMock; }
            // Stores "true" only when the value parses to 64, so "64" gives "true" and "32" gives
            // "false". Null converts to 0 and gives "false", while non-numeric text makes
            // Convert.ToInt32 throw.
            set { _isOS64bitMock = Convert.ToInt32(value) == 64 ? "true" : "false"; }
        }

        private string _versionMock;
        internal string _version
        {
            get { return _versionMock; }
            set
            {
                _versionMock = value;
                if (_versionMock != null && _excelTargetMock != null)
                {
                    switch (_excelTargetMock)
                    {
                        case "x64":
                            _versionList.Add(new VBAVersionInstalled(_versionMock, ExcelTarget.x64));
                            break;
                        case "x86":
                            _versionList.Add(new VBAVersionInstalled(_versionMock, ExcelTarget.x86));
                            break;
                    }
                }
            }
        }

        public VBAVersion() : base("VBAVERSION")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_110;
            _groupId = "#group.prerequisites.software";
            _testId = "110";
            _groupName = "Prerequisites";
        }

        protected override void GetValue()
        {
            // These facts come from the shared SystemTestProxy instance; of the fields set here,
            // ProcessValue reads only isOS64bit.
            isInstalled = SystemTestProxy.Instance.EikonDMInfo.IsInstalled;
            excelTarget = SystemTestProxy.Instance.EikonDMInfo.Product.ExcelTarget;
            excelTargetToInstall = SystemTestProxy.Instance.EikonDMInfo.ExcelTargetToInstall;
            isOS64bit = OSInfoUtils.Is64Bit();
            // Appends to _versionList without clearing it first.
            FindInstalledVBAVersions();
            
        }

        protected override string RunTestCase()
        {
            try
            {
                GetValue();
                ProcessValue();
                ReplaceVariablesWrapper();
                return Description.Trim();
            }
            catch (Exception ex)
            {
                Logger.Error("VBAVersion.RunTestCase() : Failed with an exception: " + ex.Message);
                return "";
            }
        }

        protected override void ProcessValue()
        {
            bool addARI = false;
            _recommendation = Messages.Messages.TESTMSG_DC_RECOMMANDATION_TEST_110;

            if (_versionList.Count > 0)
            {
                // Example: entries 6.5 (x86) and 7.1 (x64) join to "6.5, 7.1 (64-bit)", because
                // only versions at or above 7.0 carry a suffix.
                RawValue = string.Join(", ", _versionList.Select(vbaVersionInstalled => vbaVersionInstalled.ToString()));
                // Drops the last character, which for a suffixed entry is the closing parenthesis,
                // and appends a click-to-run note. This keeps the bitness inside the new
                // parenthesis, so "7.1 (32-bit)" ends with the note before ")".
                if (isOffice365)
                {
                    //Let users know the tool supports office365
                    RawValue = RawValue.Substring(0, RawValue.Length - 1) + " for Office 365)";
                }
                _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_VERSION_110;

                // The checks run in this order and the first match wins, so an in-range x86 entry
                // outranks everything else. Example: x86 7.1 plus x64 7.1 gives ok, while x64 7.1
                // alone passes the four earlier checks and lands in the fifth branch as a warning
                // with the link added.
                if (IsAnyVersionSupported(minSupportedVersionX86, maxSupportedVersionX86, ExcelTarget.x86)) //we should only have the supported version here for x86 detection
                {
                    //Installed on x86 so far
                    _status = TestStatus.ok;
                    // When the click-to-run flag is set and the list holds just one entry, even an
                    // in-range version is downgraded to a warning and gets the link.
                    if (isOffice365 && _versionList.Count == 1)
                    {
                        _status = TestStatus.warning;
                        addARI = true;
                    }
                }
                else if (IsAnyVersionNewer(maxSupportedVersionX86,ExcelTarget.x86)) //this should only happen with more recent version coming
                {
                    //Installed on x86
                    _status = TestStatus.info;
                }
                else if (IsAnyVersionNewer(maxSupportedVersionX64, ExcelTarget.x64))
                {
                    //Installed on x64 //we should not have any more recent version here as VBA 71 was the last one
                    _status = TestStatus.info;
                    addARI = true;
                }
                else if (IsAnyVersionLower(minSupportedVersionX86,ExcelTarget.x86))
                {
                    //Installed on x86
                    _status = TestStatus.warning;
                }
                else if (IsAnyVersionSupported(minSupportedVersionX64, maxSupportedVersionX64,ExcelTarget.x64)) //we should only have the supported version here for x64 detection
                {
                    //Installed on x64
                    _status = TestStatus.warning;
                    addARI = true;
                }
                else
                {
                    // Reached when entries exist but none matches a branch, such as an x64-only
                    // 6.0. That case is reported exactly like finding no VBA at all.
                    RawValue = "Not installed";
                    _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_CANNOT_DETERMINE_VBA_VERSION_110;
                    _status = TestStatus.warning;
                    addARI = true;
                }
            }
            else
            {
                RawValue = "Not installed";
                _description = Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_RSTPLUGIN_PREREQUISITES_VBA_CANNOT_DETERMINE_VBA_VERSION_110;
                _status = TestStatus.warning;
                addARI = true;
            }

            //Fetch the url if the VBA version found is not a supported one
            if (addARI)
            {
                // An injected bitness replaces the detected one, and it affects only the choice of
                // link below.
                if (_isOS64bitMock != null)
                {
                    isOS64bit = Convert.ToBoolean(_isOS64bitMock);
                }

                var pathVBA71AndCommonControlX64 =  "https://cdn.example/public/packages/EikonOther/VBA71-32bit_CommonControl-64bit_x64.exe";
                var pathVBA71AndCommonControlX86 = "https://cdn.example/public/packages/EikonOther/VBA71-32bit_CommonControl-32bit_x86.exe";
                
                // The link follows the OS bitness, not the bitness of the detected VBA.
                var pathVBA71AndCommonControl = (isOS64bit ? pathVBA71AndCommonControlX64 : pathVBA71AndCommonControlX86);

                // For click-to-run installs the recommendation is replaced outright; otherwise the
                // link text is appended to the default recommendation set at the top.
                if (isOffice365)
                {
                    _recommendation = Messages.Messages.TESTMSG_DC_RECOMMANDATION_X64_TEST_110_OFFICE365_NOT_SUPPORTED + "<a href='"+ pathVBA71AndCommonControl +"'>supported VBA version</a>.";
                }
                else
                {
                    _recommendation += " " + Messages.Messages.TESTMSG_DC_RECOMMANDATION_X64_TEST_110_NOVBA71 +
                                       "<a href='" + pathVBA71AndCommonControl + "'>this location</a>.";
                }
            }
        }

        private void FindInstalledVBAVersions()
        {
            string version;
            foreach (string regKeyValue in vbaDllRegKeyValueList)
            {
                // Each value name is read in the 32-bit view, and on a 64-bit OS also in the
                // 64-bit view, with entries tagged x86 or x64 by view. A path present in both
                // views therefore yields two entries.
                version = GetVBAVersion(Microsoft.Win32.RegistryView.Registry32, regKeyValue);
                if (!string.IsNullOrEmpty(version))
                {
                    _versionList.Add(new VBAVersionInstalled(version, ExcelTarget.x86));
                }

                if (OSInfoUtils.Is64Bit())
                {
                    version = GetVBAVersion(Microsoft.Win32.RegistryView.Registry64, regKeyValue);
                    if (!string.IsNullOrEmpty(version))
                    {
                        _versionList.Add(new VBAVersionInstalled(version, ExcelTarget.x64));
                    }
                }
            }

            bool is64Bit;
            // The click-to-run probe adds at most one entry, tagged by where its DLL was found.
            version = GetVBAVersionFor365(out is64Bit);

            if (!string.IsNullOrEmpty(version))
            {
                _versionList.Add(new VBAVersionInstalled(version, (is64Bit ? ExcelTarget.x64 : ExcelTarget.x86)));
                this.isOffice365 = IsOffice365();
            }
        }

        /// <summary>
        /// True when the versioned click-to-run key has an install path, or when the click-to-run
        /// configuration's ProductReleaseIds contains "365". The registry view follows OS bitness.
        /// </summary>
        private static bool IsOffice365()
        {
            RegistryView officeRegView = OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32;
            string clickToRunInstallPath = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, string.Format(office365RegPath, @"15.0"), "InstallPath", officeRegView);

            if (!string.IsNullOrWhiteSpace(clickToRunInstallPath))
                return true;
            string productReleaseIds = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Office\ClickToRun\Configuration", "ProductReleaseIds", officeRegView);
            return !string.IsNullOrWhiteSpace(productReleaseIds) && productReleaseIds.Contains("365");
        }

        public string GetVBAVersionFor365(out bool is64Bit, bool checkForOffice64BitOnly = false)
        {
            // Tries the "15.0" key first and falls back to the unversioned path through ??. If
            // both are null, the null concatenates as an empty string in the probe paths below.
            var clickToRunInstallPath = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, string.Format(office365RegPath, @"15.0"), "InstallPath", OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32)
                ?? RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, string.Format(office365RegPath, @""), "InstallPath", OSInfoUtils.Is64Bit() ? RegistryView.Registry64 : RegistryView.Registry32);

            // Checking for Office 365 Click-to-run Office 32 bit install location.
            var vbe7X86Path = clickToRunInstallPath + string.Format(@"\root\vfs\ProgramFilesCommon{0}\Microsoft Shared\VBA\VBA7.1\VBE7.DLL", "X86");
            // The x86 DLL wins when present unless checkForOffice64BitOnly is set, and the x64
            // location is probed only on a 64-bit OS.
            if (File.Exists(vbe7X86Path) && !checkForOffice64BitOnly)
            {
                is64Bit = false;
                return GetDllVersion(vbe7X86Path);
            }

            if (OSInfoUtils.Is64Bit())
            {
                // Checking for Office 365 Click-to-run Office 64 bit install location.
                var vbe7X64Path = clickToRunInstallPath + string.Format(@"\root\vfs\ProgramFilesCommon{0}\Microsoft Shared\VBA\VBA7.1\VBE7.DLL", "X64");
                if (File.Exists(vbe7X64Path))
                {
                    is64Bit = true;
                    return GetDllVersion(vbe7X64Path);
                }
            }

            // When nothing is found, the version is null and is64Bit is false, and
            // FindInstalledVBAVersions skips it.
            is64Bit = false;
            return null;
        }

        private string GetVBAVersion(RegistryView regView, string regKeyValue)
        {
            var vbaDllRegPath = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, vbaDllRegKeyBase, regKeyValue, regView);
            // A missing registry value means this variant is absent. A value that points at a
            // missing or unreadable file returns null from GetDllVersion instead.
            if (vbaDllRegPath == null)
            {
                return null;
            }

            return GetDllVersion(vbaDllRegPath);
        }

        private static string GetDllVersion(String dllPath)
        {
            try
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(dllPath);
                string versionString = string.Format("{0}.{1}", versionInfo.FileMajorPart, versionInfo.FileMinorPart);
                return versionString;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Considers only entries of the given target. A version string that Version cannot parse
        /// throws here.
        /// </summary>
        private bool IsAnyVersionSupported(Version minVersion, Version maxVersion,ExcelTarget excelTarget)
        {
            foreach (VBAVersionInstalled vbaVersionInstalled in _versionList)
            {
                if (vbaVersionInstalled.excelTarget == excelTarget)
                {
                    if (IsVersionWithinRange(minVersion, maxVersion, new Version(vbaVersionInstalled.version)))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The comparison is strict, so 7.1 is not newer than a maximum of 7.1, but 7.2 is.
        /// </summary>
        public bool IsAnyVersionNewer(Version maxVersion, ExcelTarget excelTarget)
        {
            foreach (VBAVersionInstalled vbaVersionInstalled in _versionList)
            {
                if (vbaVersionInstalled.excelTarget == excelTarget)
                {
                    if (new Version(vbaVersionInstalled.version) > maxVersion)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The comparison is strict, so 6.3 is below a minimum of 6.4, but 6.4 is not.
        /// </summary>
        private bool IsAnyVersionLower(Version minVersion, ExcelTarget excelTarget)
        {
            foreach (VBAVersionInstalled vbaVersionInstalled in _versionList)
            {
                if (vbaVersionInstalled.excelTarget == excelTarget)
                {
                    if (new Version(vbaVersionInstalled.version) < minVersion)
                        return true;
                }
            }

            return false;
        }

        private bool IsVersionWithinRange(Version minVersion, Version maxVersion, Version versionToCheck)
        {
            return versionToCheck >= minVersion && versionToCheck <= maxVersion;
        }

        /// <summary>
        /// True when any entry has this target, whatever its version.
        /// </summary>
        public bool IsAnyVersionSupportedExcelTarget(ExcelTarget excelTarget)
        {
            foreach (var version in _versionList)
            {
                if (version.excelTarget == excelTarget)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Version equality compares all parts. "7.1" parses with unset build and revision, so it
        /// equals new Version(7, 1) but not new Version(7, 1, 0).
        /// </summary>
        public bool IsVersionSupported(Version VbaVersion, ExcelTarget excelTarget)
        {
            foreach (var version in _versionList)
            {
                if (version.excelTarget == excelTarget && VbaVersion == new Version(version.version))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs detection only, without ProcessValue, and each call adds further entries to the
        /// list.
        /// </summary>
        public void FindVbaVersion()
        {
           GetValue();
        }


        /// <summary>
        /// One detection: the trimmed version text plus the target it was found under. Callers
        /// check for null or empty before constructing it, since Trim needs a non-null string.
        /// </summary>
        class VBAVersionInstalled
        {
            public readonly string version;
            public readonly ExcelTarget excelTarget;

            public VBAVersionInstalled(string version, ExcelTarget excelTarget)
            {
                this.version = version.Trim();
                this.excelTarget = excelTarget;
            }

            public override string ToString()
            {
                if (string.IsNullOrWhiteSpace(version))
                    return string.Empty;

                // The suffix follows the stored target, so "7.1" under x86 prints "7.1 (32-bit)"
                // while "6.5" prints bare.
                if (IsBitsIncluded())
                {
                    if (ExcelTarget.x64 == excelTarget)
                    {
                        return string.Format("{0} (64-bit)", version);
                    }
                    else
                    {
                        return string.Format("{0} (32-bit)", version);
                    }
                }
                else
                {
                    return version;
                }
            }

            private bool IsBitsIncluded()
            {
                try
                {
                    Version versionAsVersion;
                    // Unparseable text such as "abc" gives false, so it prints without a suffix.
                    if (Version.TryParse(version, out versionAsVersion))
                    {
                        return versionAsVersion >= minVersionX64;
                    }
                    return false;
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }
        }
    }
}
