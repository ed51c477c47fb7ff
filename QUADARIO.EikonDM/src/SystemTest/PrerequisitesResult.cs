using System.Linq;
using QUADARIO.SystemTest;

namespace QUADARIO.EikonDM.SystemTest
{
    /// <summary>
    /// The outcome of a prerequisites run as the installation windows show it: the tests that did
    /// not pass, every result, and the summary (a failed test fails the run, a warning or an alert
    /// makes it pass but for optional tests). Both windows' result interfaces read it.
    /// </summary>
    internal class PrerequisitesResult : ISystemTestResult, global::QUADARIO.EikonDM.SystemTestWrapper.ISystemTestResult
    {
        public PrerequisitesResult(DisplayableList resultByStatus, DisplayableList resultByGroup)
        {
            List = new DisplayableList();
            foreach (var item in resultByStatus.Where(d => d.Is(TestStatus.Fail) || d.Is(TestStatus.Warning) || d.Is(TestStatus.Alert)))
            {
                List.Add(item);
            }
            AllList = resultByGroup;
            SummaryResult = List.Any(d => d.Is(TestStatus.Fail)) ? TestStatus.FINISHED_WITH_FAIL
                : List.Count > 0 ? TestStatus.FINISHED_WITH_SUCCESS_EXCEPT_OPTIONALS
                : TestStatus.Pass;
        }

        public DisplayableList List { get; private set; }
        public TestStatus SummaryResult { get; private set; }
        public DisplayableList AllList { get; private set; }

        public DisplayableList list { get { return List; } }
        public TestStatus summaryResult { get { return SummaryResult; } }
        public DisplayableList allList { get { return AllList; } }
    }
}
