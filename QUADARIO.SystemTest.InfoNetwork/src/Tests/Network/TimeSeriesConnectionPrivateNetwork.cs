/*
 * Checks connectivity to the time series hosts on the private network, reported as test 150 in the
 * not-connected networking group. Apart from its code, log tag, title and test id, it matches the
 * internet variant. The constructor hands its code to PelmevanConnectionBase and calls Init for
 * the display fields. RunWebTest then returns one started task per host, each running the
 * inherited TestHostConnect, without waiting on any of them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Tests.Prerequisites;

namespace QUADARIO.SystemTest.Tests.Network
{
    internal class TimeSeriesConnectionPrivateNetwork : PelmevanConnectionBase
    {
        public TimeSeriesConnectionPrivateNetwork() : base("TSCONPRIV")
        {
            _logTag = "[TimeSeriesConnectionPrivateNetwork]";

            Init();
        }

        /// <summary>
        /// Init is public and only assigns fields. The description and recommendation are left null
        /// here, so whatever the base class does with null defaults applies.
        /// </summary>
        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_150;
            _groupId = "#group.networking.not-connected";
            _testId = "150";
            _defaultDescription = null;
            _defaultRecommendation = null;
            _groupName = "network";
        }

        protected override Task<TestData>[] RunWebTest()
        {
            // There are eleven host names: timeseries and ts-chunk for each of amers1, amers2,
            // apac1 and emea1, plus hosted-hmds for every region except amers1. Each name gets its
            // own thread-pool task, so a slow host does not delay the others from starting.
            return new List<Task<TestData>>
            {
                Task.Factory.StartNew(() => { return TestHostConnect("amers1-timeseries.platform.vendor-private.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("amers1-ts-chunk.platform.vendor-private.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("amers2-hosted-hmds.platform.vendor-private.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("amers2-timeseries.platform.vendor-private.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("amers2-ts-chunk.platform.vendor-private.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("apac1-hosted-hmds.platform.vendor-private.example"); }),              
                Task.Factory.StartNew(() => { return TestHostConnect("apac1-timeseries.platform.vendor-private.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("apac1-ts-chunk.platform.vendor-private.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("emea1-hosted-hmds.platform.vendor-private.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("emea1-timeseries.platform.vendor-private.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("emea1-ts-chunk.platform.vendor-private.example"); })                
            }.ToArray();
        }
    }  
}
