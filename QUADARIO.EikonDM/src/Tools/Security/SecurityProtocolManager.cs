using System.Net;

namespace QUADARIO.EikonDM.Tools.Security
{
    /// <summary>
    /// This class strictly manages assignment of the right security protocol to be used when communicating with webservices
    /// </summary>
    internal class SecurityProtocolManager : ISecurityProtocolManager
    {
        #region Members
        private static ISecurityProtocolManager _instance;
        #endregion

        #region Instance
        /// <summary>
        /// Internal accessor allowing access to this class methods.
        /// </summary>
        internal static ISecurityProtocolManager Instance
        {
            // The instance is created on first access and then reused.
            get { return _instance ?? (_instance = new SecurityProtocolManager()); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Create a new instance of SecurityProtocolManager class
        /// </summary>
        private SecurityProtocolManager()
        {
        }
        #endregion

        /// <summary>
        /// This method will ensure supported security protocols are in place to be used when communicating with webservices
        /// <remarks>
        /// If called in .NET below 4.5, it is important that :
        ///  - .NET 4.5 is installed
        ///  - ServicePointManager.SecurityProtocol is set in user code
        ///  - There must not be other users of ServicePointManager in the context (for instance a DLL)
        ///  The later point is due to the way ServicePointManager works in .NET 4.0. This version does not
        ///  use atomic assignment (Interlock) when assigning backing field which is not the case in .NET 4.5
        /// </remarks>
        /// </summary>
        public void AssignSecurityProtocol()
        {
            // Any failure, such as a runtime rejecting a protocol value, is swallowed, so the
            // caller continues with whatever protocols were already in effect.
            try
            {
                const SecurityProtocolType supportedProtocols = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // This replaces the AppDomain-wide protocol set rather than adding to it, so
                // protocols outside these three are no longer offered on connections opened
                // afterwards.
                ServicePointManager.SecurityProtocol = supportedProtocols;
            }
            catch
            {
                // Do nothing
            }
        }
    }
}
