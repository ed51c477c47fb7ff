using KobraProviderManager;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Reads configuration properties straight from the platform's "Configuration" provider.
    /// </summary>
    public class KobraProviderWrapper
    {
        private readonly IKobraPropertyProvider _provider;

        public KobraProviderWrapper()
        {
            var providerManager = new KobraProviderManagerClass();
            _provider = providerManager.FindProvider("Configuration") as IKobraPropertyProvider;
        }

        /// <summary>
        /// Empty when the provider is not available.
        /// </summary>
        public string GetProperty(string name)
        {
            return _provider == null ? string.Empty : _provider.GetPropertyValue(name);
        }
    }
}
