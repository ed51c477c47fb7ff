/*
 * Builds the not-connected networking group by creating test instances from type names, putting
 * the data center into each title and adding them to the shared display list in a fixed order.
 * Types whose name contains FailOver are created only when the data center is AMER, compared
 * without regard to case; the others are always created. Before they are added, the tests are
 * filtered to the network group and sorted by network type descending, then by data center
 * ascending.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.SystemTest.Core;
using System;
using QUADARIO.SystemTest.TestEngine;

namespace QUADARIO.SystemTest.Tests.Network
{
    public class NetworkToolsNotConnected : SubGroups.SubGroup
    {
        public NetworkToolsNotConnected(DisplayableList list)
            : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_NETWORKING_CONNECTED;
            _parentGroupId = "#group.network";
            _groupId = "#group.networking.not-connected";
            _groupName = "network";

            var isAmer = SystemTestProxy.Instance.DataCenter.Equals("AMER", StringComparison.InvariantCultureIgnoreCase);

            // Create the list of test run objects ourselves, based on the test configuration !!! 
            var testTypes = new[]
                                {   
                                    Type.GetType("QUADARIO.SystemTest.Tests.Network.TimeSeriesConnectionInternet"),
                                    Type.GetType("QUADARIO.SystemTest.Tests.Network.TimeSeriesConnectionPrivateNetwork"),
                                };

            var testList = new DisplayableList();
            // Type.GetType gives null for a name it cannot resolve, and testType.Name would then
            // throw, so every listed name must resolve.
            foreach (var testType in testTypes)
            {
                // With the two names listed above only the else branch runs; a listed FailOver
                // type would be added only for AMER.
                if (testType.Name.Contains("FailOver"))
                {
                    if (isAmer)
                    {
                        var failOverDCTest = (Test)Activator.CreateInstance(testType);
                        // The %GEO_ZONE% placeholder takes the raw data center value, for example
                        // AMER.
                        failOverDCTest.Title = failOverDCTest.Title.Replace("%GEO_ZONE%", SystemTestProxy.Instance.DataCenter);
                        testList.Add(failOverDCTest);
                    }
                }
                else
                {
                    var test = (Test)Activator.CreateInstance(testType);
                    test.Title = test.Title.Replace("%GEO_ZONE%", SystemTestProxy.Instance.DataCenter);
                    testList.Add(test);
                }
            }

            // Tests whose group name is not network are dropped here, and only the sorted result
            // is appended to the caller's list.
            var orderedTestList = SortNetworkTestDisplayOrder(testList);
            foreach (var test in orderedTestList)
            {
                list.Add(test);
            }
        }

        /// <summary>
        /// Sorting the Network settings group in information display 
        /// 1. Network setting for private network Datacentre 1
        /// 2. Network setting for private network Datacentre 2
        /// 3. Network setting for internet Datacentre 1
        /// 4. Network setting for internet Datacentre 2
        /// </summary>
        /// <param name="testList"></param>
        /// <returns></returns>
        private IEnumerable<Test> SortNetworkTestDisplayOrder(IEnumerable testList)
        {
            // A null list gives null, which the constructor's foreach would not accept; the
            // constructor always passes a non-null list.
            if (testList == null) { return null; }

            var query = from t in testList.OfType<Test>()
                        where t.GroupName.Equals("network", StringComparison.OrdinalIgnoreCase)
                        select t;

            var list = query.ToList();

            // Descending NetworkType puts Private Network before Internet, then ascending
            // DataCenter puts a value ending in 1 before one ending in 2, which gives the order in
            // the summary. Tests that do not implement INetworkTestInfo get empty keys and so sort
            // after the rest.
            return list.OrderByDescending(n => (n is INetworkTestInfo) ? (n as INetworkTestInfo).NetworkType
                : string.Empty).ThenBy(d => (d is INetworkTestInfo) ? (d as INetworkTestInfo).DataCenter
                : string.Empty).ToList();
        }
    }
}
