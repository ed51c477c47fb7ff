/*
 * A plain record pairs a process ID with a CPU usage value, and CpuSingleUsageData implements the
 * same interface.
 */
namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    public class CpuSingleUsage : ICpuSingleUsage
    {
        #region Properties

        public int ProcessId { get; set; }
        public float Value { get; set; }

        #endregion
    }

    public interface ICpuSingleUsage
    {
        int ProcessId { get; set; }
        float Value { get; set; }
    }
}
