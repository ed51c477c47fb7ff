using System;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// One value of a RegistyKey: "@" names the key's default value.
    /// </summary>
    public class RegistryValue
    {
        public String Name { get; set; }
        public Object Value { get; set; }
    }
}
