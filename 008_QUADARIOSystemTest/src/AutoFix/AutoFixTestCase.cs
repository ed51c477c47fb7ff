using System;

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
            foreach (AutoFixStatus status in Enum.GetValues(typeof(AutoFixStatus)))
            {
                AddTestResult(new TestResult(status.ToString(), "autofix." + status, GetTestStatus(status.ToString()),
                    info.DefaultDesctiption + ": " + status, null));
            }
        }

        /// <summary>
        /// The repair vocabularies differ from test to test: failed or erroneous repairs fail, a
        /// repair that could not be tried warns, anything else passes.
        /// </summary>
        private static TestStatus GetTestStatus(string status)
        {
            if (status.Contains("Fail") || status.Contains("Error"))
            {
                return TestStatus.Fail;
            }
            if (status.Contains("Enough") || status.Contains("Unknown") || status.Contains("NonFixable"))
            {
                return TestStatus.Warning;
            }
            return TestStatus.Pass;
        }

        protected override void GetValue()
        {
            // A reused test has already collected its value earlier in this run, so only the fix
            // is done.
            RawValue = _test.DoRepair(_isReusedTest).Status.ToString();
        }
    }
}
