namespace QUADARIO.SystemTest.Watchdog
{
    /// <summary>
    /// How the watched system test run came to an end.
    /// </summary>
    public enum STTermination
    {
        Exited,
        TimedOut
    }
}
