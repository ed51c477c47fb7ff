// Stand-in for the platform's real-time plug-in bridge (QUADARIO.SystemTest.CLR.dll): loads the
// user's WinINet proxy settings (HKCU Internet Settings) and makes them this process's proxy.
using System;
using System.Net;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.CLR
{
    public static class WinINetProxySettingsManager
    {
        public static bool useDesktopProxy()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
            {
                if (key == null) return false;
                object enable = key.GetValue("ProxyEnable");
                string server = key.GetValue("ProxyServer") as string;
                if (enable == null || Convert.ToInt32(enable) == 0 || string.IsNullOrEmpty(server))
                {
                    WebRequest.DefaultWebProxy = null;
                    return true;
                }
                WebRequest.DefaultWebProxy = new WebProxy(server.Contains("://") ? server : "http://" + server, true);
                return true;
            }
        }
    }
}
