/*
 * Lists certificate store kinds as fixed integers; Root is zero and so the default value, and
 * Unknown is two.
 */
using System.Diagnostics.CodeAnalysis;

namespace QUADARIO.SystemTest.Advisor.Tests
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Required by test case.")]
    public enum CertificateStore
    {
        Root = 0,
        Intermediate = 1,
        Unknown = 2
    }
}
