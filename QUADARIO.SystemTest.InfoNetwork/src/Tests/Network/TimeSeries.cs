/*
 * Defines the time series subgroup of the network group. The constructor sets its title and ids,
 * then adds the snapshot availability test followed by the streaming availability test to the
 * DisplayableList that is also passed to the base SubGroup.
 */
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.SubGroups;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    //GROUP-INFOREFRESH-TIMESERIES = tsi = TimeSeries :
    public class TimeSeries : SubGroup
    {
        public TimeSeries(DisplayableList list) : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_TSI;
            _parentGroupId = "#group.network";
            _groupId = "#group.tsi";
            _groupName = "network";

            ////AVAILABILITY-TIMESERIES-5710-TIMESERIES_SNAPSHOT  
            list.Add(new TimeSeriesSnapshotAvailability());

            ////AVAILABILITY-TIMESERIES-5711-TIMESERIES_STREAMING  
            list.Add(new TimeSeriesStreamingAvailability());
        }
    }
}
