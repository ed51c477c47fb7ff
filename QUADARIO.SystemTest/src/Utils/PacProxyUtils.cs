/*
 * Finds the proxy a PAC script assigns to a destination URL by calling the WinHTTP auto-proxy API
 * through P/Invoke. Also reads the current user's AutoConfigURL from the Windows Internet Settings
 * registry key. The two structs mirror the native WinHTTP structures field for field, with
 * sequential layout and Unicode strings, so their field order must not change.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Utils
{
    using Core.Utils;

    internal class PacProxyUtils
    {
        [DllImport("winhttp.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr WinHttpOpen(string pwszUserAgent, int dwAccessType, IntPtr pwszProxyName, IntPtr pwszProxyBypass, int dwFlags);

        [DllImport("winhttp.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool WinHttpCloseHandle(IntPtr hInternet);

        [DllImport("winhttp.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool WinHttpGetProxyForUrl(IntPtr hSession, string lpcwszUrl, ref WINHTTP_AUTOPROXY_OPTIONS pAutoProxyOptions, ref WINHTTP_PROXY_INFO pProxyInfo);

        const int WINHTTP_ACCESS_TYPE_DEFAULT_PROXY = 0;

        const int WINHTTP_AUTOPROXY_CONFIG_URL = 0x00000002;
        const int WINHTTP_AUTO_DETECT_TYPE_DHCP = 0x00000001;
        const int WINHTTP_AUTO_DETECT_TYPE_DNS_A = 0x00000002;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct WINHTTP_AUTOPROXY_OPTIONS
        {
            [MarshalAs(UnmanagedType.U4)]
            public int dwFlags;

            [MarshalAs(UnmanagedType.U4)]
            public int dwAutoDetectFlags;

            public string lpszAutoConfigUrl;

            public IntPtr lpvReserved;

            [MarshalAs(UnmanagedType.U4)]
            public int dwReserved;

            public bool fAutoLoginIfChallenged;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct WINHTTP_PROXY_INFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public int dwAccessType;

            public string lpszProxy;

            public string lpszProxyBypass;
        }

        /// <summary>
        /// Opens a WinHTTP session, has it evaluate the script at pacUri for destinationUrl, and
        /// returns null when the call fails or yields no proxy. When the script returns a
        /// semicolon-separated list, only the first entry is returned, e.g. "p1:8080;p2:8080" gives
        /// "p1:8080".
        /// </summary>
        public static string GetProxyFromPac(string destinationUrl, string pacUri)
        {
            var hSession = WinHttpOpen("User", WINHTTP_ACCESS_TYPE_DEFAULT_PROXY, IntPtr.Zero, IntPtr.Zero, 0);

            WINHTTP_AUTOPROXY_OPTIONS AUTOPROXY_OPTIONS = new WINHTTP_AUTOPROXY_OPTIONS();
            WINHTTP_PROXY_INFO PROXY_INFO = new WINHTTP_PROXY_INFO();
            AUTOPROXY_OPTIONS.dwFlags = WINHTTP_AUTOPROXY_CONFIG_URL;
            AUTOPROXY_OPTIONS.dwAutoDetectFlags = WINHTTP_AUTO_DETECT_TYPE_DHCP | WINHTTP_AUTO_DETECT_TYPE_DNS_A;
            AUTOPROXY_OPTIONS.lpszAutoConfigUrl = pacUri;

            var ret = WinHttpGetProxyForUrl(hSession, destinationUrl, ref AUTOPROXY_OPTIONS, ref PROXY_INFO);
            // The handle is released before the result is checked, so the session is already
            // closed on every return path that follows.
            WinHttpCloseHandle(hSession);
            if (!ret)
            {
                return null;
            }

            if (string.IsNullOrEmpty(PROXY_INFO.lpszProxy))
                return null;

            if(PROXY_INFO.lpszProxy.Contains(";"))
            {
                var proxyListFromPac = PROXY_INFO.lpszProxy.Split(';');
                if(proxyListFromPac.Length > 0)
                {
                    PROXY_INFO.lpszProxy = proxyListFromPac[0];
                }
            }

            return PROXY_INFO.lpszProxy;
        }

        /// <summary>
        /// Returns an empty string when nothing is set. A missing value converts to empty through
        /// Convert.ToString, and a missing key leaves rk null, whose dereference is caught.
        /// </summary>
        public static string GetIeAutoConfigUrl()
        {
            try
            {
                RegistryKey rk = global::Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings");
                return Convert.ToString(rk.GetValue("AutoConfigURL"));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

    }
}
