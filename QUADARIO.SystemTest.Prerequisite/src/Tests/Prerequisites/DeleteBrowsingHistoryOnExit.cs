/*
 * Checks, and can repair, the per-user Internet Explorer privacy DWORD ClearBrowsingHistoryOnExit
 * under HKCU Software\Microsoft\Internet Explorer\Privacy. GetValue reads the DWORD and reduces it
 * to one of the three RawValue strings registered in CreateResultsList. RunTestCase turns that
 * string into true, false or null. DoRepair reuses the same RawValue: it either re-reads the
 * registry or, with fixOnly, relies on the string left by an earlier read. It writes 0 only when
 * the setting is "enabled", and SetAutoFixProvider must have been called before DoRepair reaches
 * its logging step.
 */
using System;
using Microsoft.Win32;
using QUADARIO.SystemTest.AutoFix;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    [Eikon4Required]
    public class DeleteBrowsingHistoryOnExit : BaseTestCase<bool?>, IAutoFixable
    {
        /// <summary>
        /// Registry value name; DoRepair also logs it as the item that was changed.
        /// </summary>
        private const string _registryKey = "ClearBrowsingHistoryOnExit";
        /// <summary>
        /// Value written by the repair; when GetValue reads back 0 it reports "disabled", the
        /// passing state.
        /// </summary>
        private const int _fixedValue = 0;

        private IAutoFixProvider _autoFixProvider;
        /// <summary>
        /// Last DWORD read by GetValue, kept so DoRepair can log the old value next to the new one;
        /// it is not reset when the key is missing or the read throws.
        /// </summary>
        private int _rawRegistryValue = 0;

        public DeleteBrowsingHistoryOnExit()
            : base("DELHISTEX")
        {
            // Title, ids and the result table are set up at construction, so they exist before any
            // run.
            Init();
        }

        protected override bool? RunTestCase()
        {
            // RawValue is refreshed on every run; any string other than the two states, such as
            // "unableToRetrieveDataError", yields null.
            GetValue();
            if (RawValue.Equals("disabled"))
            {
                return false;
            }
            if (RawValue.Equals("enabled"))
            {
                return true;
            }
            return null;
        }

        protected override void GetValue()
        {
            try
            {
                Logger.Trace("DeleteBrowsingHistoryOnExit: Reading value from registry...");

                RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Privacy");
                if (key != null)
                {
                    // A missing value comes back as null and Convert.ToInt32 turns null into 0, so
                    // an absent ClearBrowsingHistoryOnExit counts as disabled; any nonzero value,
                    // e.g. 1, counts as enabled.
                    int value = Convert.ToInt32(key.GetValue(_registryKey));
                    _rawRegistryValue = value;

                    if (value == 0)
                    {
                        RawValue = "disabled";
                    }
                    else
                    {
                        RawValue = "enabled";
                    }
                }
                else
                {
                    // Having no Privacy key for this user is treated the same as the setting being
                    // off.
                    RawValue = "disabled";
                }
            }
            catch (Exception exception)
            {
                Logger.Trace(string.Format("Error in DeleteBrowsingHistoryOnExit.GetValue(), message = [{0}]",
                    exception));
                RawValue = "unableToRetrieveDataError";
            }
        }

        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_135;
            _groupId = "#group.prerequisites.software";
            _testId = "135";
            _defaultDescription = null;
            _defaultRecommendation = Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_135;
            _groupName = "Prerequisites";
            CreateResultsList();
        }

        /// <summary>
        /// Each first argument must match a string GetValue can assign to RawValue; the disabled
        /// state passes, the enabled state fails.
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult(
                "disabled",
                "tr.135.disabled",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_135_DISABLED,
                null));

            AddTestResult(new TestResult(
                "unableToRetrieveDataError",
                "tr.error.unable_to_retrieve_data",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA,
                null));

            AddTestResult(new TestResult(
                "enabled",
                "tr.135.enabled",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_135_ENABLED,
                null));
        }

        #region IAutoFix
        protected virtual void RepairDeleteBrowsingHistoryOnExit()
        {
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Privacy", _registryKey, _fixedValue);
        }

        public IAutoFixResult DoRepair(bool fixOnly = false)
        {
            // With fixOnly the decision below uses whatever RawValue this instance last assigned,
            // so a prior GetValue or RunTestCase is expected.
            if (!fixOnly)
            {
                GetValue();
            }

            if (RawValue.Equals("disabled"))
            {
                return new AutoFixResult() { Status = AutoFixStatus.NoActionNeeded };
            }
            // This lookup sits outside the try block, so the provider has to be set by now.
            IAutoFixLogger logger = _autoFixProvider.Get<IAutoFixLogger>("Logger");
            try
            {
                // Disabled has already returned, so only the error state reaches here, and the
                // registry is left untouched.
                if (!RawValue.Equals("enabled"))
                {
                    logger.LogError(_title, "ErrorOccurred", "An error occurred before fix registry");
                    return new AutoFixResult() { Status = AutoFixStatus.Error };
                }

                RepairDeleteBrowsingHistoryOnExit();
                // Logs the old and new values as text, e.g. "1" and then "0".
                logger.Log(_title, _registryKey, _rawRegistryValue.ToString(), _fixedValue.ToString(), "SucceedRepair");
                return new AutoFixResult() { Status = AutoFixStatus.Repaired };
            }
            catch (Exception exception)
            {
                Logger.Trace(string.Format("Error in DeleteBrowsingHistoryOnExit.DoRepair(), message = [{0}]",
                    exception.Message));
                logger.LogError(_title, "FailedRepair", string.Format("Error in DeleteBrowsingHistoryOnExit.DoRepair(), message = [{0}]",
                    exception.Message));
                return new AutoFixResult() { Status = AutoFixStatus.RepairError };
            }
        }

        public IAutoFixableInfo Info
        {
            get
            {
                // A new info object is built on each read, and the setter discards whatever it is
                // given.
                return new AutoFixableInfo()
                { TestId = "4002", Title = "IE - Delete browsing history on exit:", DefaultDesctiption = "IE - Delete browsing history on exit auto fix status" } ;
            }
            set
            {
            }
        }

        public void SetAutoFixProvider(IAutoFixProvider autoFixProvider)
        {
            _autoFixProvider = autoFixProvider;
        }

        #endregion //IAutoFix
    }
}
