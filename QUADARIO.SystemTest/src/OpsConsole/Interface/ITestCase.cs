/*
 * Contract for a test case run through Execute, given whether realtime initialization succeeded,
 * with a JSON result.
 */
using System.Collections.Generic;

namespace QUADARIO.SystemTest.OpsConsole.Interface
{
    public interface ITestCase
    {
        void Execute(bool isInitRealtimeSuccess);
        string Name { get; }
        string JsonResult { get; }
        bool RequireRealtime { get; }
        List<object> TestParams { get; set; }
    }
}
