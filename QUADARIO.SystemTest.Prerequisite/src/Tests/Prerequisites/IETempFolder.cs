/*
 * Reads the "Cache" user shell folder and classifies it as a network path, an existing local
 * folder, or not found. DoRepair rewrites it to the default folder whenever the result is anything
 * but "local", with no source or permission check. SetAutoFixProvider must run before a repair,
 * since the logger comes from the provider.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using System;
    using System.IO;
    using Microsoft.Win32;
    using QUADARIO.SystemTest.AutoFix;
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Messages;

    /// <summary>
    /// Checks that the browser's temporary files folder is an existing local folder, and points it
    /// back at the default one when it is not.
    /// </summary>
    [Eikon4Required]
    public class IETempFolder : Test, IAutoFixable
    {
        /// <summary>
        /// A full key name including the hive, as Registry.GetValue and Registry.SetValue require.
        /// </summary>
        private const string ShellFoldersKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders";
        private const string CacheValue = "Cache";
        /// <summary>
        /// Written as ExpandString, so %USERPROFILE% stays in the stored value and is expanded only
        /// when read.
        /// </summary>
        private const string DefaultFolder = @"%USERPROFILE%\AppData\Local\Microsoft\Windows\INetCache";

        private IAutoFixProvider _autoFixProvider;
        private string _folder;

        public IETempFolder()
        {
            _title = Messages.TESTMSG_DC_TITLE_TEST_32;
            _groupId = "#group.prerequisites.software";
            _testId = "32";
            _defaultDescription = Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_32;
            _defaultRecommendation = null;
            _groupName = "Prerequisites";
            AddTestResult(new TestResult("local", "to.32.local", TestStatus.Pass, Messages.TESTMSG_RUN_DESCRIPTION_TO_32_1, null));
            AddTestResult(new TestResult("network", "to.32.network", TestStatus.Warning, Messages.TESTMSG_RUN_DESCRIPTION_TO_32_2, null));
            AddTestResult(new TestResult("notFound", "to.32.not_found", TestStatus.Warning, Messages.TESTMSG_RUN_DESCRIPTION_TO_32_3, null));
            AddTestResult(new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.Warning,
                Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA, null));
        }

        /// <summary>
        /// The folder (environment variables expanded) goes to the "folder" variable.
        /// </summary>
        protected override void GetValue()
        {
            try
            {
                // Registry.GetValue expands environment variables in an expandable string. A
                // missing key, a missing value or a value that is not a string all leave null.
                _folder = Registry.GetValue(ShellFoldersKey, CacheValue, null) as string;
                SetVariable("folder", _folder);
                // Any path starting with two backslashes, such as "\\server\cache", counts as
                // network without checking that it exists.
                if (!string.IsNullOrEmpty(_folder) && _folder.StartsWith(@"\\"))
                {
                    RawValue = "network";
                }
                else
                {
                    // An empty value and a local path that does not exist both give "notFound".
                    RawValue = !string.IsNullOrEmpty(_folder) && Directory.Exists(_folder) ? "local" : "notFound";
                }
            }
            catch (Exception exc)
            {
                Logger.Error("IETempFolder.GetValue(): error = " + exc.Message);
                RawValue = "unableToRetrieveDataError";
            }
        }

        public IAutoFixResult DoRepair(bool fixOnly = false)
        {
            if (!fixOnly)
            {
                GetValue();
            }
            // "network", "notFound" and the error key all lead to the rewrite below.
            if (RawValue.Equals("local"))
            {
                return new AutoFixResult { Status = AutoFixStatus.NoNeedRepair };
            }
            var fixLogger = _autoFixProvider.Get<IAutoFixLogger>("Logger");
            try
            {
                // Only the registry value changes; the folder itself is not created here, so a
                // later check can still find it missing.
                Registry.SetValue(ShellFoldersKey, CacheValue, DefaultFolder, RegistryValueKind.ExpandString);
                // The logged old value is the expanded text from GetValue, possibly null; the new
                // one is the unexpanded default.
                fixLogger.Log(_title, CacheValue, _folder, DefaultFolder, "SucceedRepair");
                return new AutoFixResult { Status = AutoFixStatus.SucceedRepair };
            }
            catch (Exception ex)
            {
                fixLogger.LogError(_title, "FailedRepair", string.Format("Error in IETempFolder.DoRepair(), message = [{0}]", ex.Message));
                return new AutoFixResult { Status = AutoFixStatus.FailedRepair };
            }
        }

        public IAutoFixableInfo Info
        {
            get
            {
                return new AutoFixableInfo
                {
                    TestId = "4001",
                    Title = "IE - Temporary Internet files folder:",
                    DefaultDesctiption = "IE - Temporary Internet files folder auto fix status"
                };
            }
            set
            {
            }
        }

        public void SetAutoFixProvider(IAutoFixProvider autoFixProvider)
        {
            _autoFixProvider = autoFixProvider;
        }
    }
}
