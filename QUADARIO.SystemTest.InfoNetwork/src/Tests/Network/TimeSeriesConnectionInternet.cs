/*
 * Checks connectivity to time series hosts on the public internet, reported as test 149 in the
 * not-connected networking group. The constructor passes its code to PelmevanConnectionBase, sets
 * the log tag and calls Init to fill the display fields. RunWebTest starts one task per host, each
 * calling the inherited TestHostConnect. It returns the tasks without waiting on them, leaving the
 * waiting and the combining of their TestData results to its caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Tests.Prerequisites;

namespace QUADARIO.SystemTest.Tests.Network
{
    internal class TimeSeriesConnectionInternet : PelmevanConnectionBase
    {
        public TimeSeriesConnectionInternet() : base("TSCONINT")
        {
            _logTag = "[TimeSeriesConnectionInternet]";

            Init();
        }

        /// <summary>
        /// Init only assigns fields, so calling it again resets the title, ids and group name and
        /// sets the description and recommendation back to null.
        /// </summary>
        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_149;
            _groupId = "#group.networking.not-connected";
            _testId = "149";
            _defaultDescription = null;
            _defaultRecommendation = null;
            _groupName = "network";
        }

        protected override Task<TestData>[] RunWebTest()
        {
            // The hosts span three regions with timeseries, ts-chunk and hosted-hmds names, but
            // amers1 has no hosted-hmds entry, which gives eleven tasks rather than twelve.
            // Task.Factory.StartNew queues each task on the thread pool, so the probes run
            // concurrently.
            return new List<Task<TestData>>
            {
                Task.Factory.StartNew(() => { return TestHostConnect("amers1-timeseries.platform.vendor-public.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("amers1-ts-chunk.platform.vendor-public.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("amers2-hosted-hmds.platform.vendor-public.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("amers2-timeseries.platform.vendor-public.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("amers2-ts-chunk.platform.vendor-public.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("apac1-hosted-hmds.platform.vendor-public.example"); }),              
                Task.Factory.StartNew(() => { return TestHostConnect("apac1-timeseries.platform.vendor-public.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("apac1-ts-chunk.platform.vendor-public.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("emea1-hosted-hmds.platform.vendor-public.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("emea1-timeseries.platform.vendor-public.example"); }),
                Task.Factory.StartNew(() => { return TestHostConnect("emea1-ts-chunk.platform.vendor-public.example"); })                
            }.ToArray();
        }
    }
}
