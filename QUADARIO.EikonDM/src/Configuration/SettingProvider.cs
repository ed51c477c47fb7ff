using KobraConfigProvider;
using KobraProviderManager;

namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// The settings of the sources ("Machine", "LocalOverride") kept by the platform's
    /// configuration provider. A name "A.B" of source "Machine" is the property "{Machine}A/B".
    /// Values reach the source's file on Flush. Methods return 0 on success, -2 on failure.
    /// </summary>
    internal class SettingProvider : ISettingProvider
    {
        private static SettingProvider _instance;

        public static SettingProvider Instance
        {
            get { return _instance ?? (_instance = new SettingProvider()); }
        }

        private readonly object _provider;

        private SettingProvider()
        {
            _provider = new KobraProviderManager.KobraProviderManager().FindProvider("Configuration");
        }

        private static string Normalize(string source, string name)
        {
            name = name.Replace('.', '/');
            return string.IsNullOrEmpty(source) ? name : "{" + source + "}" + name;
        }

        public int SetValue(string source, string name, string value)
        {
            var provider = _provider as IKobraPropertyProvider;
            if (provider == null || string.IsNullOrEmpty(source))
                return -2;
            provider.SetPropertyValue(Normalize(source, name), value);
            return 0;
        }

        /// <summary>
        /// The value read, or defaultValue (and -2) when the setting is missing or empty.
        /// </summary>
        public int GetValue(string source, string name, ref string value, string defaultValue)
        {
            var provider = _provider as IKobraPropertyProvider;
            string read = provider == null ? null : provider.GetPropertyValue(Normalize(source, name));
            if (string.IsNullOrEmpty(read))
            {
                value = defaultValue;
                return -2;
            }
            value = read;
            return 0;
        }

        public int GetValueEx(string source, string name, out string value, string defaultValue)
        {
            string result = string.Empty;
            int retValue = GetValue(source, name, ref result, defaultValue);
            value = result;
            return retValue;
        }

        /// <summary>
        /// Like GetValue, with the provider's expansion of %VARIABLES% in the value.
        /// </summary>
        public int GetExpandedValue(string source, string name, ref string value, string defaultValue = "")
        {
            var provider = _provider as IKobraPropertyVersionProvider;
            string read = provider == null ? null : provider.GetPropertyVersionValue(true, Normalize(source, name));
            if (string.IsNullOrEmpty(read))
            {
                value = defaultValue;
                return -2;
            }
            value = read;
            return 0;
        }

        public int ExpandValue(string source, string name, string inputValue, out string outputValue, string defaultValue)
        {
            string value = inputValue;
            int result = GetExpandedValue(source, name, ref value, defaultValue);
            outputValue = value;
            return result;
        }

        /// <summary>
        /// The provider has no removal: the setting is emptied, which reads as missing.
        /// </summary>
        public int RemoveValue(string source, string name)
        {
            return SetValue(source, name, string.Empty);
        }

        /// <summary>
        /// The provider here holds local sources only, so there is nothing to switch.
        /// </summary>
        public void ForceLocalSources(bool p)
        {
        }

        public void Flush(string source)
        {
            var holder = _provider as ISourceHolder;
            if (holder != null)
                holder.FlushSource(source);
        }

        /// <summary>
        /// The provider reads its sources itself; there is no copy here to rebuild.
        /// </summary>
        public int RecoverSource()
        {
            return _provider == null ? -2 : 0;
        }
    }
}
