using System;
using System.Linq;
using System.Reflection;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// Where an enum gives one value several names, ToString may return any of them.
    /// </summary>
    public static class EnumNames
    {
        /// <summary>
        /// The first declared name of the value (ToString for a value no name has).
        /// </summary>
        public static string DeclaredName(this Enum value)
        {
            return value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => value.Equals(f.GetValue(null)))?.Name ?? value.ToString();
        }
    }
}
