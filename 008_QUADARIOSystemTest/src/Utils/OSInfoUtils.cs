using System;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// Facts about the running operating system.
    /// </summary>
    public static class OSInfoUtils
    {
        public static bool Is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// True on Vista and later (NT 6.0 and up), where user account control applies.
        /// </summary>
        public static bool IsRunningVista()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }
    }
}
