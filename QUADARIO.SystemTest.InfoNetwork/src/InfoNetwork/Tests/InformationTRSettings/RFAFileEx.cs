/*
 * Parses an RFA configuration file of "\path\key = value" lines into RFALineEx entries, then lets
 * callers look up, set or comment out values by backslash path. Each line keeps its source text,
 * whether it is an active entry, and its path and value when it is an active or "## "
 * commented-out entry. LoadFromFile must run first to fill the list. GetValue and RemoveValue
 * match active entries by exact path. SetValue reuses an exact active or commented-out entry, or
 * else inserts a new entry next to the entry sharing the longest path prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.InfoNetwork.Tests.InformationTRSettings
{
    /// <summary>
    /// One line of the file: the untrimmed source text in data, and for entries the trimmed path
    /// and value split at the first '='. comment is true for blanks, "#" lines, "## " commented-out
    /// entries and malformed lines, and a new instance starts as a blank comment.
    /// </summary>
    internal class RFALineEx
    {
        private string data = string.Empty;
        public string path = string.Empty;
        public string value = string.Empty;
        public bool comment = true;

        public RFALineEx()
        {
            data = string.Empty;
            path = string.Empty;
            value = string.Empty;
            comment = true;
        }

        /// <summary>
        /// Classifies a line. Example: "  \Sessions\S\x = 1" becomes an active entry with path
        /// "\Sessions\S\x" and value "1". "## \A\b = 2" stays a comment but keeps its path and
        /// value. "#note", "##x" and whitespace-only lines are plain comments with an empty path.
        /// </summary>
        public void Decode(string line)
        {
            // data keeps the line before trimming, so GetData reproduces comment lines exactly.
            data = line;
            path = "";
            value = "";

            line = line.Trim();

            if ((line.Length >= 3) && (line.Substring(0, 3) == "## "))
            {
                comment = true;
                this.DecodePath(line.Substring(3), false);
                return;
            }
            if ((line.Length >= 1) && (line.Substring(0, 1) == "#"))
            {
                comment = true;
                return;
            }
            if (line == "")
            {
                comment = true;
                return;
            }

            comment = false;
            this.DecodePath(line, true);
        }

        /// <summary>
        /// Splits at the first '=' only, so a value may itself contain '='. With warn set, a line
        /// that lacks '=' or does not start with a backslash is demoted to a comment. Without warn,
        /// as for commented-out entries, the backslash is not required, but a missing '=' still
        /// leaves path empty.
        /// </summary>
        private void DecodePath(string line, bool warn)
        {
            int index = line.IndexOf('=');
            if (index < 0)
            {
                if (warn)
                {
                    comment = true;
                }
                return;
            }

            if (!line.StartsWith(@"\"))
            {
                if (warn)
                {
                    comment = true;
                    return;
                }
            }

            path = line.Substring(0, index).Trim();
            value = line.Substring(index + 1).Trim();
        }

        /// <summary>
        /// True only for comment lines whose source text was empty, such as the separator lines
        /// added by FindBestIndexForInsert; a whitespace-only line keeps its spaces in data and is
        /// not blank.
        /// </summary>
        public bool IsBlank()
        {
            return ((comment) && (data == ""));
        }

        /// <summary>
        /// Active entries are rebuilt with normalized spacing as "path = value"; comment lines
        /// return their stored text.
        /// </summary>
        public string GetData()
        {
            if (!comment)
            {
                return path + " = " + value;
            }
            return data;
        }

        public bool match(string inputPath)
        {
            return String.Compare(path, inputPath, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Turns the line into a "## " commented-out entry and keeps path and value, so
        /// FindBestPath can still find it and SetValue can bring it back.
        /// </summary>
        public void Comment()
        {
            comment = true;
            data = "## " + path + " = " + value;
        }

        /// <summary>
        /// Matching elsewhere ignores case, so this can change only the letter case of the stored
        /// path to the caller's spelling.
        /// </summary>
        public void UpdatePath(string inputPath)
        {
            if (path == inputPath)
                return;

            path = inputPath;
        }

        /// <summary>
        /// Returns true when the line changed. A "## " commented-out entry is reactivated and its
        /// data cleared, so GetData writes it as "path = value" again; a plain comment stays a
        /// comment.
        /// </summary>
        public bool SetValue(string inputValue)
        {
            bool rc = false;

            if (comment && this.IsMycomment())
            {
                comment = false;
                data = "";
                rc = true;
            }

            if (value != inputValue)
            {
                value = inputValue;
                rc = true;
            }

            return rc;
        }

        /// <summary>
        /// Recognises a commented-out entry: a comment whose source text starts with "## " and that
        /// yielded a path.
        /// </summary>
        private bool IsMycomment()
        {
            return ((comment)
                    && (data.Length >= 3)
                    && (data.Substring(0, 3) == "## ")
                    && (path != ""));
        }

        public void Init(String inputPath, String inputValue)
        {
            data = "";
            comment = false;
            path = inputPath;
            value = inputValue;
        }

        /// <summary>
        /// Counts the leading characters shared with inputPath, ignoring case, and scores plain
        /// comments 0. Example: "\Sessions\A\x" against "\Sessions\B\x" gives 10, the length of
        /// "\Sessions\".
        /// </summary>
        public int CommonPath(String inputPath)
        {
            if (comment && (!this.IsMycomment()))
            {
                return 0;
            }

            int rc = 0;
            int minlen = path.Length < inputPath.Length ? path.Length : inputPath.Length;
            for (int i = 0; i < minlen; i++)
            {
                int hold = rc;
                string inputchar = inputPath.Substring(i, 1).ToLower();
                string thischar = path.Substring(i, 1).ToLower();
                if (inputchar != thischar)
                {
                    return hold;
                }
                rc++;
            }

            return rc;
        }
    };

    public class RFAFileEx
    {
        private readonly List<RFALineEx> lines;
        private String filename = String.Empty;

        internal RFAFileEx()
        {
            lines = new List<RFALineEx>();
            filename = String.Empty;
        }

        /// <summary>
        /// Returns 0 on success and -1 when the file is missing or cannot be read; the lines of an
        /// earlier load are replaced.
        /// </summary>
        internal int LoadFromFile(String path)
        {
            if (!File.Exists(path))
            {
                return -1;
            }

            filename = path;

            string[] pathExStrings;

            try
            {
                pathExStrings = File.ReadAllLines(filename);
            }
            catch(Exception)
            {
                return -1;
            }

            // The list is cleared only after the read succeeds, so a failed read keeps the earlier
            // lines, although filename has already changed.
            lines.Clear();
            foreach (string value in pathExStrings)
            {
                RFALineEx rfaLine;
                rfaLine = new RFALineEx();

                rfaLine.Decode(value);
                lines.Add(rfaLine);
            }

            return 0;
        }

        /// <summary>
        /// Looks up an active entry by its whole path, ignoring case, and returns defaultValue when
        /// no such entry exists. For "string" every leading and trailing double quote is stripped;
        /// for "boolean" the value goes through GetNotLocalizedBooleanValue; any other type returns
        /// the raw text.
        /// </summary>
        internal string GetValue(String path, String dataType, String defaultValue)
        {
            int index = this.FindExactPath(path);
            if (index == -1)
            {
                return defaultValue;
            }

            string rc = lines[index].value;

            switch (dataType.ToLower())
            {
                case "string":
                    rc = rc.Trim(new System.Char[] { '"' });
                    break;
                case "boolean":
                    rc = rc.GetNotLocalizedBooleanValue("False", "True");
                    break;
            }

            return rc;
        }

        /// <summary>
        /// The value is trimmed, then quoted for "string" or passed through
        /// GetNotLocalizedBooleanValue for "boolean". An exact active or commented-out entry is
        /// then updated in place; otherwise a new entry goes beside the best-prefix entry.
        /// </summary>
        internal int SetValue(String path, String dataType, String value)
        {
            int rc = 0;
            bool exact = false;
            int index = this.FindBestPath(path, ref exact);

            if (index == -1)
            {
                // With no usable line, index equals Count and FindBestIndexForInsert
                // appends the new line.
                index = lines.Count;
                exact = false;
            }

            value = value.Trim();

            switch (dataType.ToLower())
            {
                case "string":
                    value = @"""" + value + @"""";
                    break;
                case "boolean":
                    value = value.GetNotLocalizedBooleanValue("False", "True");
                    break;
            }

            if (exact)
            {
                lines[index].UpdatePath(path);
                if (lines[index].SetValue(value))
                {
                }
            }
            else
            {
                RFALineEx newLine;
                newLine = new RFALineEx();
                newLine.Init(path, value);
                this.FindBestIndexForInsert(index, ref newLine);
            }

            return rc;
        }

        /// <summary>
        /// Example: adding "\Sessions\S\y" after "\Sessions\S\x" puts it directly below. After
        /// "\Connections\C\t" a blank line goes first and the entry below it, so entries stay
        /// grouped by parent path.
        /// </summary>
        private void FindBestIndexForInsert(int index, ref RFALineEx line)
        {
            if (index >= lines.Count)
            {
                this.Insert(index, ref line);
                return;
            }

            RFALineEx current = lines[index];

            if (this.SamePrefix(ref current, ref line))
            {
                this.Insert(index + 1, ref line);
            }
            else
            {
                RFALineEx blank;
                blank = new RFALineEx();
                this.Insert(index + 1, ref blank);
                this.Insert(index + 2, ref line);
            }
        }

        /// <summary>
        /// Appends when index is at or past the end, since List.Insert rejects an index greater
        /// than Count.
        /// </summary>
        private void Insert(int index, ref RFALineEx line)
        {
            if (index >= lines.Count)
            {
                lines.Add(line);
                return;
            }

            lines.Insert(index, line);
        }

        private bool SamePrefix(ref RFALineEx line1, ref RFALineEx line2)
        {
            string directory1 = this.GetParentDirectory(line1.path);
            string directory2 = this.GetParentDirectory(line2.path);
            return String.Compare(directory1, directory2, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Directory.GetParent roots a path such as "\Sessions\S\x" on the current drive, and both
        /// sides of SamePrefix are resolved the same way. A path with no parent, or one that cannot
        /// be parsed, yields an empty string.
        /// </summary>
        public string GetParentDirectory(string path)
        {
            try
            {
                DirectoryInfo parent = Directory.GetParent(path);
                return parent.FullName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Scans every line and tracks two candidates: among active entries, the exact match or
        /// else the last one with the longest shared prefix; among comments, an exact commented-out
        /// entry. An exact active entry wins. Otherwise an exact commented-out entry is returned
        /// with exact set, so SetValue revives it. Otherwise the best-prefix active index is
        /// returned, or -1 when there are no active entries.
        /// </summary>
        private int FindBestPath(String path, ref bool exact)
        {
            int index = -1;

            int betterLen = 0;
            exact = false;
            int pathComment = -1;
            int pathCommentLen = 0;
            bool pathCommentFound = false;
            // An exact match must have both a shared prefix and a path of this length.
            int bestLen = path.Length;

            for (int index2 = 0; index2 < lines.Count; ++index2)
            {
                RFALineEx currLine = lines[index2];

                int thisLen = currLine.path.Length;
                int commonLen = currLine.CommonPath(path);
                if (currLine.comment)
                {
                    this.CheckBestPath(bestLen, index2, thisLen, commonLen, ref pathComment, ref pathCommentLen, ref pathCommentFound);
                }
                else
                {
                    this.CheckBestPath(bestLen, index2, thisLen, commonLen, ref index, ref betterLen, ref exact);
                }
            }

            if (exact)
            {
                return index;
            }

            if (!pathCommentFound)
            {
                return index;
            }

            exact = true;
            return pathComment;
        }

        /// <summary>
        /// An exact hit always takes the slot and locks it against later partial matches. Otherwise
        /// a line replaces the candidate when its shared prefix is at least as long, so the last of
        /// several tied lines wins.
        /// </summary>
        private void CheckBestPath(int bestLen, int i, int thisLen, int commonLen, ref int betterIndex, ref int betterLen, ref bool exact)
        {
            if ((commonLen == bestLen) && (thisLen == bestLen))
            {
                betterIndex = i;
                betterLen = thisLen;
                exact = true;
                return;
            }

            if (exact)
            {
                return;
            }

            if (commonLen < betterLen)
            {
                return;
            }

            betterIndex = i;
            betterLen = commonLen;
        }

        /// <summary>
        /// Comments out the first active match instead of deleting it, and returns false when there
        /// is none.
        /// </summary>
        internal bool RemoveValue(String path)
        {
            bool rc;

            int index = this.FindExactPath(path);
            if (index == -1)
            {
                rc = false;
            }
            else
            {
                rc = true;
                lines[index].Comment();
            }

            return rc;
        }

        /// <summary>
        /// Returns the first active entry whose whole path equals path, ignoring case, or -1.
        /// </summary>
        private int FindExactPath(String path)
        {
            for (int index = 0; index < lines.Count; ++index)
            {
                RFALineEx currline = lines[index];
                if (currline.comment)
                {
                    continue;
                }
                if (currline.match(path))
                {
                    return index;
                }
            }

            return -1;
        }
    }
}
