/*
 * Defines the RDE subgroup of the information group. The constructor sets the title, the parent
 * and own group ids and the group name. It then adds seven tests, in this order, to the caller's
 * DisplayableList, which it also passes to the base SubGroup: user country, user id, installation
 * path, the market feed and OMM sessions, and the DACS user name and position.
 */
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.SubGroups;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    //GROUP_INFORMATION_RDE
    public class CyvaVioSettings : SubGroup
    {
        public CyvaVioSettings(DisplayableList list)
            : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_INFORMATION_RDE;
            _parentGroupId = "#group.information";
            _groupId = "#group.information.rde";
            _groupName = "information";

            //METRIC-INFORMATION-RDE-CONTENT_DELIVERY_NETWORK
            list.Add(new UserCountry());

            //INFORMATION - 27741 Information.RDE.TRUSERID
            list.Add(new UserID());

            //INFORMATION - 27742 Information.RDE.INSTALLATION_PATH
            list.Add(new InstallationPath());

            //METRIC-INFORMATION-RDE-REALTIME_SOURCE
            list.Add(new MarketFeedSession());

            //METRIC-INFORMATION-RDE-OMM_SESSION
            list.Add(new OMMSession()); 

            list.Add(new DACSUserName()); 

            list.Add(new DACSPosition()); 
        }
    }
}
