/*
 * Lists WinINet, Chromium and .NET as explicit integer values, with None at zero, so a default API
 * value means none.
 */
using System.Diagnostics.CodeAnalysis;

namespace QUADARIO.SystemTest.Advisor.Tests
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Required by test case.")]
    public enum API
    {
        None = 0,
        WinINet = 1,
        Chromium = 2,
        DotNet = 3
    }
}
