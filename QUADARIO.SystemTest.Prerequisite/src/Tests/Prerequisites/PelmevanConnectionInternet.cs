/*
 * Internet connectivity test that probes a fixed list of hosts in parallel through the base class.
 * RunWebTest starts one task per host, each calling TestHostConnect over https. The base RunTest
 * waits up to 30 seconds for all of them and fails the test if any host fails. The constructor
 * sets the log tag before Init fills in the display metadata.
 */
using System.Threading.Tasks;

using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly.
    /// </summary>
    class PelmevanConnectionInternet : PelmevanConnectionBase
    {
        public PelmevanConnectionInternet() : base("RFTCONINT")
        {
            // Replaces the base tag so that log lines from the shared RunTest name this test.
            _logTag = "[PelmevanConnectionInternet]";
            // Init registers no results; RunTest adds the single pass or fail result after the
            // probes finish.
            Init();
        }

        public void Init()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_147;
            _groupId = "#group.prerequisites.software";
            _testId = "147";
            // Description and recommendation stay null; the failing hosts reach the user through
            // the message parameter that RunTest builds.
            _defaultDescription = null;
            _defaultRecommendation = null;
            _groupName = "Prerequisites";
        }

        /// <summary>
        /// StartNew starts each task immediately, so the returned array is already running and all
        /// 32 probes run concurrently on thread-pool threads. useHttp is left false, so every host
        /// is tried over https. The order of the entries sets the order of the failure lines in the
        /// message.
        /// </summary>
        protected override Task<TestData>[] RunWebTest()
        {
            // To add a host, add one more StartNew entry; nothing else holds the count.
            return new[]
            {
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1.heartbeat.ciam.vendornet.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1.identity.ciam.vendornet.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2.heartbeat.ciam.vendornet.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2.identity.ciam.vendornet.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1.heartbeat.ciam.vendornet.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1.identity.ciam.vendornet.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1.heartbeat.ciam.vendornet.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1.identity.ciam.vendornet.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1.heartbeat.ciam.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1-apps.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1-gateway.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1-proxy.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1-views.platform.vendor.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2.heartbeat.ciam.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2-apps.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2-gateway.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2-proxy.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2-views.platform.vendor.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1.heartbeat.ciam.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1-apps.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1-gateway.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1-proxy.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1-views.platform.vendor.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1.heartbeat.ciam.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1-apps.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1-gateway.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1-proxy.platform.vendor.example")),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1-views.platform.vendor.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("apps.platform.vendor.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("terminal.vendor.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("sts.identity.ciam.vendornet.example")),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("workspace.vendor.example"))
            };
        }
    }
}
