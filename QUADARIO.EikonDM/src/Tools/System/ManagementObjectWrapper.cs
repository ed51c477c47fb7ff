using global::System;
using global::System.Management;

namespace QUADARIO.EikonDM.Tools.System
{
    /// <summary>
    /// IManagementObject over the WMI object at a path, e.g. "Win32_service.Name='x'".
    /// </summary>
    internal class ManagementObjectWrapper : IManagementObject
    {
        private readonly ManagementObject _managementObject;

        public ManagementObjectWrapper(string path)
        {
            _managementObject = new ManagementObject(path);
        }

        /// <summary>
        /// The property as text; empty when it is missing or null.
        /// </summary>
        public string GetProperty(string property)
        {
            try
            {
                object value = _managementObject[property];
                return value == null ? string.Empty : value.ToString();
            }
            catch (ManagementException)
            {
                return string.Empty;
            }
        }

        public object GetPropertyValue(string propertyName)
        {
            return _managementObject.GetPropertyValue(propertyName);
        }

        /// <summary>
        /// "DOMAIN\user" of the process object, or empty.
        /// </summary>
        public string GetProcessOwner()
        {
            var owner = new object[2];
            object result = _managementObject.InvokeMethod("GetOwner", owner);
            if (Convert.ToInt32(result) != 0 || owner[1] == null)
            {
                return string.Empty;
            }
            return owner[1] + "\\" + owner[0];
        }

        public void Dispose()
        {
            _managementObject.Dispose();
        }
    }

    /// <summary>
    /// The region of the current culture.
    /// </summary>
    internal class RegionInfoImpl : IRegionInfo
    {
        public string GetCurrentRegionName()
        {
            return global::System.Globalization.RegionInfo.CurrentRegion.Name;
        }
    }

    internal class RuntimeTool : IRuntimeTool
    {
        public void MarshalFinalReleaseComObject(object o)
        {
            global::System.Runtime.InteropServices.Marshal.FinalReleaseComObject(o);
        }
    }

    /// <summary>
    /// IRegistrySecurity over a RegistrySecurity that collects the rules added.
    /// </summary>
    internal class RegistrySecurityWrapper : IRegistrySecurity
    {
        private readonly global::System.Security.AccessControl.RegistrySecurity _security = new global::System.Security.AccessControl.RegistrySecurity();

        public void AddAccessRule(global::System.Security.AccessControl.RegistryAccessRule rule)
        {
            _security.AddAccessRule(rule);
        }

        public global::System.Security.AccessControl.RegistrySecurity GetRegistrySecurity()
        {
            return _security;
        }
    }
}
