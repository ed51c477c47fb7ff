/*
 * Defines the update agent subgroup of the information group. It sets the title and ids and adds a
 * single RegisterProduct test to the DisplayableList that is also passed to the base SubGroup.
 */
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.SubGroups;

namespace QUADARIO.SystemTest.Tests.Information
{
    public class UpdateAgentInformation : SubGroup
    {
        public UpdateAgentInformation(DisplayableList list)
            : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_UPDATES;
            _parentGroupId = "#group.information";
            _groupId = "#group.updateagent-information";
            _groupName = "information";

           //INFORMATION - 27779 Information.UpdateHub.ApgyHealth 
           list.Add(new RegisterProduct());
        }
    }
}
