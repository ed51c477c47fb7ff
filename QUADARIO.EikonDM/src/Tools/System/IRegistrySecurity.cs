using System.Security.AccessControl;

namespace QUADARIO.EikonDM.Tools.System
{
    #region IRegistrySecurity interface
    /// <summary>
    /// Abstraction layer for RegistrySecurity class
    /// </summary>
    public interface IRegistrySecurity 
    {

        /// <summary>
        /// Add an access rule to registry security
        /// </summary>
        /// <param name="rule">rule to add</param>
        void AddAccessRule(RegistryAccessRule rule);



        /// <summary>
        /// Gets RegistrySecurity instance
        /// </summary>
        /// <returns>A RegistrySecurity instance</returns>
        RegistrySecurity GetRegistrySecurity();
    }
    #endregion
}
