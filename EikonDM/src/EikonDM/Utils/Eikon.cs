/*
 * Static helpers that act only while RDMC reports a signed-on session and otherwise return an
 * empty string or do nothing. GetProperty, SetProperty and FlushSource each create a new
 * KobraProviderManager, look up its "Configuration" provider and cast it to the interface they
 * need. Any exception in those three, including a call on a failed as-cast, is swallowed and ends
 * in an empty result. CpUrlToHttpUrl goes through a separate protocol object.
 */
using System;
using XPath=System.Xml.XPath;
using System.Xml;
using QUADARIO.EikonDMEXE;

namespace QUADARIO.EikonDM.Utils
{
    public static class Eikon
    {

        /// <summary>
        /// Returns the provider's value for settingName, or an empty string when not signed on or
        /// when any step throws; a null from the as-cast causes an exception that is caught here
        /// too.
        /// </summary>
        public static string GetProperty(string settingName)
        {
            if (RDMC.IsSignedOn)
            {
                try
                {
                    KobraProviderManager.KobraProviderManager providerManagerObj = new KobraProviderManager.KobraProviderManagerClass();
                    KobraProviderManager.IKobraPropertyProvider propertyProvider = providerManagerObj.FindProvider("Configuration") as KobraProviderManager.IKobraPropertyProvider;
                    return propertyProvider.GetPropertyValue(settingName);

                }
                catch (Exception )
                {
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes value under a key built from settingName with dots turned into slashes and, for a
        /// non-blank source, a braced prefix, so source "User" with "a.b" gives "{User}a/b". Every
        /// path returns an empty string, so callers cannot tell whether the write succeeded.
        /// </summary>
        public static string SetProperty(string source, string settingName, string value)
        {
            if (RDMC.IsSignedOn)
            {
                try
                {
                    KobraProviderManager.KobraProviderManager providerManagerObj = new KobraProviderManager.KobraProviderManagerClass();
                    KobraProviderManager.IKobraPropertyProvider propertyProvider = providerManagerObj.FindProvider("Configuration") as KobraProviderManager.IKobraPropertyProvider;
                    try
                    {
                        settingName = settingName.Replace(".", "/");
                        if (!string.IsNullOrWhiteSpace(source))
                        {
                            settingName = "{" + source + "}" + settingName;
                        }
                        propertyProvider.SetPropertyValue(settingName, value);
                    }
                    catch (Exception )
                    {

                    }
                }
                catch (Exception )
                {
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike the other helpers this has no try block, so exceptions from creating the object
        /// or converting the URL reach the caller.
        /// </summary>
        public static string CpUrlToHttpUrl(string cpUrl)
        {
            if (RDMC.IsSignedOn)
            {
                CommonPlatformProtocol.ICommonPlatformProtocol cpObj = new CommonPlatformProtocol.CCommonPlatformProtocolClass();
                return cpObj.GetPlatformIndependentUrl(cpUrl);
            }
            return string.Empty;
        }

        /// <summary>
        /// Views the configuration provider as a source holder and asks it to flush the named
        /// source; nothing is reported back and errors are swallowed.
        /// </summary>
        public static void FlushSource(string source)
        {
            if (RDMC.IsSignedOn)
            {
                try
                {
                    KobraProviderManager.KobraProviderManager providerManagerObj = new KobraProviderManager.KobraProviderManagerClass();
                    KobraConfigProvider.ISourceHolder sourceHolder = providerManagerObj.FindProvider("Configuration") as KobraConfigProvider.ISourceHolder;
                    sourceHolder.FlushSource(source);
                }
                catch (Exception )
                {

                }
            }
        }
    }
}
