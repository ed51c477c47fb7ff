/*
 * Looks up an Internet Settings registry value by walking a fixed chain: machine policy, then user
 * policy, then the user's own setting, then a DefaultValue entry under a caller-given machine
 * path. The first non-null value wins and is returned with the source it came from; if none is
 * found the result is null.
 */
using System;
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Core.Utils
{
    public class RegistryManager : IRegistryManager
    {
        private const string PolicySubKey = @"SOFTWARE\Policies\Microsoft\Windows\CurrentVersion\Internet Settings";
        private const string UserSettingSubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings";

        /// <summary>
        /// Returns null when the subkey does not exist or has no value of that name.
        /// </summary>
        public virtual object GetValue(RegistryKey registryKey, string subkeyName, string name)
        {
            //No exception handling is needed because we will assume the 'Exception' is a 'No Value'
            //E.g. It can happen because of permission (e.g. VM with GPO)
            var subkeyValue = registryKey.OpenSubKey(subkeyName);
            if (subkeyValue != null)
            {
                return subkeyValue.GetValue(name);
            }
            return null;
        }

        /// <summary>
        /// Reads the name under the policy subkey of whichever hive the caller passes.
        /// </summary>
        public virtual object GetValueFromPolicy(RegistryKey registryKey, string name)
        {
            var result = this.GetValue(registryKey, RegistryManager.PolicySubKey, name);
            if (result != null)
            {
                return result;
            }
            return null;
        }

        public virtual object GetValueFromUserSetting(RegistryKey registryKey, string name)
        {
            var result = this.GetValue(registryKey, RegistryManager.UserSettingSubKey, name);
            if (result != null)
            {
                return result;
            }
            return null;
        }

        public IRegistryInformation GetRegistryInformation(string name, string defaultPath)
        {
            // Source is reassigned at each fallback step, so it names the step that produced the
            // value. E.g. a value set only under the user's Internet Settings yields
            // UserPreference.
            RegistrySource source = RegistrySource.ComputerPolicy;
            object value = this.GetValueFromPolicy(Registry.LocalMachine, name);
            if (value == null)
            {
                value = this.GetValueFromPolicy(Registry.CurrentUser, name);
                source = RegistrySource.UserAccountPolicy;
            }
            object value2 = value;
            if (value2 == null)
            {
                value2 = this.GetValue(Registry.CurrentUser, RegistryManager.UserSettingSubKey, name);
                source = RegistrySource.UserPreference;
                if (value2 == null)
                {
                    // The last fallback reads the entry named DefaultValue, not the requested
                    // name, under defaultPath in HKEY_LOCAL_MACHINE.
                    value2 = this.GetValue(Registry.LocalMachine, defaultPath, "DefaultValue");
                    source = RegistrySource.Defaultvalue;
                }
            }
            if (value2 != null)
            {
                return new RegistryInformation(name, value2, source);
            }
            return null;
        }
    }
}
