using System;
using System.Linq;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// Entry of the auto-fix group: running it repairs what the wrapped test found wrong, and the
    /// repair status becomes the raw value.
    /// </summary>
    public class AutoFixTestCase : Test
    {
        private readonly IAutoFixable _test;
        private readonly bool _isReusedTest;

        public AutoFixTestCase(IAutoFixable test, bool isReusedTest)
        {
            _test = test;
            _isReusedTest = isReusedTest;
            var info = test.Info;
            _title = info.Title;
            _testId = info.TestId;
            _defaultDescription = info.DefaultDesctiption;
            _groupId = "#group.autofix";
            _groupName = "Auto Fix";
            foreach (var status in Enum.GetValues(typeof(AutoFixStatus)).Cast<AutoFixStatus>().Distinct())
            {
                AddTestResult(new TestResult(status.ToString(), "autofix." + status, GetTestStatus(status),
                    info.DefaultDesctiption + ": " + status, null));
            }
        }

        /// <summary>
        /// A repair that failed fails, one that could not be tried warns, anything else passes.
        /// </summary>
        private static TestStatus GetTestStatus(AutoFixStatus status)
        {
            switch (status)
            {
                case AutoFixStatus.ErrorOccured:
                case AutoFixStatus.FailedRepair:
                    return TestStatus.Fail;
                case AutoFixStatus.NotEnoughPermission:
                case AutoFixStatus.BitMisMatch:
                case AutoFixStatus.Unknown:
                case AutoFixStatus.NotCryAndNonFixable:
                    return TestStatus.Warning;
                default:
                    return TestStatus.Pass;
            }
        }

        protected override void GetValue()
        {
            // A reused test has already collected its value earlier in this run, so only the fix
            // is done.
            RawValue = _test.DoRepair(_isReusedTest).Status.ToString();
        }
    }
}
