using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QUADARIO.EikonDM.SystemTest;
using QUADARIO.EikonDM.UI;
using QUADARIO.SystemTest;

namespace QUADARIO.EikonDM.Communication
{
    /// <summary>
    /// Runs the system test's prerequisites suite before an installation or update, shows the
    /// result on the UI object ("PREREQUISTIES_RESULT") and keeps the names of the failed tests.
    /// Returns 0 when all passed, 915 when only optional tests warn, 919 when a test failed.
    /// </summary>
    class Tester : ISystemTester
    {
        private readonly IEikonDM _theEikonDM;
        private readonly List<string> _failedCases = new List<string>();
        private readonly AutoResetEvent _completed = new AutoResetEvent(false);
        private TestCompleteEventArgs _completeArgs;
        protected ISystemTestEngine Engine;

        public Tester(IEikonDM theEikonDM)
        {
            _theEikonDM = theEikonDM;
        }

        public IUIObject UIObject { private get; set; }

        public int RunPrerequisitesCheck()
        {
            return CheckPrerequisites(UIObject);
        }

        public int CheckPrerequisites(IUIObject theUIObject)
        {
            UIObject = theUIObject;
            if (Engine == null)
            {
                Engine = new SystemTestEngine();
            }
            _failedCases.Clear();
            Engine.TestStartEvent += OnTestStart;
            Engine.TestProgressEvent += OnTestProgress;
            Engine.TestCompleteEvent += OnTestComplete;
            try
            {
                Engine.SelectTest(SystemTestSuite.Prerequisite);
                // A silent run completes inside RunTest; otherwise the engine's thread signals.
                Engine.RunTest();
                _completed.WaitOne();
            }
            finally
            {
                Engine.TestStartEvent -= OnTestStart;
                Engine.TestProgressEvent -= OnTestProgress;
                Engine.TestCompleteEvent -= OnTestComplete;
                // A non-silent run keeps the engine's thread after Done: the check ends it.
                ((IDisposable)Engine).Dispose();
                Engine = null;
            }

            var result = new PrerequisitesResult(_completeArgs.ResultSortByStatus, _completeArgs.ResultSortByGroup);
            _failedCases.AddRange(result.List.OfType<Test>().Where(test => test.Is(TestStatus.Fail)).Select(test => test.TestName));
            _theEikonDM.logger.Information("Prerequisites check: " + result.SummaryResult + ", failed: " + string.Join(",", _failedCases));
            if (UIObject != null)
            {
                UIObject.SetData("PREREQUISTIES_RESULT", result);
            }

            switch (result.SummaryResult)
            {
                case TestStatus.FINISHED_WITH_FAIL:
                    return 919;
                case TestStatus.FINISHED_WITH_SUCCESS_EXCEPT_OPTIONALS:
                    return 915;
                default:
                    return 0;
            }
        }

        public List<string> GetFailedCases()
        {
            return _failedCases;
        }

        private void OnTestStart(object sender, TestStartEventArgs e)
        {
            _theEikonDM.logger.Trace("Prerequisites check started");
        }

        private void OnTestProgress(object sender, TestProgressEventArgs e)
        {
            if (UIObject != null && e.Type == DisplayableType.Test)
            {
                UIObject.SetProgressText(e.Title);
            }
        }

        private void OnTestComplete(object sender, TestCompleteEventArgs e)
        {
            _completeArgs = e;
            _completed.Set();
        }
    }
}
