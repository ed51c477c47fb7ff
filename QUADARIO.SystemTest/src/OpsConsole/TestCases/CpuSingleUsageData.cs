/*
 * Wraps a CpuSingleUsage record together with a PerformanceCounter for one process, and rounds
 * each CPU value before storing it. GetCpuSingleUsage returns the same inner record rather than a
 * copy, so later writes through this wrapper show up in it.
 */
using System.Diagnostics;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    using System;

    public class CpuSingleUsageData : ICpuSingleUsage
    {
        private const int CpuValueDecimalPoint = 2;
        private readonly CpuSingleUsage _cpuSingleUsage;

        public int ProcessId
        {
            get { return _cpuSingleUsage.ProcessId; }
            set { _cpuSingleUsage.ProcessId = value; }
        }

        public float Value
        {
            get
            {
                return _cpuSingleUsage.Value;
            }
            set
            {
                // Rounding to two decimal places means a value of 12.3456 is stored and read back
                // as 12.35.
                _cpuSingleUsage.Value = (float)Math.Round(value, CpuValueDecimalPoint);
            }
        }

        public PerformanceCounter Counter { get; set; }

        public CpuSingleUsageData(int pid, PerformanceCounter processorTimeCounter)
        {
            _cpuSingleUsage = new CpuSingleUsage();
            ProcessId = pid;
            Counter = processorTimeCounter;
        }

        public CpuSingleUsage GetCpuSingleUsage()
        {
            return _cpuSingleUsage;
        }
    }
}
