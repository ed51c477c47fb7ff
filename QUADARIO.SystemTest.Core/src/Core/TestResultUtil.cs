/*
 * Draws plain-text tables and tick marks for test result summaries. DrawTextTable sizes each
 * column to its widest cell plus five. It then writes a top rule, a header band, an underline, and
 * each data row followed by its own rule. The StringBuilder extensions below handle repetition,
 * centering and line breaks.
 */
using System;
using System.Linq;
using System.Text;

namespace QUADARIO.SystemTest.Core
{
    public class TestResultUtil
    {
        public const string NoResult = "n/a";
        /// <summary>
        /// Returns a check mark only when the strings are equal by ordinal comparison; expectVal
        /// must not be null.
        /// </summary>
        public static string DrawTick(string expectVal, string assertVal)
        {
            if (!expectVal.Equals(assertVal))
            {
                return "";
            }
            else
            {
                return "✔";
            }
        }

        public static string DrawTick(bool draw)
        {
            if (!draw)
            {
                return "";
            }
            else
            {
                return "✔";
            }
        }

        public static string DrawTextTable(string[] colNames, string[,] data)
        {
            StringBuilder sb = new StringBuilder();
          
            int[] colLenghth = new int[colNames.Length];

            // caculate col max length

            int colSet, i, maxColLength;
            for (colSet = 0; colSet < colNames.Length; colSet++)
		    {
                // Every cell must be non-null and data must have exactly colNames.Length columns,
                // since each cell's Length is read and widths are indexed by column. For example,
                // header "Name" (4 characters) with cells of lengths 3 and 7 gives a width of 7 +
                // 5 = 12.
                maxColLength = colNames[colSet].Length;
                for (i = 0; i < data.GetLength(0); i++)
			    {
                    if (maxColLength < data[i,colSet].Length)
                    {
                        maxColLength = data[i,colSet].Length;
                    }
			    }
                colLenghth[colSet] = maxColLength + 5;
            }

            int colNum = colNames.Length;

            sb.NewLine();

            for (int i1 = 0; i1 < colNum; i1++)
            {
                sb.AppendNTimes("_",(colLenghth[i1]));
            }

            sb.NewLine();

            // Vertical bars follow every column but the last. Header columns are centered in width
            // minus one, so each bar keeps the row as wide as the top rule.
            for (int i1 = 0; i1 < colNum-1; i1++)
            {
                sb.AppendNTimes(" ", (colLenghth[i1] - 1));
                sb.Append('│');
            }

            sb.NewLine();

            for (int i1 = 0; i1 < colNum; i1++)
            {
                sb.AppendCenter(colNames[i1], (colLenghth[i1] - 1));
                if (i1 != colNum-1)
                {
                    sb.Append('│');
                }
            }

            sb.NewLine();

            for (int i1 = 0; i1 < colNum; i1++)
            {
                if (i1 != colNum-1)
                {
                    sb.AppendNTimes("_", (colLenghth[i1] - 1));
                    sb.Append('│');
                }
                else
                {
                    sb.AppendNTimes("_",(colLenghth[i1]));

                }
            }

            sb.NewLine();

            for (int i1 = 0; i1 < data.GetLength(0); i1++)
            {
                sb.NewLine();
                for (int i2 = 0; i2 < data.GetLength(1); i2++)
                {
                    // Data rows use the full width and have no separators. Every width is at least
                    // five more than any cell, so AppendCenter always pads these cells, and header
                    // cells get at least four spare columns.
                    sb.AppendCenter(data[i1,i2], colLenghth[i2]);
                }

                sb.NewLine();
                for (int i2 = 0; i2 < colNum; i2++)
                {
                    sb.AppendNTimes("_", (colLenghth[i2]));
                }
                sb.NewLine();

            }


            return sb.ToString();
        }
    }

    public static class CustomStringBuilderExtensionMethods
    {
        public static void AppendNTimes(this StringBuilder text,string addedText,int times)
        {
            for (int i = 0; i < times; i++)
            {
                text.Append(addedText);
            }
        }

        public static void NewLine(this StringBuilder text)
        {
            // After each newline the line starts with a non-breaking space (char 160) followed by
            // a normal space.
            char nbsp = (char)160;
            text.Append("\n").Append(nbsp).Append(" ");

        }

        public static void  AppendCenter(this StringBuilder text,string addedText,int size)
        {
            // The padding is split with the smaller half on the left: "abc" in a size of 8 gives 2
            // spaces, the text, then 3 spaces. Text as wide as size or wider appends nothing.
            if(size > addedText.Length)
            {
                int leftSpace = (size - addedText.Length)/2;
                int rightSpace = size - leftSpace - addedText.Length;

                text.AppendNTimes(" ", leftSpace);
                text.Append(addedText);
                text.AppendNTimes(" ", rightSpace);

            }
            
        }
    }
}
