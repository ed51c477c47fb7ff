/*
 * Defines the Computer Information subgroup, which sets its title, its parent and own group ids
 * and its group name, then appends eleven information tests to the shared list. Tests go into the
 * list in the order written, after the subgroup's own fields are set.
 */
using QUADARIO.SystemTest.Tests.Information;

namespace QUADARIO.SystemTest.Tests.Information
{
    using QUADARIO.SystemTest;
    using QUADARIO.SystemTest.SubGroups;
    using QUADARIO.SystemTest.Messages;

    #region Computer Information

    public class ComputerInformation : SubGroup
    {
        public ComputerInformation(DisplayableList list)
            : base(list)
        {
            this._title = Messages.TESTMSG_DC_TITLE_GROUP_INFORMATION_SYSTEM;
            // This parent id matches the id the Information group sets for itself, and the own id
            // matches the group id each of the local tests sets.
            this._parentGroupId = "#group.information";
            this._groupId = "#group.information.system";
            this._groupName = "information";

            list.Add(new ComputerName());
            list.Add(new ComputerDomain());
            list.Add(new WindowsUserAccountName());
            list.Add(new UserRights());
            list.Add(new UserTimeZone()); // #27
            list.Add(new LocalTime());
            list.Add(new UserLocale()); // #23
            list.Add(new ExcelLanguage()); // #29
            list.Add(new ThinClientRunMode());
            list.Add(new ScreenNumber());
            list.Add(new ScreenDetails());
        }
    }

    #endregion
}
