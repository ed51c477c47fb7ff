namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using System;

    using QUADARIO.SystemTest.AutoFix;
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Core.Utils;
    using QUADARIO.SystemTest.External;
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.OpsConsole.Core;
    using Microsoft.Win32;

    /// <summary>
    /// The enable http 1 1 test.
    /// </summary>
    [Eikon4Required]
    public class EnableHTTP11 : BaseTestCase<bool>, IAutoFixable, IAutoFixDataConsumer
    {
        private const string EnableHttp11 = "EnableHttp1_1";
        private const int _fixedValue = 1;

        /// <summary>
        /// Stays at -1 until a registry read succeeds; if the read throws, _rawRegistryValue keeps
        /// its previous value.
        /// </summary>
        public int _resultForTest;
        private object regResult;
        private readonly IRegistryManager _regManager;
        private IEikonDMInfo _eikonDMInfo;
        private IAutoFixProvider _autoFixProvider;
        private int _rawRegistryValue;
        /// <summary>
        /// Stays -1 until a registry read succeeds; if the read throws, _rawRegistryValue keeps its
        /// previous value.
        /// </summary>
        private int result = -1;
        private IAutoFixDataProvider _dataProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnableHTTP11"/> class.
        /// </summary>
        /// <param name="regManager">The registry manager.</param>
        /// <param name="eikonDmInfo">The Eikon desktop info.</param>
        internal EnableHTTP11(IRegistryManager regManager, IEikonDMInfo eikonDmInfo)
            : this()
        {
            this._regManager = regManager;
            this._eikonDMInfo = eikonDmInfo;

            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnableHTTP11"/> class.
        /// </summary>
        public EnableHTTP11()
            : base("HTTP11ENA")
        {
            this._regManager = new RegistryManager();
            this._eikonDMInfo = SystemTestProxy.Instance.EikonDMInfo;
            Init();
        }

        /// <summary>
        /// The init.
        /// </summary>
        public void Init()
        {
            _title = Messages.TESTMSG_DC_TITLE_TEST_87;
            _groupId = "#group.prerequisites.software";
            _testId = "87";
            _defaultDescription = null;
            _defaultRecommendation = "";
            _groupName = "Prerequisites";
        }

        /// <summary>
        /// The is installed.
        /// </summary>
        /// <returns>The System.Boolean.</returns>
        protected virtual bool IsInstalled()
        {
            // A data provider, when set, takes precedence over the shared proxy for all three
            // environment checks.
            if (_dataProvider != null)
            {
                return _dataProvider.IsInstalled();
            }
            return SystemTestProxy.Instance.EikonDMInfo.IsInstalled;
        }

        /// <summary>
        /// The is in upgrade mode.
        /// </summary>
        /// <returns>The System.Boolean.</returns>
        protected virtual bool IsInUpgradeMode()
        {
            if (_dataProvider != null)
            {
                return _dataProvider.IsInUpgradeMode();
            }
            return SystemTestProxy.Instance.EikonDMInfo.IsInUpgradeMode;
        }

        protected virtual bool IsRunningSystemtestStandalone()
        {
            if (_dataProvider != null)
            {
                return _dataProvider.IsRunningSystemtestStandalone();
            }
            return SystemTestProxy.Instance.EikonDMInfo.IsRunningSystemtestStandalone;
        }

        /// <summary>
        /// Maps the registry state to a RawValue key: nonzero gives "Enabled"; zero gives "Fail"
        /// only when Eikon is installed and neither upgrade mode nor standalone is active,
        /// otherwise "Disabled"; any exception gives "unableToRetrieveDataError".
        /// </summary>
        private string TestLogic()
        {
            // If registry value is set to "1" we should be fine
            // otherwise we want to disable this test if
            //    a) Eikon 4.x installed, and if ST is running in uprade mode, meaning
            //    b) Eikon 4.x not installed
            // We don't consider IE version as per TP.
            string retValue;
            try
            {
                // Code to read and return value stored in the registry
                const string registryPath = @"SOFTWARE\Microsoft\Internet Explorer\AdvancedOptions\HTTP\GENABLE";
                var regInformation = _regManager.GetRegistryInformation(
                    EnableHttp11, 
                    registryPath);

                regResult = regInformation.GetSourceString();
                // A missing value converts to 0, so it is handled exactly like an explicit
                // disable.
                result = Convert.ToInt32(regInformation.Value);

                this._rawRegistryValue = result;

                // Only zero counts as disabled; any other number passes.
                if (result == 0)
                {
                    // Check if Eikon 4.x is installed
                    if (IsInstalled())
                    {
                        Logger.Trace("Found Eikon 4.x installed in this machine.");

                        // Check if we're running this test in upgrade mode or standalone
                        if (IsInUpgradeMode() || 
                            IsRunningSystemtestStandalone())
                        {
                            Logger.Trace("Found ST is running in Eikon upgrade mode.");

                            retValue = "Disabled";
                        }
                        else
                        {
                            Logger.Trace("Found ST is not running in Eikon upgrade mode.");

                            retValue = "Fail";
                        }
                    }
                    else
                    {
                        Logger.Trace("Not found Eikon 4.x installed in this machine.");

                        retValue = "Disabled";
                    }
                }
                else
                {
                    retValue = "Enabled";
                }
            }
            catch (Exception exc)
            {
                Logger.Error("EnableHTTP11.GetValue(): error = " + exc.Message);

                retValue = "unableToRetrieveDataError";
            }

            return retValue;
        }

        /// <summary>
        /// The get value.
        /// </summary>
        protected override void GetValue()
        {
            this.RawValue = this.TestLogic();

            // regResult is null if the read failed; Convert.ToString turns that into an empty
            // suffix.
            this.CreateResultsList(Convert.ToString(this.regResult));
        }

        /// <summary>
        /// The create results list.
        /// </summary>
        /// <param name="policy">
        /// The policy.
        /// </param>
        private void CreateResultsList(string policy)
        {
            this.AddTestResult(new TestResult("Enabled", "test.87.pass", TestStatus.Success, "Enabled" + policy));
            this.AddTestResult(new TestResult("Disabled", "test.87.alert", TestStatus.Warning, "Disabled" + policy));
            // "Fail" reuses the "Disabled" description but reports an error status.
            this.AddTestResult(new TestResult("Fail", "test.87.fail", TestStatus.Error, "Disabled" + policy));
            this.AddTestResult(
                new TestResult(
                    "unableToRetrieveDataError", 
                    "tr.error.unable_to_retrieve_data", 
                    TestStatus.Warning, 
                    Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA));
        }

        /// <summary>
        /// The required by logic to override if need to record additional values.
        /// </summary>
        /// <returns></returns>
        protected override bool RunTestCase()
        {
            // Runs the registry read again, independent of GetValue's RawValue.
            return TestLogic().Equals("Enabled");
        }

        /// <summary>
        /// This tries to set the registry value to 1 (to enable).
        /// It writes EnableHttp1_1 under
        /// HKCU\Software\Microsoft\Windows\CurrentVersion\Internet Settings.
        /// </summary>
        protected virtual void RepairEnableHTTP11()
        {
            // OpenSubKey returns null if the key is missing; the resulting exception is caught by
            // DoRepair and reported as FailedRepair.
            var regkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
            regkey.SetValue(EnableHttp11, _fixedValue, RegistryValueKind.DWord);
        }

        /// <summary>
        /// The get registry source just to keep away from unit tests
        /// </summary>                   
        /// <returns> The registry path </returns>
        protected virtual object GetRegistrySource()
        {
            return this.regResult;
        }

        /// <summary>
        /// Step 1 : If last collect result is pass, we don't need repair.
        /// Step 2 : From group policy, we don't need repair.
        /// Step 3 : From user preference, we will try to repair.
        /// try to enable the settings needed for correct operation of HTTP 1.1 auto fix status
        /// </summary>
        public IAutoFixResult DoRepair(bool fixOnly = false)
        {
            if (!fixOnly)
            {
                this.GetValue();
            }

            // A "Disabled" warning is still repaired like "Fail", since only "Enabled" skips.
            if (RawValue.Equals("Enabled"))
            {
                return new AutoFixResult
                {
                    Status = AutoFixStatus.SkippedRepair
                };
            }
            var fixLogger = this._autoFixProvider.Get<IAutoFixLogger>("Logger");

            // Checked before reading the source because regResult may be null after a failed read,
            // and Equals on it would throw.
            if (RawValue.Equals("unableToRetrieveDataError"))
            {
                fixLogger.LogError(_title, "ErrorOccurred", "An error occurred before fix registry");
                return new AutoFixResult
                {
                    Status = AutoFixStatus.Unknown
                };
            }

            var source = this.GetRegistrySource();
            // Object.Equals against a string; a non-string source never matches and yields
            // NotEnoughPermissions.
            if (source.Equals(" (User Preference)"))
            {
                try
                {
                    this.RepairEnableHTTP11();
                    fixLogger.Log(_title, EnableHttp11, _rawRegistryValue.ToString(), _fixedValue.ToString(), "SucceedRepair");
                    return new AutoFixResult
                    {
                        Status = AutoFixStatus.SucceedRepair
                    };
                }
                catch (Exception ex)
                {
                    Logger.Trace(string.Format("Error in EnableHTTP11.DoRepair(), message = [{0}]", ex.Message));
                    fixLogger.LogError(_title, "FailedRepair", string.Format("Error in EnableHTTP11.DoRepair(), message = [{0}]", ex.Message));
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

        public void SetDataProvider(IAutoFixDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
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
                    TestId = "4004",
                    Title = "IE - Use HTTP 1.1:",
                    DefaultDesctiption = "IE - Use HTTP 1.1 auto fix status"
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
