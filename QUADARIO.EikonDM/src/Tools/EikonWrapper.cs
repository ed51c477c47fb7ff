/*
 * Reads and writes configuration settings, converts platform URLs and flushes setting sources, but
 * only while EikonDM.Instance reports a sign-on. The four private getters each build a fresh
 * KobraProviderManager, look up the provider named Configuration and cast it to the interface the
 * caller needs. No sign-on, a thrown lookup or a failed cast all give null. The public methods
 * then fall back to string.Empty or do nothing, so no exception from the lookup reaches callers.
 * GetGlobalProxyInformation does not check sign-on and reads a named shared-memory block instead.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using CommonPlatformProtocol;
using KobraConfigProvider;
using KobraProviderManager;

namespace QUADARIO.EikonDM.Tools
{
    internal class EikonWrapper : IEikon
    {
        private const string Configuration = "Configuration";

        /// <summary>
        /// Every provider-based member checks this first, so after sign-out they all return empty
        /// values.
        /// </summary>
        public bool IsAlreadySignedOn()
        {
            return EikonDM.Instance.IsSignedOn;
        }

        /// <summary>
        /// Returns null when not signed on, when the lookup throws, or when the Configuration
        /// provider does not implement IKobraPropertyProvider. Nothing is cached between calls.
        /// </summary>
        private IKobraPropertyProvider GetKobraPropertyProvider()
        {
            if (!this.IsAlreadySignedOn())
            {
                return null;
            }

            try
            {
                KobraProviderManager.KobraProviderManager providerManager = new KobraProviderManager.KobraProviderManager();
                IKobraPropertyProvider provider = providerManager.FindProvider(Configuration) as IKobraPropertyProvider;
                return provider;
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Same lookup as GetKobraPropertyProvider, cast to IKobraPropertyVersionProvider instead;
        /// null on no sign-on, exception or failed cast.
        /// </summary>
        private IKobraPropertyVersionProvider GetKobraPropertyVersionProvider()
        {
            if (!this.IsAlreadySignedOn())
            {
                return null;
            }

            try
            {
                KobraProviderManager.KobraProviderManager providerManager = new KobraProviderManager.KobraProviderManager();
                IKobraPropertyVersionProvider provider = providerManager.FindProvider(Configuration) as IKobraPropertyVersionProvider;
                return provider;
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Same lookup again, cast to IKobraXmlProvider; the null cases are identical.
        /// </summary>
        private IKobraXmlProvider GetKobraXmlProvider()
        {
            if (!this.IsAlreadySignedOn())
            {
                return null;
            }

            try
            {
                KobraProviderManager.KobraProviderManager providerManager = new KobraProviderManager.KobraProviderManager();
                IKobraXmlProvider provider = providerManager.FindProvider(Configuration) as IKobraXmlProvider;
                return provider;
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Same lookup, cast to ISourceHolder; FlushSource treats null as nothing to flush.
        /// </summary>
        private ISourceHolder GetSourceHolder()
        {
            if (!this.IsAlreadySignedOn())
            {
                return null;
            }

            try
            {
                KobraProviderManager.KobraProviderManager providerManager = new KobraProviderManager.KobraProviderManager();
                ISourceHolder providder = providerManager.FindProvider(Configuration) as ISourceHolder;
                return providder;
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Unlike the provider getters this has no try block, so an exception while constructing
        /// CCommonPlatformProtocol reaches the caller of CpUrlToHttpUrl.
        /// </summary>
        private ICommonPlatformProtocol GetCommonPlatformProtocol()
        {
            if (this.IsAlreadySignedOn())
            {
                return new CCommonPlatformProtocol();
            }

            return null;
        }

        /// <summary>
        /// An empty result may mean no sign-on, no XML provider, or an empty value from GetXml.
        /// </summary>
        public string GetXMLValue(string settingName)
        {
            // get provider
            IKobraXmlProvider provider = this.GetKobraXmlProvider();

            if (provider != null)
            {
                return provider.GetXml(settingName);
            }

            return string.Empty;
        }

        /// <param name="settingName">e.g. DWA.Version</param>
        public string GetProperty(string settingName)
        {
            // get provider
            IKobraPropertyProvider provider = this.GetKobraPropertyProvider();

            if (provider != null)
            {
                return provider.GetPropertyValue(settingName);
            }

            return string.Empty;
        }


        /// <summary>
        /// expand is passed through unchanged to the provider.
        /// </summary>
        public string GetPropertyVersionValue(bool expand, string settingName)
        {
            // get provider
            IKobraPropertyVersionProvider provider = this.GetKobraPropertyVersionProvider();

            if (provider != null)
            {
                return provider.GetPropertyVersionValue(expand, settingName);
            }

            return string.Empty;
        }

        public string SetProperty(string source, string settingName, string value)
        {
            // get provider
            IKobraPropertyProvider provider = this.GetKobraPropertyProvider();

            if (provider == null)
            {
                return string.Empty;
            }

            // Dots become slashes and a non-blank source is prefixed in braces; for example source
            // Temporary with APP.X.Y yields {Temporary}APP/X/Y.
            settingName = settingName.Replace(".", "/");

            if (!string.IsNullOrWhiteSpace(source))
            {
                settingName = "{" + source + "}" + settingName;
            }

            provider.SetPropertyValue(settingName, value);

            // Always returns string.Empty, whether or not the value was written.
            return string.Empty;
        }

        public string CpUrlToHttpUrl(string cpUrl)
        {
            ICommonPlatformProtocol provider = this.GetCommonPlatformProtocol();

            if (provider != null)
            {
                return provider.GetPlatformIndependentUrl(cpUrl);
            }

            return string.Empty;
        }

        public void FlushSource(string source)
        {
            ISourceHolder provider = this.GetSourceHolder();

            if (provider == null)
            {
                return;
            }
            
            provider.FlushSource(source);
        }

        public void GetGlobalProxyInformation(out string username, out string password)
        {
            // Outputs start empty, so every early return and the catch leave them empty rather
            // than unassigned.
            username = string.Empty;
            password = string.Empty;

            try
            {
                // The block must already exist under this name; otherwise OpenExisting throws and
                // the catch leaves both outputs empty.
                using (var mappedFile = MemoryMappedFile.OpenExisting("FDM_ProxyUserFileMapping"))
                using (var viewStream = mappedFile.CreateViewStream())
                using (var r = new BinaryReader(viewStream))
                {
                    // from Unicode to ASCII
                    var content = r.ReadBytes((int) viewStream.Length);
                    // Content is read as UTF-16 and converted to ASCII, so non-ASCII characters
                    // become question marks.
                    var ansicontent = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, content);
                    var ansichars = new char[Encoding.ASCII.GetCharCount(ansicontent, 0, ansicontent.Length)];
                    Encoding.ASCII.GetChars(ansicontent, 0, ansicontent.Length, ansichars, 0);
                    var ansistr = new string(ansichars);

                    // retrive only the substring until zero terminator
                    ansistr = ansistr.Substring(0, ansistr.IndexOf('\0'));

                    // If no zero character was found, the Substring above throws and both outputs
                    // stay empty; a zero at the very start gives an empty string here.
                    if (string.IsNullOrEmpty(ansistr))
                    {
                        return;
                    }

                    // split the string into username and password
                    var pair = ansistr.Split(' ');
                    // Exactly one space must separate the parts: "user pass" gives user and pass,
                    // while "user" or "a b c" leave both outputs empty.
                    if (pair.Length != 2)
                    {
                        return;
                    }

                    username = pair[0];
                    password = pair[1];
                }
            }
            catch (Exception)
            {}
        }
    }
}
