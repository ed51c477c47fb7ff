using Microsoft.Win32;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// The id Windows gives the machine at setup (the Cryptography MachineGuid).
    /// </summary>
    public static class MachineId
    {
        public static string Value
        {
            get
            {
                return RegistryKeyUtils.GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Cryptography", "MachineGuid", RegistryView.Registry64) ?? string.Empty;
            }
        }
    }
}
