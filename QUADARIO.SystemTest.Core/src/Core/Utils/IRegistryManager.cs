/*
 * Contract for reading a registry setting together with where it was found; RegistrySource names
 * the four places RegistryManager checks, in the order it checks them, and IRegistryInformation
 * carries the name, value and source.
 */
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Core.Utils
{
    public enum RegistrySource
    {
        ComputerPolicy,
        UserAccountPolicy,
        UserPreference,
        Defaultvalue
    }

    public interface IRegistryInformation
    {
        RegistrySource Source { get; }

        object Value { get; }

        string Name { get; }

        string GetSourceString();
    }

    public interface IRegistryManager
    {
        IRegistryInformation GetRegistryInformation(string name, string defaultPath);

        object GetValue(RegistryKey registryKey, string subkeyName, string name);

        object GetValueFromPolicy(RegistryKey registryKey, string p);

        object GetValueFromUserSetting(RegistryKey registryUserKey, string p);
    }
}
