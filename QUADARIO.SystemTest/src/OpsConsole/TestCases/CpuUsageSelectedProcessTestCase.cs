/*
 * Collects CPU usage for the process IDs passed as test parameters and writes each result as one
 * JSON line. If the helper cannot be created, the constructor only logs a warning. Later runs then
 * return an empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.SystemTest.OpsConsole.Core;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal class CpuUsageSelectedProcessTestCase : BaseTestCase<List<IProcessCounterValue>>
    {

        private readonly ProcessCounterValueUtil _processCounterValueUtil;
        public CpuUsageSelectedProcessTestCase()
            :base("CPUUSAGE")
        {
            try
            {
                _processCounterValueUtil = new ProcessCounterValueUtil(2);
            }
            catch(Exception ex)
            {
                Logger.Warning("CpuUsageSelectedProcessTestCase.ctor() Error in constructor - {0}", ex.Message);
            }
        }


       
        protected override List<IProcessCounterValue> RunTestCase()
        {
            if (TestParams == null)
            {
                return null;
            }
            // Keeps only boxed ints above zero, each once. For example, parameters {7, "7", 7, 0}
            // yield [7].
            var ids = TestParams.OfType<int>().Where(x => x > 0).Distinct().ToArray();
            if (_processCounterValueUtil==null)
            {
                // A null helper means the constructor caught an exception.
                return new List<IProcessCounterValue>(0);
            }
            return _processCounterValueUtil.GetCpuUsage(ids);
        }

        protected override string ToJson(List<IProcessCounterValue> cpuUsageList)
        {
            if (cpuUsageList == null)
            {
                return string.Empty;
            }
            //sort by process ID
            cpuUsageList = cpuUsageList.OrderBy(x => x.ProcessId).ToList();

            string newLine = Environment.NewLine;
            // Writes one line per process in ascending ID order. For example, process 42 gets the
            // stat name "CPU42".
            return string.Join(newLine, cpuUsageList.Select(x=> new JsonResultDataContract<float> {StatName = "CPU"+x.ProcessId, Value=x.Value}).Select(x=>x.ToJsonString()));

        }
    }

    
}
