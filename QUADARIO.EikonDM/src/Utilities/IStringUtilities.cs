/*
 * Converts boolean-like strings to int strings or bools, and maps a value onto caller-given false
 * and true words.
 */
using System;

namespace QUADARIO.EikonDM.Utilities
{
    public interface IStringUtilities
    {
        String ConvertBoolStrToInt(String value);

        bool ConvertToBoolean(String value);


        string GetNotLocalizedBooleanValue(string value, string falseValue, string trueValue);
    }
}
