using System.Security.Principal;

namespace QUADARIO.EikonDM.Tools.Security
{
    /// <summary>
    /// The SecurityIdentifierWrapper class.
    /// </summary>
    internal class SecurityIdentifierWrapper : ISecurityIdentifier
    {
        /// <summary>
        /// initializes a new instance of SecurityIdentifierWrapper
        /// </summary>
        public SecurityIdentifierWrapper()
        { }
        /// <summary>
        /// initializes a new instance of SecurityIdentifierWrapper
        /// </summary>
        public SecurityIdentifierWrapper(WellKnownSidType sidType, SecurityIdentifier domainSid)
        {
            // Only this constructor sets RawObject; the parameterless one leaves it null.
            this.RawObject = new SecurityIdentifier(sidType, domainSid);
        }

        /// <summary>
        /// Gets RawObject
        /// </summary>
        public SecurityIdentifier RawObject
        {
            get;
            private set;
        }
    }
}
