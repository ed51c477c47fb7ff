/*
 * Reports the machine's domain by reading the Domain property of Win32_ComputerSystem through a
 * WMI query, storing the returned text as the raw value. ProcessValue always passes and points the
 * description at the value property. The test is hidden and left out of the report when Kobra
 * reports an anonymous login account.
 */
using QUADARIO.SystemTest.OpsConsole.Core;
using Status = QUADARIO.SystemTest.TestStatus;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    using QUADARIO.SystemTest;
    using QUADARIO.SystemTest.Messages;

    #region Windows Server Control DH

    /// <summary>
    /// Windows Server Control DH - Domain (25)
    /// </summary>
    public class ComputerDomain : Test
    {
        #region Public Constructors

        public ComputerDomain()
        {
            this._title = Messages.TESTMSG_DC_TITLE_TEST_25;
            this._groupId = "#group.information.system";
            this._testId = "25";
            this._defaultDescription = Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_25;
            this._groupName = "information";
            this._visible = !Kobra.IsAnonymousLoginAccount();
            this.IsIncludeInReport = !Kobra.IsAnonymousLoginAccount();
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void GetValue()
        {
            RawValue = WMIQuery.GetWMIStringValue("SELECT Domain FROM Win32_ComputerSystem", "Domain");
        }

        protected override void ProcessValue()
        {
            this._status = Status.PASSED;
            // This placeholder refers to the value property, so the shown description is the
            // queried domain text.
            this._description = "%(runPropertyURI='value')";
        }

        #endregion Protected Methods
    }

    #endregion Windows Server Control DH
}
