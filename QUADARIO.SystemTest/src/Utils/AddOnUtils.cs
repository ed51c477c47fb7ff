/*
 * Reports whether a product is installed by scanning the machine-wide uninstall entries in the
 * registry, first the native view and then the 32-bit one under Wow6432Node. An entry counts only
 * when its display name equals the given name, ignoring case, and its about URL equals one fixed
 * vendor URL. Registry errors are swallowed and read as not found.
 */
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// <see cref="AddOnUtils"/> class.
    /// Utility/Helper class to handle AddOn
    /// </summary>
    internal class AddOnUtils
    {
        public static bool HasAddOn(string name)
        {
            return HasAddOn(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", name) ||
                   HasAddOn(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall", name);
        }

        private static bool HasAddOn(string path, string name)
        {
            // name must not be null: it is lowered outside the try, so a null would throw to the
            // caller.
            string nameLower = name.ToLower();
            try
            {
                using (RegistryKey commonInstalls = Registry.LocalMachine.OpenSubKey(path))
                {
                    // A missing uninstall key, such as Wow6432Node on a 32-bit system, simply
                    // gives no match.
                    if (commonInstalls == null)
                    {
                        return false;
                    }

                    foreach (string installKeyName in commonInstalls.GetSubKeyNames())
                    {
                        using (RegistryKey key = commonInstalls.OpenSubKey(installKeyName))
                        {
                            // Entries with fewer than two values cannot hold both fields compared
                            // below, so they are skipped early.
                            if (key == null || key.ValueCount < 2) continue;

                            try
                            {
                                string displayName = key.GetValue("DisplayName") as string;
                                if (displayName == null) continue;
                                string urlInfoAbout = key.GetValue("URLInfoAbout") as string;
                                if (urlInfoAbout == null) continue;

                                displayName = displayName.ToLower();
                                urlInfoAbout = urlInfoAbout.ToLower();
                                if (displayName.Equals(nameLower) && urlInfoAbout.Equals("http://www.vendor.example"))
                                {
                                    return true;
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
