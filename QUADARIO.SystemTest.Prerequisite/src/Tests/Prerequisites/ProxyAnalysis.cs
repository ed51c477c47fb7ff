/*
 * Classifies the current user's connection proxy settings. GetValue reads the
 * DefaultConnectionSettings binary value under the current user's Internet Settings registry key
 * and turns three flag bits of its byte 8 into a key such as "yes_no_yes". The constructor
 * registers a fixed table of results keyed by those strings, plus "ERROR" and "skip", and the
 * string GetValue puts in RawValue selects one of them. A missing key, a missing value or any
 * exception produces "ERROR".
 */
using System;
using QUADARIO.SystemTest.Core;
using Microsoft.Win32;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    [Eikon4RequiredAttribute]
    public class ProxyAnalysis : Test
    {
        public ProxyAnalysis()
        {
            Init();
        }

        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_133;
            _groupId = "#group.prerequisites.software";
            _testId = "133";
            _defaultDescription = null;
            _defaultRecommendation = "";
            _groupName = "Prerequisites";
            CreateResultsList();
        }

        protected override void GetValue()
        {
            try
            {
                string result = "skip";
                // Read from the current user's hive, so the result reflects the account that runs
                // the test, not machine-wide settings.
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections");
                if (key == null)
                {
                    RawValue = "ERROR";
                    Logger.Trace(@"Cannot find registry Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections");
                    return;
                }

                object keyValue = key.GetValue("DefaultConnectionSettings");
                if (keyValue == null)
                {
                    RawValue = "ERROR";
                    Logger.Trace(@"Cannot find registry Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections\DefaultConnectionSettings");
                    return;
                }
                // The cast expects a binary registry value; any other value type throws
                // InvalidCastException, which the catch below turns into "ERROR".
                byte[] bArray = (byte[])keyValue;
                // Only byte 8 is examined; an array shorter than nine bytes throws
                // IndexOutOfRangeException and also ends as "ERROR".
                Int32 resultInt = Convert.ToInt32(bArray[8]);
                Logger.Trace("ProxyAnalysis.GetValue(): result (integer value of defaultConnectionSettings[8]) = " + resultInt);

                // Bits 0x08, 0x04 and 0x02 become three yes/no parts in that order, which by the
                // result table name the wpad, auto-config-script and proxy-server cases. Example:
                // byte 0x0A (binary 1010) gives "yes_no_yes", mapped to tr.133.wpad_proxyserver.
                result = ((resultInt & 0x08) != 0 ? "yes" : "no") +
                          ((resultInt & 0x04) != 0 ? "_yes" : "_no") +
                          ((resultInt & 0x02) != 0 ? "_yes" : "_no");
                RawValue = result;
                return;
            }
            catch (Exception ex)
            {
                Logger.Trace("ProxyAnalysis.GetValue(): Exception message = " + ex.Message);
                Logger.Trace("Technical error: " + ex.ToString());
                RawValue = "ERROR";
                return;
            }
        }

        /// <summary>
        /// Covers all eight combinations of the three flags plus the two special keys, and each key
        /// must match a string GetValue can produce. Every entry has running status, so the
        /// outcomes differ only in result id and message.
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult("no_no_no", "tr.133.none", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_NONE));
            AddTestResult(new TestResult("no_no_yes", "tr.133.proxyserver", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_PROXYSERVER));
            AddTestResult(new TestResult("no_yes_no", "tr.133.autoconfigscript", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_AUTOCONFIGSCRIPT));
            AddTestResult(new TestResult("no_yes_yes", "tr.133.autoconfigscript_proxyserver", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_AUTOCONFIGSCRIPT_PROXYSERVER));
            AddTestResult(new TestResult("yes_no_no", "tr.133.wpad", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD));
            AddTestResult(new TestResult("yes_no_yes", "tr.133.wpad_proxyserver", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_PROXYSERVER));
            AddTestResult(new TestResult("yes_yes_no", "tr.133.wpad_autoconfigscript", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_AUTOCONFIGSCRIPT));
            AddTestResult(new TestResult("yes_yes_yes", "tr.133.wpad_autoconfigscript_proxyserver", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_WPAD_AUTOCONFIGSCRIPT_PROXYSERVER));
            AddTestResult(new TestResult("ERROR", "tr.133.ERROR", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_ERROR));
            AddTestResult(new TestResult("skip", "tr.133.skip", TestStatus.running, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_133_SKIP));
        }
    }
}
