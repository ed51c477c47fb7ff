/*
 * Supplies the private-network host list to PelmevanConnectionBase under the id "RFTCONPRIV". The
 * constructor sets the log tag and the test's title, group and id fields. RunWebTest then starts
 * one TestHostConnect task per host and hands the array, not awaited, back to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUADARIO.SystemTest.Messages;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    /// <summary>
    /// Reachability test for the private-network host list; the connect logic and result mapping
    /// live in PelmevanConnectionBase, this class only supplies the hosts.
    /// </summary>
    class PelmevanConnectionPrivateNetwork : PelmevanConnectionBase
    {
        public PelmevanConnectionPrivateNetwork() : base("RFTCONPRIV")
        {
            // Log prefix that marks output from this host list; it is set in the constructor,
            // ahead of any run.
            this._logTag = "[PelmevanConnectionPrivateNetwork]";
            Init();
        }


        /// <summary>
        /// Unlike the registry tests in this document, Init builds no results list and leaves both
        /// the default description and the default recommendation null.
        /// </summary>
        public void Init()
        {
            this._title = Messages.Messages.TESTMSG_DC_TITLE_TEST_148;
            this._groupId = "#group.prerequisites.software";
            this._testId = "148";
            this._defaultDescription = null;
            this._defaultRecommendation = null;
            this._groupName = "Prerequisites";
        }

        /// <summary>
        /// Each host gets its own task from Task.Factory.StartNew, so all 32 probes are queued as
        /// soon as they are created and can run in parallel. The method returns without waiting;
        /// waiting for and combining the TestData results is left to the caller. Every call passes
        /// false as the second argument. Each lambda captures its own string literal, so no loop
        /// variable is shared between tasks, and adding or removing a host means adding or removing
        /// one StartNew line. The array keeps the order of the list.
        /// </summary>
        protected override Task<TestData>[] RunWebTest()
        {
            // Hosts are grouped by domain: eight heartbeat and identity hosts in the first domain,
            // then heartbeat, apps, gateway, proxy and views hosts for amers1, amers2, apac1 and
            // emea1 in the second domain, then four shared hosts, of which sts is again in the
            // first domain.
            return new List<Task<TestData>>()
            {
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1.heartbeat.ciam.platformnet.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1.identity.ciam.platformnet.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2.heartbeat.ciam.platformnet.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2.identity.ciam.platformnet.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1.heartbeat.ciam.platformnet.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1.identity.ciam.platformnet.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1.heartbeat.ciam.platformnet.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1.identity.ciam.platformnet.example", false)),

                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1.heartbeat.ciam.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1-apps.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1-gateway.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1-proxy.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers1-views.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2.heartbeat.ciam.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2-apps.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2-gateway.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2-proxy.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("amers2-views.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1.heartbeat.ciam.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1-apps.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1-gateway.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1-proxy.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apac1-views.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1.heartbeat.ciam.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1-apps.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1-gateway.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1-proxy.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("emea1-views.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("apps.platform.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("desktop.extranet.platformbiz.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("sts.identity.ciam.platformnet.example", false)),
                Task<TestData>.Factory.StartNew(() => TestHostConnect("workspace.extranet.platformbiz.example", false))
            }.ToArray();
        }

    }
}
