/*
 * Creates WebRequests whose proxy comes from static overrides or, failing those, the host's
 * settings. It also copies WinINet cookies onto requests, extracts the sign-on session cookie, and
 * shows the Windows credential prompt. The three proxy fields are static, so once set they apply
 * to every later request in the process.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Web requests made the way the platform makes them: through the host's proxy and with the
    /// sign-on cookies WinINet holds.
    /// </summary>
    public static class Internet
    {
        private const string SsoCookieName = "iPlanetDirectoryPro";
        /// <summary>
        /// Set only by SetProxyUsernamePassword. A null field falls back to the host's value, each
        /// field on its own.
        /// </summary>
        private static string _proxyServer;
        private static string _proxyUsername;
        private static string _proxyPassword;

        public static WebRequest CreateWebRequest(string url)
        {
            var request = WebRequest.Create(url);
            string server, username, password;
            GetProxyUsernamePassword(out server, out username, out password);
            // With no server, the request keeps the default proxy WebRequest.Create gave it.
            if (!string.IsNullOrEmpty(server))
            {
                var proxy = new WebProxy(server);
                // Credentials are attached only with a non-empty username; the password may still
                // be null.
                if (!string.IsNullOrEmpty(username))
                {
                    proxy.Credentials = new NetworkCredential(username, password);
                }
                request.Proxy = proxy;
            }
            return request;
        }

        /// <summary>
        /// Copies the cookies WinINet holds for the request's address onto the request.
        /// </summary>
        public static void SetCookies(HttpWebRequest request)
        {
            // A null name asks WinINet for all cookies of the address, returned as "a=1; b=2".
            // CookieContainer.SetCookies takes a comma-separated list, hence the Replace.
            string cookies = GetCookie(request.RequestUri.ToString(), null);
            // An existing container is kept and added to; a missing one is created so the cookies
            // can be sent.
            if (request.CookieContainer == null)
            {
                request.CookieContainer = new CookieContainer();
            }
            if (!string.IsNullOrEmpty(cookies))
            {
                request.CookieContainer.SetCookies(request.RequestUri, cookies.Replace("; ", ","));
            }
        }

        /// <summary>
        /// The sign-on session cookie set for the platform's sign-on address, or "" when there is
        /// none.
        /// </summary>
        public static string GetiPlanetDirectoryPro()
        {
            // With a name, WinINet returns "name=value", and the prefix is stripped, so
            // "iPlanetDirectoryPro=abc" gives "abc". A cookie in any other form is returned
            // unchanged.
            string cookie = GetCookie(Kobra.GetKobraConfigPropertyValue("RDE_SSO_BASE_URL"), SsoCookieName);
            string prefix = SsoCookieName + "=";
            return cookie.StartsWith(prefix) ? cookie.Substring(prefix.Length) : cookie;
        }

        public static void SetProxyUsernamePassword(string proxy, string username, string password)
        {
            _proxyServer = proxy;
            _proxyUsername = username;
            _proxyPassword = password;
        }

        /// <summary>
        /// Credentials set here win over the host's proxy settings.
        /// </summary>
        public static void GetProxyUsernamePassword(out string server, out string username, out string password)
        {
            // A null host leaves any field that has no override set to null.
            var host = SystemTestProxy.Instance.EikonDMInfo;
            server = _proxyServer ?? (host == null ? null : host.ProxyServerUrl);
            username = _proxyUsername ?? (host == null ? null : host.ProxyUsername);
            password = _proxyPassword ?? (host == null ? null : host.ProxyPassword);
        }

        /// <summary>
        /// Asks the user for the credentials of the given target with the Windows prompt.
        /// </summary>
        public static bool PromptForPassword(string target, out string username, out string password)
        {
            // cbSize must hold the marshalled struct size before the call; the target is also
            // shown as the caption.
            var info = new CREDUI_INFO { cbSize = Marshal.SizeOf(typeof(CREDUI_INFO)), pszCaptionText = target };
            var user = new StringBuilder(513);
            var pwd = new StringBuilder(257);
            bool save = false;
            // Generic credentials with DO_NOT_PERSIST, so nothing is stored. Only a 0 return
            // counts as success, but username and password are filled from the buffers either way.
            int result = CredUIPromptForCredentials(ref info, target, IntPtr.Zero, 0, user, user.Capacity, pwd, pwd.Capacity, ref save, CREDUI_FLAGS_GENERIC_CREDENTIALS | CREDUI_FLAGS_DO_NOT_PERSIST);
            username = user.ToString();
            password = pwd.ToString();
            return result == 0;
        }

        private static string GetCookie(string url, string name)
        {
            try
            {
                // size goes in as the buffer capacity. A false return, for example with no cookie
                // or a buffer too small, falls through to the empty result.
                int size = 4096;
                var data = new StringBuilder(size);
                if (InternetGetCookie(url, name, data, ref size))
                {
                    return data.ToString();
                }
            }
            catch (Exception e)
            {
                // A failing native call, such as a missing library, is logged as a warning, and
                // the empty result is returned.
                Logger.Warning("Internet.GetCookie(): cannot read the cookies of [{0}]: {1}", url, e.Message);
            }
            return string.Empty;
        }

        private const int CREDUI_FLAGS_GENERIC_CREDENTIALS = 0x40000;
        private const int CREDUI_FLAGS_DO_NOT_PERSIST = 0x2;

        /// <summary>
        /// Field order must match CREDUI_INFOW for marshalling; the unset handles stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookie(string url, string cookieName, StringBuilder cookieData, ref int size);

        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern int CredUIPromptForCredentials(ref CREDUI_INFO info, string targetName, IntPtr reserved, int authError,
            StringBuilder userName, int maxUserName, StringBuilder password, int maxPassword, ref bool save, int flags);
    }
}
