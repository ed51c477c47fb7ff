/*
 * GetValue reads "ProxyHttp1.1" through the registry manager, keeps its source text and number in
 * fields, and sets RawValue. DoRepair either refreshes those fields or, with fixOnly, trusts the
 * last read. It then returns early when the value is already enabled, on a read error, or when the
 * value comes from a source other than the user. Otherwise it writes 1 as a DWORD under the
 * current user's Internet Settings. SetAutoFixProvider must have run before DoRepair gets past the
 * "Enabled" check, because the fix logger comes from the provider.
 */
namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    using System;
    using Microsoft.Win32;
    using QUADARIO.SystemTest.AutoFix;
    using QUADARIO.SystemTest.Core;
    using QUADARIO.SystemTest.Core.Utils;
    using QUADARIO.SystemTest.Messages;

    /// <summary>
    /// Checks that the browser uses HTTP 1.1 through proxy connections, and turns it on when the
    /// user's own setting turned it off. The proxy counterpart of EnableHTTP11.
    /// </summary>
    [Eikon4Required]
    public class EnableProxyHTTP11 : Test, IAutoFixable
    {
        /// <summary>
        /// Used as the value name for both the lookup and the write, and as the name in the fix
        /// log.
        /// </summary>
        private const string ProxyHttp11 = "ProxyHttp1.1";
        /// <summary>
        /// Only the lookup uses this path; the repair writes to the user's Internet Settings key
        /// instead.
        /// </summary>
        private const string DefaultPath = @"SOFTWARE\Microsoft\Internet Explorer\AdvancedOptions\HTTP\PROXY";
        /// <summary>
        /// The DWORD the repair writes; any nonzero value reads back as "Enabled".
        /// </summary>
        private const int _fixedValue = 1;

        private readonly IRegistryManager _regManager = new RegistryManager();
        private IAutoFixProvider _autoFixProvider;
        /// <summary>
        /// Source text from the last GetValue, compared in DoRepair to decide whether a repair is
        /// allowed. It is empty when no value was found and null before the first read.
        /// </summary>
        private string _source;
        /// <summary>
        /// The number from the last read, logged as the old value by a repair; 0 when nothing was
        /// found.
        /// </summary>
        private int _rawRegistryValue;

        public EnableProxyHTTP11()
        {
            _title = Messages.TESTMSG_DC_TITLE_TEST_88;
            _groupId = "#group.prerequisites.software";
            _testId = "88";
            _defaultDescription = null;
            _defaultRecommendation = "";
            _groupName = "Prerequisites";
            // The descriptions contain %(source), matching the "source" variable that GetValue
            // sets.
            AddTestResult(new TestResult("Enabled", "test.88.pass", TestStatus.Pass, "Enabled%(source)", null));
            AddTestResult(new TestResult("Disabled", "test.88.alert", TestStatus.Warning, "Disabled%(source)", null));
            AddTestResult(new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.Warning,
                Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA, null));
        }

        /// <summary>
        /// "Enabled" for a nonzero value, "Disabled" for zero or no value at all; the "source"
        /// variable says where the value came from, e.g. " (User Preference)".
        /// </summary>
        protected override void GetValue()
        {
            try
            {
                var information = _regManager.GetRegistryInformation(ProxyHttp11, DefaultPath);
                _source = information == null ? string.Empty : information.GetSourceString();
                // Convert.ToInt32 accepts a boxed number or a numeric string. Anything else throws
                // and gives the error key.
                _rawRegistryValue = information == null ? 0 : Convert.ToInt32(information.Value);
                RawValue = _rawRegistryValue == 0 ? "Disabled" : "Enabled";
            }
            catch (Exception exc)
            {
                Logger.Error("EnableProxyHTTP11.GetValue(): error = " + exc.Message);
                RawValue = "unableToRetrieveDataError";
            }
            // Set outside the try so the variable exists after an error too. In that case it holds
            // the previous read's source, or null.
            SetVariable("source", _source);
        }

        /// <summary>
        /// Only a value the user set may be repaired; one set by a policy is reported as lacking
        /// permission.
        /// </summary>
        public IAutoFixResult DoRepair(bool fixOnly = false)
        {
            // With fixOnly the fields from an earlier GetValue are used as they are.
            if (!fixOnly)
            {
                GetValue();
            }
            if (RawValue.Equals("Enabled"))
            {
                return new AutoFixResult { Status = AutoFixStatus.NoNeedRepair };
            }
            // Reached only when a repair may be needed, and it needs the provider to be set.
            var fixLogger = _autoFixProvider.Get<IAutoFixLogger>("Logger");
            if (RawValue.Equals("unableToRetrieveDataError"))
            {
                fixLogger.LogError(_title, "ErrorOccurred", "An error occurred before fix registry");
                return new AutoFixResult { Status = AutoFixStatus.ErrorOccured };
            }
            // With no value anywhere the browser default applies, which the user may change too.
            if (_source != " (User Preference)" && _source != string.Empty)
            {
                fixLogger.LogError(_title, "NotEnoughPermission", "Not enough permissions to fix this registry.");
                return new AutoFixResult { Status = AutoFixStatus.NotEnoughPermission };
            }
            try
            {
                // Registry.SetValue creates the key if it is missing. Success is logged with the
                // old number against 1.
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings", ProxyHttp11, _fixedValue, RegistryValueKind.DWord);
                fixLogger.Log(_title, ProxyHttp11, _rawRegistryValue.ToString(), _fixedValue.ToString(), "SucceedRepair");
                return new AutoFixResult { Status = AutoFixStatus.SucceedRepair };
            }
            catch (Exception ex)
            {
                fixLogger.LogError(_title, "FailedRepair", string.Format("Error in EnableProxyHTTP11.DoRepair(), message = [{0}]", ex.Message));
                return new AutoFixResult { Status = AutoFixStatus.FailedRepair };
            }
        }

        /// <summary>
        /// A new object is built on every get, and assignments are ignored. TestId "4005" is the
        /// auto-fix id, separate from the test id "88".
        /// </summary>
        public IAutoFixableInfo Info
        {
            get
            {
                return new AutoFixableInfo
                {
                    TestId = "4005",
                    Title = "IE - Use HTTP 1.1 through proxy connections:",
                    DefaultDesctiption = "IE - Use HTTP 1.1 through proxy connections auto fix status"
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
