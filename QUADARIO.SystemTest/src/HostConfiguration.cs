namespace QUADARIO.SystemTest
{
    /// <summary>
    /// What the engine hands the advisor groups: the suite chosen and the data center of the run.
    /// </summary>
    public class HostConfiguration : IConfiguration
    {
        public SystemTestSuite TestSuite { get; set; }

        public string DataCenter
        {
            get { return SystemTestProxy.Instance.DataCenter; }
        }
    }
}
