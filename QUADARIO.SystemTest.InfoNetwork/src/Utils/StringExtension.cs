namespace QUADARIO.SystemTest.Utils
{
    internal static class StringExtension
    {
        /// <summary>
        /// trueValue for "TRUE" (any case), "-1" or any other nonzero number; falseValue for
        /// anything else, so a localized "Wahr" reads as false.
        /// </summary>
        public static string GetNotLocalizedBooleanValue(this string value, string falseValue, string trueValue)
        {
            double number;
            bool isTrue = value != null && (value.ToUpper() == "TRUE" || (double.TryParse(value, out number) && number != 0));
            return isTrue ? trueValue : falseValue;
        }
    }
}
