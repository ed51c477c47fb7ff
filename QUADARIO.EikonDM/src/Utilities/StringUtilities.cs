namespace QUADARIO.EikonDM.Utilities
{
    using System;

    /// <summary>
    /// Holds only static helpers; the private constructor prevents instances.
    /// </summary>
    class StringUtilities
    {
        /// <summary>
        /// Private constructor
        /// </summary>
        private StringUtilities()
        {
        }

        /// <summary>
        /// Return the equivalent of a string that is not localized
        /// </summary>
        /// <param name="value">value to convert to boolean</param>
        /// <param name="falseValue">value retrieved if value means false</param>
        /// <param name="trueValue">value retrieved if value means true</param>
        /// <returns>the string that is not localized</returns>
        static public string GetNotLocalizedBooleanValue(string value, string falseValue, string trueValue)
        {
            // Anything that is not recognised as true gives falseValue, including an unparseable
            // text.
            string result = falseValue;
            if (ConvertToBoolean(value))
            {
                result = trueValue;
            }
            return result;
        }


        /// <summary>
        /// Convert a string "TRUE" or "FALSE" to its num value (-1 or 0)
        /// </summary>
        /// <param name="value">string "TRUE" or "FALSE"</param>
        /// <returns>equivalent numeric value</returns>
        static public string ConvertBoolStrToInt(string value)
        {
            if (value.ToUpper() == "FALSE")
            {
                return ("0");
            }
            return ("-1");
        }

        /// <summary>
        /// Convert a string to boolean value
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <returns>equivalent boolean value of the input string</returns>
        static public bool ConvertToBoolean(string value)
        {
            // Checked before parsing so the common spellings avoid the parse; the comparison uses
            // ToUpper with the current culture.
            if (value == "" || value.ToUpper() == "FALSE" || value == "0")
            {
                return false;
            }

            if (value == "-1" || value.ToUpper() == "TRUE")
            {
                return true;
            }

            bool booleanValue = false;
            try
            {
                double numericValue = 0.0;

                // Parsed with the current culture; any nonzero number is true, for example "2" or
                // "0.5".
                bool result = double.TryParse(value, out numericValue);
                if (result)
                {
                    booleanValue = (numericValue != 0);
                }
                else
                {
                    // Accepts only "True" or "False"; other text throws, is caught below, and
                    // gives false.
                    booleanValue = System.Convert.ToBoolean(value);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
            return booleanValue;
        }
    }
}
