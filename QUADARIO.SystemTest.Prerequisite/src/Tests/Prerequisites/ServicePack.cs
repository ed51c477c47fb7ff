/*
 * Rates the operating system's service pack level against values produced by other checks.
 * GetValue reads the globally redefined results HOTFIX, OS, SP and OSValid and queries WMI for the
 * installed service pack major version. It then picks a result key in RawValue that selects one of
 * the TestResults registered in CreateResultsList. An OSValid of Alert or Fail short-circuits the
 * comparison. For service pack 1 on SEVEN or 2008R2 it also looks for a hotfix package in the
 * component servicing registry, and Init decides once whether a missing package only warns.
 */
using System;
using System.Linq;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.OpsConsole.Core;
using Microsoft.Win32;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    [Eikon4RequiredAttribute]
    public class ServicePack : BaseTestCase<string>
    {
        /// <summary>
        /// Override for the reported service pack number; the default -1 means the WMI value is
        /// used instead.
        /// </summary>
        internal int servicePack
        {
            get { return _servicePack; }
            set { _servicePack = value; }
        }
        private int _servicePack = -1;

        public ServicePack() : base("SERVICEPAC") { Init(); }

        /// <summary>
        /// provides access to base.GetGlobalReDefineResult() so can be overidden during testing
        /// </summary>
        protected virtual string InternalGetGlobalReDefineResult(string name)
        {
            return base.GetGlobalReDefineResult(name);
        }

        /// <summary>
        /// Returns the WMI string unchanged; GetValue treats the text "Unknown" as a failed read
        /// and compares any other value as an integer.
        /// </summary>
        private string TestLogic()
        {
            string valueInstalled = WMIQuery.GetWMIStringValue("SELECT ServicePackMajorVersion FROM Win32_OperatingSystem", "ServicePackMajorVersion");
            return valueInstalled;
        }

        protected override void GetValue()
        {
            // The four values come from results defined elsewhere under these names. osvalid is
            // compared with Equals directly, so it needs a non-null value.
            string hotfix = InternalGetGlobalReDefineResult("HOTFIX");
            string os = InternalGetGlobalReDefineResult("OS");
            string sp = InternalGetGlobalReDefineResult("SP");
            string osvalid = InternalGetGlobalReDefineResult("OSValid");
            string valueInstalled = TestLogic();

            // Alert and Fail from the OS check end classification here without comparing service
            // packs, but the SP variable is still set for the message.
            if (osvalid.Equals("Alert"))
            {
                RawValue = "alert_OS";
                if (_servicePack != -1) SetVariable("SP", _servicePack.ToString());
                else SetVariable("SP", valueInstalled);
            }
            else if (osvalid.Equals("Fail"))
            {
                RawValue = "failed_OS";
                if (_servicePack != -1) SetVariable("SP", _servicePack.ToString());
                else SetVariable("SP", valueInstalled);
            }
            else
            {
                string result = "";
                if (valueInstalled.Equals("Unknown"))
                {
                    result = "unableToRetrieveDataError";
                }
                else if (os.Equals("XP") && (valueInstalled.Equals(sp)) && "KB891117".Equals(hotfix))
                {
                    result = "XPSP2KB891117";//SP2 with KB891117
                }
                else if (os.Equals("XP") && (valueInstalled.Equals(sp)) && !"KB891117".Equals(hotfix))
                {
                    result = "XPSP2";
                }
                else if (os.Equals("2003") && (valueInstalled.Equals(sp)) && !"KB955536".Equals(hotfix))        //Windows Server 2003
                {
                    result = "2003SERVERKB955536";
                }
                else if (os.Equals("") || os.Equals("unknown")) {
                    result = "unknown_OS";
                }
                else if (!os.Equals("unknown") && Convert.ToInt32(valueInstalled) >= Convert.ToInt32(sp)) {
                    var newOS = new[] { "SEVEN", "EIGHT", "EIGHTONE", "TEN", "2008R2", "2012R2" };

                    // Only the listed OS names can reach SPIsEnough; any other OS at or above the
                    // required level becomes SPOther, which is registered as an error.
                    if (newOS.Contains(os))
                    {
                        // Example: os "SEVEN" with installed "1" and the hotfix package present
                        // gives SP1_KB3033929 (ok). Without the package it gives SP1_NO_KB3033929
                        // (warning) only when the Init-time flag is set, and SPIsEnough otherwise.
                        if ((os.Equals("SEVEN") || os.Equals("2008R2")) && (valueInstalled.Equals("1")))
                        {
                            if (IsHotfixInstalled("KB3033929"))
                            {
                                result = "SP1_KB3033929";
                            }
                            else
                            {
                                result = _IsCheckingKB3033929Required ? "SP1_NO_KB3033929" : "SPIsEnough";
                            }
                        }
                        else
                        {
                            result = "SPIsEnough";
                        }
                    }
                    else
                    {
                        result = "SPOther";
                    }
                }
                else if (Convert.ToInt32(valueInstalled) < Convert.ToInt32(sp)) {
                    result = "SPIsTooLow";
                }
                else {
                    result = "SPOther";
                }
                RawValue = result;
                // The servicePack override takes precedence over the WMI value in the SP variable,
                // which matches the label RunTestCase returns.
                if (_servicePack != -1) SetVariable("SP", _servicePack.ToString());
                else SetVariable("SP", valueInstalled);
            }
        }

        /// <summary>
        /// Set once in Init, so a change in run mode after construction is not seen by GetValue.
        /// </summary>
        bool _IsCheckingKB3033929Required = false;
        private bool IsCheckingKB3033929Required()
        {
            Version installedVersion = Utils.CommonUtil.GetEikonVersion();
            Version versionSupportingThisCheck4 = new Version("4.0.36000");
            
            // True in standalone or installer runs, or when the installed version is at least
            // 4.0.36000; the negated less-than keeps an equal version on the true side.
            return
                (CommonUtil.IsRunningInStandaloneVersion() || CommonUtil.IsRunningByInstaller())  //On Standalone verison and Installer versio always
                || !(installedVersion < versionSupportingThisCheck4);                          //Prereq tool version
            
        }

        /// <summary>
        /// Returns a short label such as "SP1", using the override when set. It does not call
        /// GetValue, so no result key is chosen here.
        /// </summary>
        protected override string RunTestCase()
        {
            if (_servicePack == -1)
            {
                return string.Format("SP{0}", TestLogic());
            }
            else
            {
                return string.Format("SP{0}", _servicePack);
            }
        }

        public void Init()
        {
            // Must be computed here because GetValue reads it when it classifies systems at
            // service pack 1.
            _IsCheckingKB3033929Required = IsCheckingKB3033929Required();
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_10;
            _groupId = "#group.prerequisites.software";
            _testId = "10";
            _defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_10;
            _defaultRecommendation = Messages.Messages.TESTMSG_SP1_KB3033929_RECOMMENDATION_TEST_10;
            _groupName = "Prerequisites";
            CreateResultsList();
        }
        private void CreateResultsList()
        {
            // Each first argument is a key that must stay identical to a string GetValue assigns
            // to RawValue; the second is the result id and the third its status.
            AddTestResult(new TestResult("XPSP2KB891117", "tr.10.XPSP2KB891117", TestStatus.error, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_10_HFDETECTED));
            AddTestResult(new TestResult("XPSP2", "tr.10.XPSP2", TestStatus.error));
            AddTestResult(new TestResult("2003SERVERKB955536", "tr.10.2003SERVERKB955536", TestStatus.ok, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_10_2003SERVERKB955536DETECTED));
            AddTestResult(new TestResult("unknown_OS", "tr.10.unknown_OS", TestStatus.warning));
            AddTestResult(new TestResult("alert_OS", "tr.10.alert_OS", TestStatus.warning));
            AddTestResult(new TestResult("failed_OS", "tr.10.failed_OS", TestStatus.error));

            AddTestResult(new TestResult("SPIsEnough", "tr.10.3", TestStatus.ok));
            AddTestResult(new TestResult("SPIsTooLow", "tr.10.4", TestStatus.error));
            AddTestResult(new TestResult("SPOther", "tr.10.5", TestStatus.error));
            AddTestResult(new TestResult("unableToRetrieveDataError", "tr.error.unable_to_retrieve_data", TestStatus.warning, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA));

            AddTestResult(new TestResult("SP1_KB3033929", "tr.10.SP1_KB3033929", TestStatus.ok, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_10_SP1_KB3033929));
            AddTestResult(new TestResult("SP1_NO_KB3033929", "tr.10.SP1_NO_KB3033929", TestStatus.warning, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_10_SP1_NO_KB3033929));
        }

        /// <summary>
        /// Virtual, so a subclass can replace the registry lookup. It uses the 64-bit registry view
        /// on a 64-bit OS, finds the first package subkey whose name contains the id, and reports
        /// it installed only when that package's CurrentState is one of the two listed strings.
        /// </summary>
        protected virtual bool IsHotfixInstalled(string hotFixID)
        {            
            RegistryView regView = (Environment.Is64BitOperatingSystem) ? RegistryView.Registry64 : RegistryView.Registry32;
            string[] subkeys = RegistryKeyUtils.GetSubKeysNames(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\Packages", regView);
            // A missing packages key counts as not installed instead of failing.
            if (subkeys == null) return false;

            // This is a substring match, so the first subkey that contains the id decides, even if
            // several packages mention it.
            string subkeyName = subkeys.FirstOrDefault(item=> item.Contains(hotFixID));
            if (subkeyName == null) return false;

            string status = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, string.Format("{0}\\{1}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\Packages", subkeyName), "CurrentState", regView);

            // CurrentState is compared as text, and any other value, including null, counts as not
            // installed.
            return (status == "112"  ||  status == "96");
        }
    }
}
