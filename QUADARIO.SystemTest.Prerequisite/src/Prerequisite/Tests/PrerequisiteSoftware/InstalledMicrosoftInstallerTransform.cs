/*
 * Reports whether a Windows Installer transform is registered for any product code in a fixed set.
 * It looks for a "Transforms" value under each product's key in the machine-wide and per-user
 * installer registries. GetValue maps the outcome to one of the three raw values registered in
 * CreateResultList: none found (pass), found but the machine matches an ignore rule (pass), or
 * found (error). On a 64-bit OS the 64-bit codes are probed in the 64-bit registry view before the
 * shared codes are probed in the 32-bit view. Any registry failure counts as nothing found.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace QUADARIO.SystemTest.Prerequisite.Tests.PrerequisiteSoftware
{
    /// <summary>
    /// Check if any Microsoft Transform (.mst) is currently installed.
    /// </summary>
    public class InstalledMicrosoftInstallerTransform : Test
    {
        /// <summary>
        /// Per-machine product registrations; each product code is appended as a subkey name.
        /// </summary>
        private const string HklmPath = @"SOFTWARE\Classes\Installer\Products\";
        /// <summary>
        /// Per-user counterpart of HklmPath, searched only when the machine-wide key has no match.
        /// </summary>
        private const string HkcuPath = @"Software\Microsoft\Installer\Products";
        /// <summary>
        /// Read with GetValue, so this is a value under the product key, not a subkey; only its
        /// presence matters.
        /// </summary>
        private const string KeyName = "Transforms";

        ///<summary>
        ///<para>Eikon 32-Bit</para>
        ///</summary>
        private const string EikonX86 = "4DBA7C9154440B84D920A507D6806088";

        ///<summary>
        /// <para>Eikon 64-Bit</para>
        ///</summary>
        private const string EikonX64 = "87827B668D3B9B4498440437BF4102E8";

        ///<summary>
        /// <para>Datastream 32-Bit</para>
        ///</summary>
        private const string DatastreamX86 = "1B08A9FB26D675E4B95AC4B9E88BB5A1";

        ///<summary>
        /// <para>Datastream 64-Bit</para>
        ///</summary>
        private const string DatastreamX64 = "4B7565580F1A42D4A914EC9209864B9C";

        ///<summary>
        /// <para>InsertLink 32-Bit</para>
        ///</summary>
        private const string InsertlinkX86 = "02340EEC03AF4684F890C97CFA1D9B07";

        ///<summary>
        /// <para>InsertLink 64-Bit</para>
        ///</summary>
        private const string InsertlinkX64 = "BB7EEF751C5941A459AF26FDC3B8EA7C";

        ///<summary>
        /// <para>Dealing Free Chinese International Introductory Edition 32-Bit</para>
        ///</summary>
        private const string ChineseX86 = "934EB3D831323BE4C97E69D4207BEF2A";

        ///<summary>
        /// <para>Eikon - Free Edition - Dealing Chinese 64-Bit</para>
        ///</summary>
        private const string ChineseX64 = "C0442937EDED2B64B8B31A84286A48DB";

        ///<summary>
        /// <para>Eikon Free - Dealing - Japanese 32-Bit</para>
        ///</summary>
        private const string JapaneseX86 = "CDF5E699371170E4FA142686B0DD7E0D";

        ///<summary>
        /// <para>Eikon Free - Dealing - Japanese 64-Bit</para>
        ///</summary>
        private const string JapaneseX64 = "5B33CF7EC208BFB4CA00107D1E0A924D";

        ///<summary>
        /// <para>EIKON - Regional Model COM Ver. 002.020.4.3 (32-bit) or (64-bit)</para>
        ///</summary>
        private const string RegionalModel = "D01FA0DE4C9FD50459374B9132F5783E";

        ///<summary>
        /// <para>RA and EIKON Trading Suite 3.9.2.5 (32-bit) or (64-bit)</para>
        ///</summary>
        private const string Trading = "696ABFFB68A387846AD451CB63DD84C3";

        ///<summary>
        /// <para>MS Professional Retail v12.5 (32-bit) or (64-bit)</para>
        ///</summary>
        private const string MsProRetail12 = "10D0A189A0CEF0E4AB7F0CD6B3C2A0F0";

        ///<summary>
        /// <para>MS Professional Institutional v13.2 (32-bit) or (64-bit)</para>
        ///</summary>
        private const string MsProRetail13 = "77F2864B30ACE5A428BF94A74879BF5A";

        ///<summary>
        /// <para>Transform for Morningstar Professional Retail</para>
        ///</summary>
        private const string MsProRetail14 = "7ECB5D536A8005342AF932C58631C8AE";

        ///<summary>
        /// <para>Morningstar Professional Institutional 13.2.2.177</para>
        ///</summary>
        private const string MsProInsti13 = "F43B59297C0505A46A3CFA63D93CE493";

        ///<summary>
        /// <para>Transform For Eikon - Morningstar Professional Institutional</para>
        ///</summary>
        private const string MsProInsti14 = "F43B59297C0505A46A3CFA63D93CE493";

        /// <summary>
        /// The results are registered here so the RawValue set by GetValue can later be matched to
        /// a status.
        /// </summary>
        public InstalledMicrosoftInstallerTransform()
        {
            _title = "Using Microsoft Transform: ";
            _groupId = "#group.prerequisites.software";
            _testId = "MSTInstalled";
            _defaultDescription = null;
            _defaultRecommendation = null;
            _groupName = "Prerequisites";
            CreateResultList();
        }

        protected override void GetValue()
        {
            // The ignore rules are consulted only after a transform is found; e.g. a transform
            // plus the ignore key gives "MSTIsInstalledButIgnored", which maps to Pass.
            RawValue = IsMstInstalledOnMachine() 
                    ? IsInTransformIgnoreList() ? "MSTIsInstalledButIgnored" : "MSTIsInstalled"
                    : "NoMSTInstalled";
        }

        private void CreateResultList()
        {
            // Both pass outcomes share one message id, while the error outcome also carries a
            // recommendation text.
            AddTestResult(new TestResult("NoMSTInstalled", "test.MSTInstallation.pass", TestStatus.Pass, "No Microsoft Transform is installed", null));
            AddTestResult(new TestResult("MSTIsInstalledButIgnored", "test.MSTInstallation.pass", TestStatus.Pass, "One or more Microsoft Transform is installed but ignored by an exception list.", null));
            AddTestResult(new TestResult("MSTIsInstalled", "test.MSTInstallation.failed", TestStatus.Error,
                "One or more Microsoft Transform is installed", "Eikon 4.0.37 and later does not use Microsoft Installer for installation. Your installation include a Microsoft Transforms file that applies specific customization that would be lost during upgrade.") );
        }

        /// <summary>
        /// Probed in the 32-bit view on every OS, including the codes that have no 64-bit
        /// counterpart.
        /// </summary>
        private readonly string[] _installedId = new string[]{
            EikonX86,
            DatastreamX86,
            InsertlinkX86,
            ChineseX86,
            JapaneseX86,
            RegionalModel,
            Trading,
            MsProRetail12,
            MsProRetail13,
            MsProRetail14,
            MsProInsti13,
            MsProInsti14
        };

        /// <summary>
        /// Probed only when Environment reports a 64-bit OS, and always in the 64-bit view.
        /// </summary>
        private readonly string[] _installedIdX64 = new string[]{
            EikonX64,
            DatastreamX64,
            InsertlinkX64,
            ChineseX64,
            JapaneseX64
        };

        private bool IsMstInstalledOnMachine()
        {
            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    // Any stops at the first code with a transform, and the 32-bit list is then
                    // skipped.
                    if (_installedIdX64.Any(regId => IsTransformKeyExist(regId, RegistryView.Registry64)))
                    {
                        return true;
                    }
                }

                return _installedId.Any(regId => IsTransformKeyExist(regId, RegistryView.Registry32));
            }
            catch (Exception)
            {
                // A failure here makes the test report that no transform is installed.
                return false;
            }
        }

        private static bool IsTransformKeyExist(string regId, RegistryView registryView)
        {
            // Path.Combine inserts the backslash when it is missing, so HklmPath with its trailing
            // separator and HkcuPath without one produce the same form.
            var installedIdPath = Path.Combine(HklmPath, regId);
            // The same registry view is applied to both the LocalMachine and CurrentUser hives.
            if (IsKeyExistsInRegistry(Microsoft.Win32.RegistryHive.LocalMachine, installedIdPath, KeyName, registryView))
            {
                return true;
            }

            installedIdPath = Path.Combine(HkcuPath, regId);
            return IsKeyExistsInRegistry(Microsoft.Win32.RegistryHive.CurrentUser, installedIdPath, KeyName, registryView);
        }

        private static bool IsKeyExistsInRegistry(RegistryHive hive, string keyPath, string keyName, RegistryView regView)
        {
            try
            {
                // The base key for the requested view is opened first, so the subkey lookup
                // follows that view rather than the process's own bitness.
                var hk = RegistryKey.OpenBaseKey(hive, regView);
                hk = hk.OpenSubKey(keyPath, false);

                // OpenSubKey returns null for a missing key, so true requires both the key and a
                // non-null value; the value's contents are never inspected.
                return hk != null && hk.GetValue(keyName) != null;
            }
            catch (Exception)
            {
                // Errors such as denied access count as "not present".
                return false;
            }
        }

        private static bool IsInTransformIgnoreList()
        {
            // Each entry is an independent ignore rule, and the transform is ignored if any rule
            // returns true; only one rule is listed.
            var transformFilesChecker = new List<Func<bool>>()
            {
                IsGalberenBankInstallation
            };

            return transformFilesChecker.Any(checker => checker());
        }

        private static bool IsGalberenBankInstallation()
        {
            // Default follows the process bitness, so adding Registry32 on a 64-bit OS also covers
            // the 32-bit branch when the process runs as 64-bit.
            var registryViews = new List<RegistryView>() { RegistryView.Default };

            if (Environment.Is64BitOperatingSystem)
            {
                registryViews.Add(RegistryView.Registry32);
            }

            // The rule matches when the fixed application key holds an "Install Directory" value
            // in any of the chosen views.
            return registryViews.Any(view => 
                IsKeyExistsInRegistry(
                    hive: Microsoft.Win32.RegistryHive.LocalMachine, 
                    keyPath: @"SOFTWARE\Galberen Bank\Applications\EIKON - DB150499\4039416\000", 
                    keyName: "Install Directory",
                    regView: view)
            );
        }
    }
}
