using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Tools.Extension
{
    /// <summary>
    /// String helpers used on parameter values and paths.
    /// </summary>
    public static class StringExtension
    {
        public static string GetNotLocalizedBooleanValue(this string value, string falseValue, string trueValue)
        {
            return StringUtilities.GetNotLocalizedBooleanValue(value, falseValue, trueValue);
        }

        public static bool ToBoolean(this string value)
        {
            return StringUtilities.ConvertToBoolean(value);
        }

        /// <summary>
        /// "a b" becomes "\"a b\""; a value already in double quotes is returned as it is.
        /// </summary>
        public static string EnclosedByDoubleQuote(this string value)
        {
            value = value ?? string.Empty;
            return value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"") ? value : "\"" + value + "\"";
        }

        public static bool Contains(this string value, string part, global::System.StringComparison comparison)
        {
            return value != null && value.IndexOf(part, comparison) >= 0;
        }

        public static string TrimDoubleQuote(this string value)
        {
            return value == null ? null : value.Trim('"');
        }

        public static string EndWithBackSlash(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.EndsWith("\\") ? value : value + "\\";
        }

        /// <summary>
        /// Compares two dotted versions; false when either is not a version. result is below, equal
        /// to or above 0 as version is lower than, equal to or higher than other.
        /// </summary>
        public static bool CompareVersion(this string version, string other, out int result)
        {
            global::System.Version left, right;
            result = 0;
            if (!global::System.Version.TryParse(version, out left) || !global::System.Version.TryParse(other, out right))
            {
                return false;
            }
            result = left.CompareTo(right);
            return true;
        }
    }
}
