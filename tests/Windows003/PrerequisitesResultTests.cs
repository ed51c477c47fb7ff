using System.Linq;
using QUADARIO.EikonDM.SystemTest;
using QUADARIO.SystemTest;
using Xunit;

namespace EikonDM.Tests.Windows003
{
    public class PrerequisitesResultTests
    {
        private static DisplayableList Results(params TestStatus[] statuses)
        {
            var list = new DisplayableList();
            for (int i = 0; i < statuses.Length; i++)
            {
                list.Add(new Test("test" + i) { Status = statuses[i] });
            }
            return list;
        }

        [Fact]
        public void AFailedTestFailsTheRunAndOnlyTheTestsNotPassedAreListed()
        {
            var all = Results(TestStatus.Pass, TestStatus.Fail, TestStatus.Warning);

            var result = new PrerequisitesResult(all, all);

            Assert.Equal(TestStatus.FINISHED_WITH_FAIL, result.SummaryResult);
            Assert.Equal(new[] { "test1", "test2" }, result.List.OfType<Test>().Select(t => t.TestName));
            Assert.Equal(3, result.allList.Count);
        }

        [Fact]
        public void WarningsAloneLetTheRunPassButForOptionalTests()
        {
            var all = Results(TestStatus.Pass, TestStatus.Alert);

            Assert.Equal(TestStatus.FINISHED_WITH_SUCCESS_EXCEPT_OPTIONALS, new PrerequisitesResult(all, all).summaryResult);
        }
    }
}
