/*
 * Base for typed test cases whose Execute stores the outcome as JSON in JsonResult, which stays
 * null until Execute runs. Subclasses supply RunTestCase. Execute skips RunTestCase when realtime
 * is required but its setup failed, and reports GetFailedInitRealtimeResult instead.
 */
using System.Collections.Generic;
using QUADARIO.SystemTest.OpsConsole.Interface;

namespace QUADARIO.SystemTest.OpsConsole.Core
{
    public abstract class BaseTestCase<TResult> : Test, ITestCase
    {
        public string Name { get; private set; }

        public bool RequireRealtime { get; private set; }

        public List<object> TestParams { get; set; }

        public string JsonResult { get; private set; }

        protected BaseTestCase(string name) : base(name)
        {
            Name = name;
            // Decided by the runtime type, so every BaseTestCaseRealtime subclass requires
            // realtime for the object's whole life.
            RequireRealtime = this is BaseTestCaseRealtime<TResult>;
        }

        public void Execute(bool isInitRealtimeSuccess)
        {

            if (RequireRealtime && !isInitRealtimeSuccess)
            {
                JsonResult = ToJson(((BaseTestCaseRealtime<TResult>) this).GetFailedInitRealtimeResult());
                
                return;
            }

            var result = RunTestCase();

            JsonResult = ToJson(result);
        }

        protected virtual string ToJson(TResult result)
        {
            // The JSON carries the test's Name under the key Name and the result under value.
            var json = new JsonResultDataContract<TResult>
                       {
                           StatName = Name,
                           Value = result
                       };
            
            return json.ToJsonString();
        }

        protected abstract TResult RunTestCase();
    }
}
