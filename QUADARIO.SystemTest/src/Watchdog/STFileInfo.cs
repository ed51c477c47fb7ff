/*
 * Holds a prefix, termination and retry count as settable properties.
 */
namespace QUADARIO.SystemTest.Watchdog
{
    class STFileInfo
    {
        public string Prefix { get; set; }
        public STTermination Termination { get; set; }
        public int RetryNumber { get; set; }
    }
}
