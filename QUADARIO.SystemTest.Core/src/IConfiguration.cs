/*
 * Declares the test suites that can be chosen and a read-only configuration contract that exposes
 * a data center name and the selected suite.
 */
namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Selects which group of tests runs.
    /// </summary>
    public enum SystemTestSuite
    {
        Prerequisite,
        Information,
        Network,
        PrerequisiteNetwork,
        All,
        FXT,
        None,
        Default,
        undefined,
        Full,
        CompleteTestSuite,
        ResultViewer,
        NetworkNotConnected,
        CommonPlatform,
        FxtPre
    }

    /// <summary>
    /// Implementers supply both values; the members offer only getters.
    /// </summary>
    public interface IConfiguration
    {
        string DataCenter { get; }

        SystemTestSuite TestSuite { get; }
    }
}
