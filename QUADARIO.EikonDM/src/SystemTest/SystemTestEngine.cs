/*
 * Wraps a QUADARIO.SystemTest.Engine for EikonDM, passing suite selection and runs straight to it
 * and re-raising its start, progress and completion events on its own public events. The
 * constructor first sets the logger and EikonDM info on the shared SystemTestProxy instance, then
 * subscribes to the inner engine. Each new wrapper therefore replaces the proxy settings left by
 * any earlier one.
 */
namespace QUADARIO.EikonDM.SystemTest
{
    using System;

    internal class SystemTestEngine : ISystemTestEngine, IDisposable
    {
        private readonly QUADARIO.SystemTest.Engine _testEngine = new QUADARIO.SystemTest.Engine();

        public SystemTestEngine()
        {
            QUADARIO.SystemTest.SystemTestProxy.Instance.Logger = new LoggerForSystemTest();
            QUADARIO.SystemTest.SystemTestProxy.Instance.EikonDMInfo = new Configuration.SystemTestInfo(EikonDM.Instance);
            this._testEngine.TestStartEvent += new EventHandler<QUADARIO.SystemTest.TestStartEventArgs>(this.OnTestStartEvent);
            this._testEngine.TestProgressEvent += new EventHandler<QUADARIO.SystemTest.TestProgressEventArgs>(this.OnTestProgressEvent);
            this._testEngine.TestCompleteEvent += new EventHandler<QUADARIO.SystemTest.TestCompleteEventArgs>(this.OnTestCompleteEvent);
        }

        private void OnTestCompleteEvent(object sender, QUADARIO.SystemTest.TestCompleteEventArgs e)
        {
            // The event is invoked without a null check, so each of the three public events needs
            // a handler attached before RunTest. The sender passed on is the inner engine, not
            // this wrapper.
            this.TestCompleteEvent(sender, e);
        }

        private void OnTestProgressEvent(object sender, QUADARIO.SystemTest.TestProgressEventArgs e)
        {
            this.TestProgressEvent(sender, e);
        }

        private void OnTestStartEvent(object sender, QUADARIO.SystemTest.TestStartEventArgs e)
        {
            this.TestStartEvent(sender, e);
        }

        public void RunTest()
        {
            _testEngine.RunTest();
        }

        /// <summary>
        /// Called without an argument, this selects the Full suite.
        /// </summary>
        public void SelectTest(QUADARIO.SystemTest.SystemTestSuite suite = QUADARIO.SystemTest.SystemTestSuite.Full)
        {
            _testEngine.SelectTest(suite);
        }

        public event EventHandler<QUADARIO.SystemTest.TestStartEventArgs> TestStartEvent;

        public event EventHandler<QUADARIO.SystemTest.TestCompleteEventArgs> TestCompleteEvent;

        public event EventHandler<QUADARIO.SystemTest.TestProgressEventArgs> TestProgressEvent;

        /// <summary>
        /// Ends the engine, with the thread a non-silent run keeps after Done.
        /// </summary>
        public void Dispose()
        {
            _testEngine.Dispose();
        }
    }
}
