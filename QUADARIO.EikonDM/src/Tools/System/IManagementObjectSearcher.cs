using System;
using System.Management;

namespace QUADARIO.EikonDM.Tools.System
{
    #region IManagementObjectSearcher Interface
    /// <summary>
    /// IManagementObjectSearcher Interface
    /// </summary>
    interface IManagementObjectSearcher : IDisposable
    {
        /// <summary>
        /// Get property with given property string or an empty string if the specified property does not exists
        /// </summary>
        /// <param name="property">the specified string</param>
        string GetProperty(string property);
    }
    #endregion
}
