/*
 * Pairs a process id with one float counter reading.
 */
namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    public interface IProcessCounterValue
    {
        int ProcessId { get; set; }
        float Value { get; set; }
    }
}
