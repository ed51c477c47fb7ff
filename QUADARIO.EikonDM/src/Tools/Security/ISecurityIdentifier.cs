/*
 * Wraps a .NET SecurityIdentifier, exposed as RawObject.
 */
using System.Security.Principal;

namespace QUADARIO.EikonDM.Tools.Security
{
    interface ISecurityIdentifier
    {
        SecurityIdentifier RawObject { get; }
    }
}
