using System;
using System.Reflection;
using Xunit.Sdk;

[assembly: EikonDM.Tests.InfoNetwork.WpfTypesFirst]

namespace EikonDM.Tests.InfoNetwork
{
    /// <summary>
    /// Mono marks a class that failed to load for good, so the WPF placeholders (Part004.WpfTypes)
    /// go in before every test of the assembly: a test that reaches SystemTestProxy without them
    /// would otherwise break the system-test classes for all tests run after it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class WpfTypesFirst : BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
            Part004.WpfTypes.Install();
        }
    }
}
