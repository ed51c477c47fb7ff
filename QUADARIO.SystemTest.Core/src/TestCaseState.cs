namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Lifecycle of a test case from creation to processed result.
    /// </summary>
    public enum TestCaseState
    {
        Unknown,

        Created,

        Running,

        RunningDone,

        ProcessResultDone,

        /// <summary>
        /// The state a test ends its run in.
        /// </summary>
        Completed = RunningDone
    }
}
