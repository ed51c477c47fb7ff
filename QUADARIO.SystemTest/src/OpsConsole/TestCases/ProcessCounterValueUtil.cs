using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    /// <summary>
    /// Measures the CPU usage of processes over a short sampling period, in percent of the whole
    /// machine.
    /// </summary>
    public class ProcessCounterValueUtil
    {
        private const int SamplingMilliseconds = 1000;
        private readonly int _decimalPointDigit;

        public ProcessCounterValueUtil(int decimalPointDigit)
        {
            _decimalPointDigit = decimalPointDigit;
        }

        /// <summary>
        /// One value per process id that is running; ids of processes that are not are left out.
        /// </summary>
        public List<IProcessCounterValue> GetCpuUsage(int[] processIds)
        {
            var processes = new List<Process>();
            foreach (int id in processIds)
            {
                try
                {
                    processes.Add(Process.GetProcessById(id));
                }
                catch (ArgumentException)
                {
                    Logger.Trace("ProcessCounterValueUtil.GetCpuUsage(): no process {0}", id);
                }
            }

            var start = processes.ToDictionary(p => p.Id, p => p.TotalProcessorTime);
            var watch = Stopwatch.StartNew();
            Thread.Sleep(SamplingMilliseconds);
            double elapsed = watch.Elapsed.TotalMilliseconds * Environment.ProcessorCount;

            var values = new List<IProcessCounterValue>();
            foreach (var process in processes)
            {
                using (process)
                {
                    try
                    {
                        process.Refresh();
                        double used = (process.TotalProcessorTime - start[process.Id]).TotalMilliseconds;
                        values.Add(new ProcessCounterValue { ProcessId = process.Id, DecimalPointDigit = _decimalPointDigit, Value = (float)(used * 100d / elapsed) });
                    }
                    catch (InvalidOperationException)
                    {
                        // Ended while sampled.
                    }
                }
            }
            return values;
        }
    }
}
