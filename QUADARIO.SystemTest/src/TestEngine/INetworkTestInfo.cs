/*
 * Holds a data center and network type as settable strings.
 */
namespace QUADARIO.SystemTest.TestEngine
{
    public interface INetworkTestInfo
    {
        string DataCenter { get; set; }
        string NetworkType { get; set; }
    }
}
