/*
 * Exposes whether a proxy is enabled and its URI, both read-only.
 */
namespace QUADARIO.EikonDM.Tools
{
    internal interface IProxyAgent
    {
        bool Enabled { get; }
        string Uri { get; }
    }
}
