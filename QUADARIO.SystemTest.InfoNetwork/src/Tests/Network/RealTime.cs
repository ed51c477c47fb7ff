/*
 * Defines the real-time subgroup of the network group. The constructor sets its title and ids,
 * then adds the streaming availability, permission uploader, deployment model and network location
 * tests to the DisplayableList.
 */
using System;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.SubGroups;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    //GROUP-INFOREFRESH-REALTIME = realtime = RealTime
    public class RealTime : SubGroup
    {
        public RealTime(DisplayableList list)
            : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_REALTIME;
            _parentGroupId = "#group.network";
            _groupId = "#group.realtime";
            _groupName = "network";

            // An exception thrown while creating or adding any of these tests is written to the
            // console and swallowed. The subgroup is still built, but it holds only the tests
            // added before the failure.
            try
            {
                //AVAILABILITY-IDN_SELECTFEED-5712-marketprice/MARKET_FEED
                list.Add(new StreamingAvailability());

                //AVAILABILITY-IDN_SELECTFEED-6425-marketprice/PERMISSIONUPLOADER
                list.Add(new IDNPermissionUploader());

                //grouping all information for 1.Deployment model ,2.Network locations 
                //1.Deployment model
                list.Add(new CurrentRealTimeDeploymentModel());
                //2.Network locations
                list.Add(new CurrentRealTimeNetwork());
            }
            catch (Exception ex)
            {

                Console.Write(ex.Message);
            }
        }
    }
}
