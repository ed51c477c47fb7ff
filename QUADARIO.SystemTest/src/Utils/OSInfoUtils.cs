/*
 * Reports whether the operating system is 64-bit, and whether it is an NT-family Windows with a
 * major version of 6 or higher.
 */
using System;

namespace QUADARIO.SystemTest.Utils
{
    public static class OSInfoUtils
    {
        public static bool Is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Vista (6.0) or any later Windows.
        /// </summary>
        public static bool IsRunningVista()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }
    }
}
