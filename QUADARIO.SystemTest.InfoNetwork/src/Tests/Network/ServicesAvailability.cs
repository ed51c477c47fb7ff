/*
 * Defines the service availability subgroup of the network group. The constructor sets the title
 * and ids, then adds five checks to the DisplayableList in this order: three service tests, the
 * core platform connection check and the secondary platform connection check.
 */
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.SubGroups;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /////GROUP-NETWORK-SERVICE_AVAILABILITY = serviceAvailability  : 
    public class ServicesAvailability : SubGroup
    {
        public ServicesAvailability(DisplayableList list)
            : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_SERVICEAVAILABILITY;
            _parentGroupId = "#group.network";
            _groupId = "#group.serviceAvailability";
            _groupName = "network";

            //METRIC-NETWORK-SERVICE_AVAILABILITY-MARKETSTORE  : 

            //AVAILABILITY - SERVICE - 27737 Network.ServicesAvailability.MARKETSTORE  pids=[5736249], type=REALTIME
            TRDriveService trDriveTest = new TRDriveService();
            list.Add(trDriveTest);

            //AVAILABILITY - SERVICE - 27738 Network.ServicesAvailability.VIEWS
            ViewsService viewsService = new ViewsService();
            list.Add(viewsService);

            //AVAILABILITY - SERVICE - 27739 Network.ServicesAvailability.GATEWAY
            GatewayService gatewayService = new GatewayService();
            list.Add(gatewayService);

            //CORE FUNCTIONALITY (Connectivity Checks)
            list.Add(new PlatformConnectionCheck());

            //Secondary Platform Connectivity Checks
            list.Add(new QUADARIO.SystemTest.InfoNetwork.Tests.NetworkServicesAvailability.SecondaryPlatformConnectionCheck());
        }
    }
}
