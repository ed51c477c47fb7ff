/*
 * Lists registry value types as fixed integers from zero, with Unknown last; these numbers differ
 * from Win32's own registry type codes.
 */
using System.Diagnostics.CodeAnalysis;

namespace QUADARIO.SystemTest.Advisor.Tests
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Required by test case.")]
    public enum RegType
    {
        REG_DWORD = 0,
        REG_SZ = 1,
        REG_BINARY = 2,
        Unknown = 3
    }
}
