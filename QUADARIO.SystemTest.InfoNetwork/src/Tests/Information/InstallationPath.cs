/*
 * Reports the installation path as information test 49. GetValue and RunTestCase both go through
 * TestLogic to GetInstallationPath, which prefers a non-empty InstallationPathMock and otherwise
 * reads RDE_INSTALL_PATH through Kobra. ProcessValue marks the test passed with result
 * tr.49.default, whatever value was found.
 */
using System;
using System.Linq;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    /// <summary>
    /// Represents a test for installation path info.
    /// </summary>
    public class InstallationPath : BaseTestCase<string>
    {
        /// <summary>
        /// Static backing field, so a mock set on one instance applies to all instances until it is
        /// set back to empty.
        /// </summary>
        private static string _installationPathMock = "";
        public string InstallationPathMock
        {
            get { return _installationPathMock; }
            set { _installationPathMock = value; }
        }
        /// <summary>
        /// InstallationPath constructor
        /// </summary>
        public InstallationPath()
            : base("INSTPATH")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_49;
            _groupId = "#group.information.rde"; 
            _testId = "49";
            _groupName = "information";
        }

        protected override void GetValue()
        {
            RawValue = TestLogic();
        }

        protected override string RunTestCase()
        {
            return TestLogic();
        }

        protected override void ProcessValue()
        {
            _status = TestStatus.Passed;
            _resultID = "tr.49.default";
            this._description = "%(runPropertyURI='value')";
        }

        private string TestLogic()
        {
            return GetInstallationPath();
        }

        private string GetInstallationPath()
        {
            try
            {
                string value = "";

                // An empty mock means no override; an empty configuration value is returned as it
                // is.
                if (!String.IsNullOrEmpty(InstallationPathMock))
                {
                    value = InstallationPathMock;
                    Logger.Trace("InstallationPath.GetInstallationPath(): Installation Path from mocked value = " + value);
                }
                else
                 {
                    value = Kobra.GetKobraConfigPropertyValue("RDE_INSTALL_PATH");
                    Logger.Trace("InstallationPath.GetInstallationPath(): Installation Path from RDE_INSTALL_PATH = " + value);
                }

                return value;
            }
            catch (Exception ex)
            {
                // The failure is logged and turned into a fixed message that becomes the reported
                // value; ProcessValue still marks the test passed.
                Logger.Trace("InstallationPath.GetInstallationPath(): Error occurred while getting installation path: " + ex.Message);
                return "Cannot get Eikon installation path";
            }
        }

    }
}
