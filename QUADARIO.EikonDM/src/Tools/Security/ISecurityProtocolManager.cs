namespace QUADARIO.EikonDM.Tools.Security
{
    /// <summary>
    /// Manages the security protocol for secure network communication.
    /// </summary>
    public interface ISecurityProtocolManager
    {
        /// <summary>
        /// Assigns security protocol level used for secure network communication. 
        /// </summary>
        void AssignSecurityProtocol();
    }
}
