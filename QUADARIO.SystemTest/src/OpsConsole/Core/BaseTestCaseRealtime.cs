/*
 * Base for test cases that need realtime; each must supply the result reported when realtime
 * initialization failed.
 */
namespace QUADARIO.SystemTest.OpsConsole.Core
{
    public abstract class BaseTestCaseRealtime<TResult> : BaseTestCase<TResult>
    {
        protected BaseTestCaseRealtime(string name) : base(name)
        {
        }

        public abstract TResult GetFailedInitRealtimeResult();
    }
}
