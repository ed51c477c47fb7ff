using System;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Utils
{
    public static class OfficeInfoUtils
    {
        private const string SkypeTypeLibKey = @"TypeLib\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}\2.8";

        /// <summary>
        /// Whether the installed Office (Outlook) is 64-bit: Office writes "x64" as the Outlook
        /// Bitness of its version key.
        /// </summary>
        public static bool Is64Bit()
        {
            string[] versions = RegistryKeyUtils.GetSubKeysNames(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Office", RegistryView.Registry64);
            foreach (string version in versions)
            {
                string bitness = RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Office\" + version + @"\Outlook", "Bitness", RegistryView.Registry64);
                if (!string.IsNullOrEmpty(bitness))
                {
                    return bitness.Equals("x64", StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }

        /// <summary>
        /// Whether the Office type library key that Skype for Business 2016 leaves behind is
        /// there; with fix, it is deleted and true means it was removed. The message names the
        /// key found, or why it could not be removed.
        /// </summary>
        public static bool CheckFixRegKeySkype(bool fix, out string message)
        {
            message = string.Empty;
            try
            {
                using (var key = Registry.ClassesRoot.OpenSubKey(SkypeTypeLibKey))
                {
                    if (key == null)
                    {
                        return false;
                    }
                }
                message = @"HKCR\" + SkypeTypeLibKey;
                if (fix)
                {
                    Registry.ClassesRoot.DeleteSubKeyTree(SkypeTypeLibKey);
                }
                return true;
            }
            catch (Exception e)
            {
                message = string.Format(@"Cannot remove HKCR\{0}: {1}", SkypeTypeLibKey, e.Message);
                return false;
            }
        }
    }
}
