// Stand-in for the platform's configuration store COM server (KobraProviderManager type library).
// The real store lives in the running terminal; this one keeps the same interfaces and backs the
// "Configuration" provider with an XML file (KobraConfigurationStore.Path).
using System;
using System.Runtime.InteropServices;

namespace KobraProviderManager
{
    public interface IKobraProviderManager
    {
        object FindProvider(string name);
    }

    [ComImport, Guid("5E8B0D4A-6C43-4F0B-9D0E-2B6C1A3F7E01"), CoClass(typeof(KobraProviderManagerClass))]
    public interface KobraProviderManager : IKobraProviderManager
    {
    }

    public interface IKobraPropertyProvider
    {
        string GetPropertyValue(string name);
        void SetPropertyValue(string name, string value);
    }

    public interface IKobraXmlProvider
    {
        string GetXml(string name);
    }

    public interface IKobraPropertyVersionProvider
    {
        string GetPropertyVersionValue(bool expand, string name);
    }

    public class KobraProviderManagerClass : KobraProviderManager
    {
        /// <summary>Only the "Configuration" provider exists; other names give null.</summary>
        public object FindProvider(string name)
        {
            return string.Equals(name, "Configuration", StringComparison.OrdinalIgnoreCase) ? new KobraConfigurationStore() : null;
        }
    }
}
