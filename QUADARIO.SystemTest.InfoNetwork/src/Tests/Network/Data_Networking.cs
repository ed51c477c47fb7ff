/*
 * Defines three network groups that share one title but use different group ids. The full Network
 * group constructs seven subgroups on the list without keeping them, so their constructors must do
 * the work. The check-update group adds one realtime test directly to the list. The not-connected
 * group constructs only the offline tools subgroup.
 */
using QUADARIO.SystemTest.Tests.Network;
using QUADARIO.SystemTest.Tests.Prerequisites;

namespace QUADARIO.SystemTest.Tests.Network
{
    using QUADARIO.SystemTest;
    using QUADARIO.SystemTest.Groups;
    using QUADARIO.SystemTest.Messages;

    #region Network

    internal class Network : Group
    {
        public Network(DisplayableList list)
            : base(list)
        {
            this._title = Messages.TESTMSG_DC_TITLE_GROUP_NETWORK;
            this._groupId = "#group.network";
            this._groupName = "network";

            new News(list);
            new ServicesAvailability(list);
            new NetworkCapabilities(list);
            new RealTime(list);
			new NetworkTools(list);
            new DEX2(list);
            new TimeSeries(list);
        }
    }

    #endregion

    #region Network For CheckUpdate

    internal class NetworkForCheckUpdate : Group
    {
        public NetworkForCheckUpdate(DisplayableList list)
            : base(list)
        {
            this._title = Messages.TESTMSG_DC_TITLE_GROUP_NETWORK;
            this._groupId = "#group.networking.check-update";
            this._groupName = "network";

            // This group adds its test itself instead of going through a subgroup.
            list.Add(new QUADARIO.SystemTest.Tests.Information.RealtimeInformationForCheckUpdate());
        }
    }
    #endregion

    #region Network Not Connected

    internal class NetworkNotConnected : Group
    {
        public NetworkNotConnected(DisplayableList list)
            : base(list)
        {
            this._title = Messages.TESTMSG_DC_TITLE_GROUP_NETWORK;
            this._groupId = "#group.networking.not-connected";
            this._groupName = "network";

            new NetworkToolsNotConnected(list);
        }
    }

    #endregion
}
