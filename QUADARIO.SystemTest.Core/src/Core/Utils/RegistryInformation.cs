/*
 * Immutable record of one registry lookup result: the setting name, the value found, and which
 * source supplied it.
 */
using Microsoft.Win32;

namespace QUADARIO.SystemTest.Core.Utils
{
    public class RegistryInformation : IRegistryInformation
    {
        public RegistryInformation(string name, object value, RegistrySource source)
        {
            this.Name = name;
            this.Value = value;
            this.Source = source;
        }

        public RegistrySource Source { get; private set; }

        public object Value { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Returns a suffix with a leading space, so appending it to a value such as 1 gives "1
        /// (User Preference)"; Defaultvalue, and any other source, gives an empty string.
        /// </summary>
        public string GetSourceString()
        {
            string result;
            switch (this.Source)
            {
                case RegistrySource.ComputerPolicy:
                    result = " (Computer Policy)";
                    break;
                case RegistrySource.UserAccountPolicy:
                    result = " (User Account Policy)";
                    break;
                case RegistrySource.UserPreference:
                    result = " (User Preference)";
                    break;
                default:
                    result = string.Empty;
                    break;
            }
            return result;
        }
    }
}
