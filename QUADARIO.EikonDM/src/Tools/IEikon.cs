/*
 * Reads and writes named settings, converts CP URLs to HTTP URLs, flushes a settings source, reads
 * global proxy credentials and tells whether the user is signed on.
 */
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Tools
{
    interface IEikon
    {
        string GetXMLValue(string settingName);
        string GetProperty(string settingName);
        string GetPropertyVersionValue(bool expand, string settingName);
        string SetProperty(string source, string settingName, string value);
        string CpUrlToHttpUrl(string cpUrl);
        void FlushSource(string source);
        void GetGlobalProxyInformation(out string username, out string password);
        bool IsAlreadySignedOn();
    }

}
