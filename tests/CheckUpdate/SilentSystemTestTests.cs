using System;
using System.Threading;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.Task;
using Xunit;

namespace EikonDM.Tests.CheckUpdate
{
    /// <summary>
    /// The silent system test as the new starter reaches it: EikonDMTaskAnalyzer picks SystemTestTask for the
    /// diagnostics start page. The run itself goes SystemTestRunner.Run -> 004 SystemTestProxy (WPF-typed
    /// window fields: cannot load under Mono); the task's single-instance rule comes before it.
    /// </summary>
    public class SilentSystemTestTests : IDisposable
    {
        public SilentSystemTestTests()
        {
            Environment.SetEnvironmentVariable("EIKONDM_UNITTEST_MODE", null);
            NewEikonDmCode.Initialize();
        }

        public void Dispose()
        {
            NewEikonDmCode.Initialize();
        }

        [Fact]
        public void SilentSystemTest_WhileAnotherOneRuns_IsSkippedWithMinusTwo()
        {
            bool created;
            // The mutex a running silent system test holds.
            using (var running = new Mutex(true, "{3BDCB6E4-1CA0-43BE-A6BD-4D4264514A72}", out created))
            {
                var task = EikonDMTaskAnalyzer.GetTask("EikonDM.exe _startPage=Diagnostics_PAGE _diagnosticsPage=DiagnosticsSimple_PAGE _silentMode=1");

                Assert.IsType<SystemTestTask>(task);
                Assert.Equal(-2, task.Run());
                running.ReleaseMutex();
            }
        }
    }
}
