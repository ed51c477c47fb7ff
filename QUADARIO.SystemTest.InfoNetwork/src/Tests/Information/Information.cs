/*
 * Defines the top-level Information group with id #group.information, then constructs its four
 * subgroups on the same list. The instances are not stored, so their constructors must do all the
 * work of adding tests.
 */
namespace QUADARIO.SystemTest.Tests.Information
{
    using QUADARIO.SystemTest;
    using QUADARIO.SystemTest.Groups;
    using QUADARIO.SystemTest.Messages;

    #region Information

    public class Information : Group
    {
        public Information(DisplayableList list)
            : base(list)
        {
            this._title = Messages.TESTMSG_DC_TITLE_GROUP_INFORMATION;
            this._groupId = "#group.information";
            this._groupName = "information";

            new ComputerInformation(list);
            new ProductInformation(list);
            new CyvaVioSettings(list);
            new UpdateAgentInformation(list);
        }
    }

    #endregion
}
