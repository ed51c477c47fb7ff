namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using System;

    using Microsoft.Win32;

    using QUADARIO.SystemTest.AutoFix;
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Core.Utils;
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.OpsConsole.Core;

    /// <summary>
    /// The net cache SSL page.
    /// </summary>
    [Eikon4Required]
    public class DotNetCacheSSLPages : Test, IAutoFixable
    {
        /// <summary>
        /// Value name under both the policy key read in GetValue and the HKCU key written by the
        /// repair; the two paths differ.
        /// </summary>
        private const string DisableCacheSSLPages = "DisableCachingOfSSLPages";
        private const string PathOfDisableCache = @"SOFTWARE\Policies\Microsoft\Windows\CurrentVersion\Internet Settings";
        /// <summary>
        /// A zero DisableCachingOfSSLPages means caching is allowed; this same value is both the
        /// pass test and what the repair writes.
        /// </summary>
        private const int _fixedValue = 0;
        private readonly IRegistryManager _regManager;
        private string regResult;
        private IAutoFixProvider _autoFixProvider;
        private int _rawRegistryValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="DotNetCacheSSLPages"/> class.
        /// </summary>
        public DotNetCacheSSLPages()
        {
            this._regManager = new RegistryManager();
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DotNetCacheSSLPages"/> class.
        /// </summary>
        /// <param name="regMAnager">
        /// The reg manager.
        /// </param>
        internal DotNetCacheSSLPages(IRegistryManager regMAnager)
        {
            this._regManager = regMAnager;
            this.Init();
        }

        /// <summary>
        /// The init.
        /// </summary>
        public void Init()
        {
            _title = Messages.TESTMSG_DC_TITLE_TEST_86;
            _groupId = "#group.prerequisites.software";
            _testId = "86";
            _defaultDescription = null;
            _defaultRecommendation = string.Empty;
            _groupName = "Prerequisites";
        }

        /// <summary>
        /// The get value.
        /// </summary>
        protected override void GetValue()
        {
            const string registryPath = @"SOFTWARE\Microsoft\Internet Explorer\AdvancedOptions\CRYPTO\CACHE_PAGES";

            var regInformation = _regManager.GetRegistryInformation(
                DisableCacheSSLPages, 
                registryPath);

            // Convert.ToInt32 returns 0 for a null value, so a missing registry entry reads as
            // "CACHE" and the test passes.
            var value = Convert.ToInt32(regInformation.Value);
            _rawRegistryValue = value;
            // Any nonzero value, not only 1, maps to "NOTCACHE".
            RawValue = (value == _fixedValue) ? "CACHE" : "NOTCACHE";
            // The source string is appended to each result description and later compared against
            // " (User Preference)" to decide whether repair is allowed.
            this.regResult = regInformation.GetSourceString();

            // Results are added on every GetValue call, so repeated collects add the list again.
            this.CreateResultsList(this.regResult);
        }

        /// <summary>
        /// The create results list.
        /// </summary>
        /// <param name="policy">
        /// The policy.
        /// </param>
        private void CreateResultsList(string policy)
        {
            this.AddTestResult(new TestResult("CACHE", "test.86.1", TestStatus.Success, "SSL pages are cached." + policy));
            this.AddTestResult(new TestResult("NOTCACHE", "test.86.2", TestStatus.Warning, "SSL pages are not cached." + policy));
        }

        /// <summary>
        /// This tries to set the registry value to 0 (to enable).
        /// It writes DisableCachingOfSSLPages under
        /// HKCU\Software\Microsoft\Windows\CurrentVersion\Internet Settings.
        /// </summary>
        protected virtual void RepairDotNetCacheSSLPages()
        {
            // OpenSubKey returns null if the key is missing; the resulting exception is caught by
            // DoRepair and reported as FailedRepair.
            var regkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
            regkey.SetValue(DisableCacheSSLPages, _fixedValue, RegistryValueKind.DWord);
        }

        /// <summary>
        /// The get registry source just to keep away from unit tests
        /// </summary>                   
        /// <returns> The registry path </returns>
        protected virtual string GetRegistrySource()
        {
            return this.regResult;
        }

        /// <summary>
        /// Step 1 : If last collect result is pass, we don't need repair.
        /// Step 2 : From group policy, we don't need repair.
        /// Step 3 : From user preference, we will try to repair.
        /// try to enable the settings needed for correct operation of .NET CacheSSLPages
        /// </summary>
        public IAutoFixResult DoRepair(bool fixOnly = false)
        {
            // With fixOnly the previous collect's RawValue and source are reused, so GetValue must
            // already have run or RawValue may not be set.
            if (!fixOnly)
            {
                this.GetValue();
            }

            if (RawValue.Equals("CACHE"))
            {
                return new AutoFixResult
                {
                    Status = AutoFixStatus.SkippedRepair
                };
            }
            // SetAutoFixProvider must be called before a repair reaches this point.
            var fixLogger = this._autoFixProvider.Get<IAutoFixLogger>("Logger");
            string source = this.GetRegistrySource();
            // Exact match including the leading space; any other source, such as a policy, is
            // treated as lacking permission rather than attempted.
            if (source.Equals(" (User Preference)"))
            {
                try
                {
                    this.RepairDotNetCacheSSLPages();
                    // Logs the value seen at the last collect as the old value and 0 as the new
                    // one.
                    fixLogger.Log(_title, DisableCacheSSLPages, _rawRegistryValue.ToString(), _fixedValue.ToString(), "SucceedRepair");
                    return new AutoFixResult
                    {
                        Status = AutoFixStatus.SucceedRepair
                    };
                }
                catch (Exception ex)
                {
                    Logger.Trace(string.Format("Error in DotNetCacheSSLPages.DoRepair(), message = [{0}]", ex.Message));                   
                    fixLogger.LogError(_title, "FailedRepair", string.Format("Error in DotNetCacheSSLPages.DoRepair(), message = [{0}]", ex.Message));
                    return new AutoFixResult
                    {
                        Status = AutoFixStatus.FailedRepair
                    };
                }
            }
            else
            {
                fixLogger.LogError(_title, "NotEnoughPermission", "Not enough permissions to fix this registry.");
                return new AutoFixResult
                      {
                          Status = AutoFixStatus.NotEnoughPermissions
                      };
            }
        }

        /// <summary>
        /// Gets or sets the IAutoFixableInfo.
        /// </summary>
        public IAutoFixableInfo Info
        {
            get
            {
                return new AutoFixableInfo 
                {
                    TestId ="4006",
                    Title = "IE - Do not save encrypted pages to disk:",
                    DefaultDesctiption = "IE - Do not save encrypted pages to disk auto fix status"
                };
            }
            // Info is rebuilt on every get, so assignments are deliberately ignored.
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
