/*
 * Wraps calls into the platform's configuration provider and URL protocol object, and reads proxy
 * credentials from shared memory. Each configuration method checks that the platform is signed on,
 * creates a new KobraProviderManagerClass, finds the "Configuration" provider and casts it to the
 * interface it needs. When the platform is not signed on, or when the lookup, cast or call throws,
 * the method returns an empty string or does nothing. CpUrlToHttpUrl is the one call that lets
 * exceptions through. GetGlobalProxyInformation skips the sign-on check and reads a named
 * memory-mapped file instead.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using KobraConfigProvider;
using KobraProviderManager;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Contains methods for accessing the Eikon platform configuration
    /// </summary>
    public static class Eikon
    {
        /// <summary>
        /// The `as` cast gives null for a provider without IKobraXmlProvider, so the next call
        /// throws, and the catch turns that into an empty string.
        /// </summary>
        public static string GetXMLValue( string settingName )
        {
            if( EikonDM.Instance.IsSignedOn )
            {
                try
                {
                    //
                    KobraProviderManager.KobraProviderManager kpm = new KobraProviderManagerClass();
                    //
                    IKobraXmlProvider provider = kpm.FindProvider( "Configuration" ) as IKobraXmlProvider;
                    //
                    return provider.GetXml( settingName );
                }
                catch(Exception )
                {
                }
            }
            //
            return string.Empty;
        }

        public static string GetProperty( string settingName )
        {
            if( EikonDM.Instance.IsSignedOn )
            {
                try
                {
                    //
                    KobraProviderManager.KobraProviderManager kpm = new KobraProviderManagerClass();
                    //
                    IKobraPropertyProvider provider = kpm.FindProvider( "Configuration" ) as IKobraPropertyProvider;
                    //
                    return provider.GetPropertyValue( settingName );
                }
                catch
                {
                }
            }
            //
            return string.Empty;
        }

        /// <summary>
        /// expand is passed unchanged to the provider's GetPropertyVersionValue.
        /// </summary>
        public static string GetPropertyVersionValue( bool expand, string settingName )
        {
            if( EikonDM.Instance.IsSignedOn )
            {
                try
                {
                    //
                    KobraProviderManager.KobraProviderManager kpm = new KobraProviderManagerClass();
                    //
                    IKobraPropertyVersionProvider provider = kpm.FindProvider( "Configuration" ) as IKobraPropertyVersionProvider;
                    //
                    return provider.GetPropertyVersionValue( expand, settingName );
                }
                catch
                {
                }
            }
            //
            return string.Empty;
        }

        /// <summary>
        /// Always returns an empty string, whether or not the write took place; the nested catch
        /// blocks swallow any failure.
        /// </summary>
        public static string SetProperty(string source,  string settingName, string value )
        {
            if (EikonDM.Instance.IsSignedOn)
            {
                try
                {
                    //
                    KobraProviderManager.KobraProviderManager kpm = new KobraProviderManagerClass();
                    //
                    IKobraPropertyProvider provider = kpm.FindProvider("Configuration") as IKobraPropertyProvider;
                    // 
                    try
                    {
                        // Dotted names become slash paths, and a non-blank source is added as a
                        // prefix in braces: source User with a.b.c gives {User}a/b/c.
                        settingName = settingName.Replace(".", "/");
                        if( !string.IsNullOrWhiteSpace( source ) )
                        {
                            settingName = "{" + source + "}" + settingName;
                        }

                        provider.SetPropertyValue(settingName, value);
                    }
                    catch (Exception)
                    {

                    }
                }
                catch
                {
                }
            }
            return string.Empty;
        }

        public static string CpUrlToHttpUrl( string cpUrl )
        {
            if( EikonDM.Instance.IsSignedOn )
            {
                // There is no try block here, so errors from creating the object or from
                // GetPlatformIndependentUrl reach the caller.
                CommonPlatformProtocol.CCommonPlatformProtocol obj = new CommonPlatformProtocol.CCommonPlatformProtocolClass();
                //
                return obj.GetPlatformIndependentUrl(cpUrl);
                //
            }
            return string.Empty;
            //
        }
        /// <summary>
        /// Asks the provider, through ISourceHolder, to flush the named source; a failure is not
        /// reported back.
        /// </summary>
        public static void FlushSource(string source)
        {
            if( EikonDM.Instance.IsSignedOn )
            {
                try
                {
                    //
                    KobraProviderManager.KobraProviderManager kpm = new KobraProviderManagerClass();
                    //
                    ISourceHolder provider = kpm.FindProvider("Configuration") as ISourceHolder;
                    //
                    provider.FlushSource(source);
                }
                catch(Exception)
                {
                }
            }
            //
            return;
        }



        public static void GetGlobalProxyInformation( out string username, out string password )
        {
            // Both outputs are set to empty first, so every early return or caught exception
            // leaves them empty.
            username = string.Empty;
            
            password = string.Empty;

            try
            {
                // OpenExisting throws when no mapping with that name exists; the outer catch
                // handles it.
                using( MemoryMappedFile map = MemoryMappedFile.OpenExisting( "FDM_ProxyUserFileMapping" ))
                {
                    using( MemoryMappedViewStream stream = map.CreateViewStream() )
                    {
                        using(BinaryReader reader = new BinaryReader( stream ) )
                        {
                            byte[] bytes = reader.ReadBytes( (int) stream.Length );

                            // The bytes are read as UTF-16 text and converted to ASCII, so
                            // characters outside ASCII are replaced.
                            byte[] ascii = Encoding.Convert( Encoding.Unicode, Encoding.ASCII, bytes );

                            char[] chars = new char[ Encoding.ASCII.GetCharCount( ascii, 0, ascii.Length ) ];

                            Encoding.ASCII.GetChars( ascii, 0, ascii.Length, chars, 0 ); 

                            string data = new string( chars );

                            // The view can be longer than the stored text, so the string is cut at
                            // the first NUL. With no NUL, IndexOf returns -1, Substring throws,
                            // and the outputs stay empty.
                            data = data.Substring( 0, data.IndexOf( '\0' ) );

                            if (string.IsNullOrEmpty(data))
                            {
                                return;
                            }

                            // Expects exactly one space between user name and password, e.g.
                            // "user1 pw1" gives username user1 and password pw1; any other number
                            // of parts leaves both values empty.
                            var divide = data.Split(' ');

                            if (divide.Length != 2)
                            {
                                return;
                            }

                            username = divide[0];
                            password = divide[1];
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
