/*
 * Decides whether Excel's AccessVBOM security setting is on, using an Excel version that is stored
 * under "excel.version" and read through GetGlobalReDefineResult. GetValue turns that version into
 * an Office registry path and reads AccessVBOM from both HKLM and HKCU at that path. It then sets
 * RawValue to one of the three strings registered in CreateResultsList: Enabled passes, while
 * Disabled and the retrieval error fail.
 */
using Microsoft.Win32;
using System;
using QUADARIO.SystemTest.Tests.Prerequisites;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    /// <summary>
    /// Checks if Microsoft Excel VBOM (Visual Basic Object Model) enabled.
    /// </summary>
    public class VisualBasicObjectModel : Test
    {
        public VisualBasicObjectModel()
        {
            Init();
        }

        protected override void GetValue()
        {
            // Handled forms are "not_install", a major version number as text, or "old"; Excel not
            // being installed is reported as a retrieval error, not as Disabled.
            string resultExcel = GetGlobalReDefineResult("excel.version");
            if (resultExcel == "not_install")
            {
                RawValue = "unableToRetrieveDataError";
                return;
            }

            string registryPath = null;
            try
            {
                // For example "16" gives SOFTWARE\Microsoft\Office\16.0\Excel\Security, while a
                // number below 11, such as "10", leaves the path null.
                if (Convert.ToInt32(resultExcel) >= 11)
                {
                    registryPath = "SOFTWARE\\Microsoft\\Office\\" + resultExcel +
                                   ".0\\Excel\\Security";
                }
            }
            catch (FormatException)
            {
                // Non-numeric versions other than "old" also leave the path null.
                if (resultExcel == "old")
                {
                    registryPath = "SOFTWARE\\Microsoft\\Office\\11.0\\Excel\\Security";
                }
            }
            // With no usable path the setting is reported as Disabled rather than as an error.
            if (string.IsNullOrEmpty(registryPath))
            {
                RawValue = "Disabled";
                return;
            }

            //Read machine wide registry and user specific registry values
            int currentUserValue = 0;
            int localMachineValue = 0;
            try
            {
                var localMachineKey = Registry.LocalMachine.OpenSubKey(registryPath);
                var currentUserKey = Registry.CurrentUser.OpenSubKey(registryPath);

                if (currentUserKey != null)
                {
                    // A missing key or value leaves 0 for that hive, since Convert.ToInt32 maps
                    // null to 0.
                    currentUserValue = Convert.ToInt32(currentUserKey.GetValue("AccessVBOM"));
                }
                if (localMachineKey != null)
                {
                    localMachineValue = Convert.ToInt32(localMachineKey.GetValue("AccessVBOM"));
                }
            }
            catch (Exception e)
            {
                Logger.Error("VisualBasicObjectModel.GetValue(): error = " + e.Message);
                RawValue = "unableToRetrieveDataError";
                return;
            }

            // Either hive is enough, so HKCU 0 with HKLM 1 still gives Enabled; only exactly 1
            // counts, so any other value such as 2 reads as Disabled.
            if (currentUserValue == 1 || localMachineValue == 1)
            {
                RawValue = "Enabled";
            }
            else
            {
                RawValue = "Disabled";
            }
        }

        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_139;
            _groupId = "#group.prerequisites.software";
            _testId = "139";
            _defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST139;
            _defaultRecommendation = null;
            _groupName = "Prerequisites";
            CreateResultsList();
        }

        /// <summary>
        /// Both state entries share the id "tr.139"; only Disabled carries a recommendation.
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult(
                "Enabled",
                "tr.139",
                TestStatus.Pass,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_139_VBOM_ENABLED,
                null));

            AddTestResult(new TestResult(                       
                "Disabled",
                "tr.139",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_139_VBOM_DISABLED,
                Messages.Messages.TESTMSG_RUN_RECOMMENDATION_TEST_139_ENABLE_VCOM));

            AddTestResult(new TestResult(
                "unableToRetrieveDataError",
                "tr.error.unable_to_retrieve_data",
                TestStatus.Fail,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_ERROR_UNNABLE_TO_RETRIEVE_DATA,
                null));
        }
    }
}
