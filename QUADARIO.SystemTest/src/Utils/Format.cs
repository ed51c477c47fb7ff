/*
 * Turns raw values into display text: millisecond counts become ms or seconds strings, numeric
 * strings are scaled through a comma-separated unit list and rounded, byte arrays become hex, and
 * string sequences are joined with spaces. The public methods are static and independent of one
 * another; FormatMilliseconds builds its text through the private SECONDS, MS_TEXT and S_TEXT
 * helpers.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Management;
using System.Globalization;

namespace QUADARIO.SystemTest.Utils
{
    public class Format
    {
        public static string FormatMilliseconds(int ms)
        {
            // special case 0
            if (ms == 0)
                return MS_TEXT("0");

            // § Fewer milliseconds than one second
            if (ms < SECONDS(1))
                return MS_TEXT(string.Format("{0}", ms));

            // floor of seconds
            int seconds = ms / SECONDS(1);
            // peel off the seconds from the input value
            ms = ms % SECONDS(1);
            // If only the seconds exist, do not show the ms. = 1s
            if (ms == 0)
            {
                // An exact number of seconds drops the fraction, e.g. 3000 gives seconds 3 and
                // remainder 0, so "3 s".
                return S_TEXT(string.Format("{0}", seconds));
            }
            // Normal case (Seconds and ms) 1212ms = 1.212s
            else
            {
                // The {1:000} pattern keeps leading zeros in the remainder: 1050 gives "1.050 s",
                // not "1.50 s".
                return S_TEXT(string.Format("{0}.{1:000}", seconds, ms));
            }
        }

        private static int SECONDS(int seconds)
        {
            return seconds * 1000;
        }

        private static string MS_TEXT(string text)
        {
            return string.Format("{0} ms", text);
        }

        private static string S_TEXT(string text)
        {
            return string.Format("{0} s", text);
        }

        public static string FormatNumeric(string rawValue, string units, int factor, int precision)
        {
            double val = 0;
            if (double.TryParse(rawValue, out val) == false)
            {
                return (rawValue);
            }

            # region nonnumeric_data
            // Do not divide negative units
            if (rawValue[0] == '-')
            {
                return (rawValue);
            }
            # endregion            

            # region scale
            string[] arUnits = units.Split(',');
            var scaleLength = arUnits.Length - 1;

            bool scaled = false;
            int scaleIndex = 0;
            // Divides by factor until the value is below factor or the last unit is reached, e.g.
            // "1536000" with units "B,KB,MB" and factor 1024 goes to 1500, then to 1.46484375 at
            // index 2, "MB".
            while (!scaled)
            {
                if (scaleIndex == scaleLength || val < factor)
                {
                    scaled = true;
                    continue;
                }

                val /= factor;
                scaleIndex++;
            }
            # endregion

            # region precision
            // Whole values or precision 0 print without decimals; otherwise one zero is added per
            // precision step, so 2 gives {0:0.00} {1} and 1.46484375 prints as "1.46 MB".
            string unitFormat = "{0:0} {1}";
            if (precision != 0 && val % 1 != 0)
            {
                unitFormat = "{0:0.";

                while (precision > 0)
                {
                    precision--;
                    unitFormat += '0';
                }

                unitFormat += "} {1}";
            }
            # endregion

            // The en-US culture makes the decimal separator a period whatever the machine's
            // culture is.
            CultureInfo cultureInfo = new CultureInfo("en-us");
            return string.Format(cultureInfo, unitFormat, val, arUnits[scaleIndex]);
        }

        public static string FormatByteArrayToHex(byte[] data, bool uppercase = true)
        {
            string hexFormatter= "X2";

            if (uppercase == false)
            {
                hexFormatter = "x2";
            }

            StringBuilder sb = new StringBuilder();

            for(int position = 0; position < data.Length; position++ )
            {
                sb.Append(data[position].ToString(hexFormatter));
            }
            return sb.ToString();
        }

        public static string ConvertStringArrayToString(IEnumerable<string> array, int skipIndex = 0)
        {
            if (skipIndex > 0)
            {
                 array=  array.Skip(skipIndex);
            }

            StringBuilder builder = new StringBuilder();
            // Every string, the last included, is followed by one space, so ["a","b"] gives "a b "
            // with a trailing space; a positive skipIndex first drops that many leading items.
            foreach (string s in array)
            {
                builder.Append(s);
                builder.Append(' ');
            }
            return builder.ToString();
        }
    }
}
