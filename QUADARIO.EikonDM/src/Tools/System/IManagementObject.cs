using System;
using System.Management;

namespace QUADARIO.EikonDM.Tools.System
{
    #region IManagementObject Interface
    /// <summary>
    /// IManagementObject Interface
    /// </summary>
    interface IManagementObject : IDisposable
    {
        /// <summary>
        /// Get property with given property string or an empty string if the specified property does not exists
        /// </summary>
        /// <param name="property">the specified string</param>
        string GetProperty(string property);

        /// <summary>
        /// Get the property value of the specified propery string with an object
        /// </summary>
        /// <param name="propertyName">the specified property name</param>
        object GetPropertyValue(string propertyName);

        /// <summary>
        /// Get process owner 
        /// </summary>
        string GetProcessOwner();
    }
    #endregion
}
