namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// The product's configuration store, as the host (IEikonDMInfo) serves it.
    /// </summary>
    public static class Kobra
    {
        private static External.IEikonDMInfo Host
        {
            get { return SystemTestProxy.Instance.EikonDMInfo; }
        }

        public static string GetKobraConfigPropertyValue(string name)
        {
            return Host.GetSettingValue(name);
        }

        public static string GetKobraConfigPropertyVersionValue(bool expand, string name)
        {
            return Host.GetSettingVersionValue(expand, name);
        }

        /// <summary>
        /// The XML of a node of the store, such as "TIMESERIES/TSI"; "" when the store cannot give
        /// it.
        /// </summary>
        public static string GetKobraConfigXMLValue(string path)
        {
            try
            {
                KobraProviderManager.KobraProviderManager manager = new KobraProviderManager.KobraProviderManagerClass();
                var provider = manager.FindProvider("Configuration") as KobraProviderManager.IKobraXmlProvider;
                return provider == null ? string.Empty : provider.GetXml(path);
            }
            catch (System.Exception e)
            {
                Logger.Warning("Kobra.GetKobraConfigXMLValue(): cannot read [{0}]: {1}", path, e.Message);
                return string.Empty;
            }
        }

        public static string SetKobraConfigPropertyValue(string source, string name, string value)
        {
            return Host.SetSettingValue(source, name, value);
        }

        public static void FlushSource(string source)
        {
            Host.FlushSource(source);
        }

        public static string CpUrlToHttpUrl(string cpUrl)
        {
            return Host.CpUrlToHttpUrl(cpUrl);
        }

        /// <summary>
        /// The version of the installed product, for when the store has no MSI product version.
        /// </summary>
        public static string GetCurrentEikonVersion()
        {
            return Host.Product == null ? null : Host.Product.Version;
        }

        /// <summary>
        /// An account signed on without a user identity (no UUID) is anonymous.
        /// </summary>
        public static bool IsAnonymousLoginAccount()
        {
            return string.IsNullOrEmpty(GetKobraConfigPropertyValue("USERDETAILS/UUID"));
        }
    }
}
