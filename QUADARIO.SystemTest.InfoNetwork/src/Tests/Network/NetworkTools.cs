/*
 * Registers the connected networking subgroup under the network parent group and adds its four
 * tests to the shared display list in order: download bandwidth, upload bandwidth, average
 * latency, platform name.
 */
using QUADARIO.SystemTest.SubGroups;

using Messages = QUADARIO.SystemTest.Messages.Messages;

namespace QUADARIO.SystemTest.Tests.Network
{
    public class NetworkTools : SubGroup
    {
        public NetworkTools(DisplayableList list) : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_NETWORKING_CONNECTED;
            _parentGroupId = "#group.network";
            _groupId = "#group.networking.connected";
            _groupName = "network";

            //**** Tests ****
            list.Add(new DownloadBandwidth());
            list.Add(new UploadBandwidth());
            list.Add(new AverageLatency());
            list.Add(new PlatformName());
        }
    }
}
