using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace QUADARIO.SystemTest.Core.Utils
{
    public static class Format
    {
        /// <summary>
        /// Returns a formatted string representing milliseconds
        /// </summary>
        /// <param name="ms">The amount of time in milliseconds</param>
        /// <returns>A formatted value</returns>
        public static string FormatMilliseconds(int ms)
        {
            // Formats milliseconds; for example 1500 gives "1.500 s", 2000 gives "2 s" and 999
            // gives "999 ms".
            if (ms == 0)
            {
                return "0 ms";
            }
            if (ms < 1000)
            {
                return string.Format("{0} ms", ms);
            }

            // >= 1000 formatting
            var full = ms / 1000;
            ms = ms % 1000;
            if (ms == 0)
            {
                return string.Format("{0} s", full);
            }
            return string.Format("{0}.{1:000} s", full, ms);
        }

        /// <summary>
        /// Returns a formatted string given a raw value and unit
        /// e.g. "3000000", "bps,kbps,Mbps", 1000 will result in "3 Mbps" where 1000 is the base factor
        /// e.g. "1000", ",K,M",              1000 will result in "1 K" where 1000 is the base factor
        /// e.g. "1000", " ,K,M",              1000 will result in "1 K" where 1000 is the base factor
        /// </summary>
        /// <param name="rawValue">The numeric string to format</param>
        /// <param name="units">The list of units to work with: "bps,MB,Kb,Mbps"</param>
        /// <param name="factor">The base conversion factor</param>
        /// <param name="precision">The number of decimals, e.g. 2 = #.##X, 1 = #.#X, 0 = #X</param>
        /// <returns>The numeric value with units for display purposes</returns>
        public static string FormatNumeric(string rawValue, string units, int factor, int precision)
        {
            double value = 0;
            // A value that does not parse is returned as it is. An empty string fails the parse
            // here, before rawValue[0] is read.
            if (!double.TryParse(rawValue, out value)) return rawValue;
            // Negative values, such as the -1 failure marker, are returned without units.
            if (rawValue[0] == '-') return rawValue;

            var unitList = units.Split(',');
            int max = unitList.Length - 1;
            bool done = false;
            int index = 0;
            while (!done)
            {
                // Divides until the value is below factor or the last unit is reached, e.g.
                // 2700000 with "bps,kbps,Mbps" gives 2.7 Mbps; anything larger stays in Mbps.
                if (index == max || value < factor)
                {
                    done = true;
                } else
                {
                    value = value / factor;
                    index++;
                }
            }

            // We've got the unit we want
            var formatString = "{0:0} {1}";
            // Whole values drop the decimals: 3000000 gives "3 Mbps" and 2700000 with precision 1
            // gives "2.7 Mbps".
            if (precision != 0 && value % 1.0 != 0) // If precision is 0, or if the number is a multiple of 1, don't use decimals
            {
                formatString = "{0:0.";
                while (precision > 0)
                {
                    precision--;
                    formatString += '0';
                }
                formatString += "} {1}";
            }

            // en-US is fixed so the decimal separator is always a dot, whatever the user's
            // culture.
            var cultureInfoEnUs = new CultureInfo("en-us");
            return string.Format(cultureInfoEnUs, formatString, value, unitList[index]);
        }

        /// <summary>
        /// Returns a hex string version of the byte array provided
        /// </summary>
        /// <param name="data">Byte Array to convert</param>
        /// <param name="uppercase">Whether to use the upper case "X2" hex or lowercase "x2" version.</param>
        public static string FormatByteArrayToHex(byte[] data, bool uppercase = true)
        {
            var format = "X2";
            if (!uppercase) format = "x2";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; ++i)
            {
                sb.Append(data[i].ToString(format));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Conver an array of strings into one string.
        /// </summary>
        /// <param name="array">An array of string</param>
        /// <param name="skipIndex">specify the index you want to skipped</param>
        public static string ConvertStringArrayToString(IEnumerable<string> array, int skipIndex = 0)
        {
            // Every item, the last included, is followed by a space.
            if(skipIndex > 0) 
                array = array.Skip(skipIndex);

            StringBuilder builder = new StringBuilder();
            foreach (string str in array)
            {
                builder.Append(str);
                builder.Append(' ');
            }
            return builder.ToString();
        }
    }
}
