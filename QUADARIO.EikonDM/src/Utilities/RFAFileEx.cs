/*
 * Loads the RFA configuration file into a list of parsed line objects, lets callers read, set or
 * comment out "path = value" entries, and writes the file back only if something changed. LoadFile
 * or LoadFromFile must run first, because they set filename and fill lines, and SaveFile writes to
 * that filename. SetValue uses FindBestPath and CheckBestPath to pick either an exact entry to
 * update (a live one, or one commented out with "## ") or the line with the longest shared path
 * prefix, after which a new entry is inserted. RemoveValue comments an entry out instead of
 * deleting it, so a later SetValue can revive it.
 */
namespace QUADARIO.EikonDM.Utilities
{
    using System;
    using System.Collections.Generic;
    using static QUADARIO.EikonDM.Data.Constants;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Tools;
    using QUADARIO.EikonDM.Tools.Extension;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.Reg;

    /// <summary>
    ///  Class representing the rfa configuration file
    /// </summary>
    internal class RFAFileEx : IRFAFile
    {

        /// <summary>
        /// Set by both load methods and used as the target of SaveFile; it stays empty until a load
        /// gets that far.
        /// </summary>
        private string filename = string.Empty;

        /// <summary>
        /// Becomes true only when an entry is added, uncommented, commented out or given a new
        /// value, and SaveFile writes nothing while it is false.
        /// </summary>
        private bool modified;

        /// <summary>
        /// Lines of the file
        /// </summary>
        private readonly System.Collections.Generic.List<RFALineEx> lines;

        /// <summary>
        /// Constructor
        /// </summary>
        public RFAFileEx()
        {
            lines = new System.Collections.Generic.List<RFALineEx>();
            filename = String.Empty;
            modified = false;
        }


        /// <summary>
        /// Load the rfa configuration file.
        /// </summary>
        /// <param name="rfaConfig5x">if true read the path to the rfa configuration file from the registry</param>
        /// <returns>0 if success</returns>
        public int LoadFile(bool rfaConfig5x = false)
        {
            var logger = ObjectProvider.GetInstance<ILogger>();

            using (new BlocLog("RFAFileEx.LoadFile"))
            {
                #region Get current config folder
                string folder;
                IPath path = ObjectProvider.GetInstance<IPath>();
                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();

                if (rfaConfig5x)
                {
                    // The folder comes from the ConfigurationPath registry value, and a missing
                    // value ends the load with -2.
                    bool keyExists = ObjectProvider.GetInstance<IRegistryTool>().ReadValue(@"HKEY_LOCAL_MACHINE\Software\Calleria\Common\Realtime", @"ConfigurationPath", out folder, false);
                    if (!keyExists)
                    {
                        logger.Trace("RFAFileEx.LoadFile -> {0} (ConfigurationPath not found in registry)", -2);
                        return -2;
                    }
                }
                else
                {
                    var preEikon4Config = EikonDM.Instance.PreEikon4Config;
                    // The older configuration's folder is used only when that product is installed
                    // and the current config folder does not exist; otherwise the current folder
                    // is kept even if missing, and the file check below then returns -2.
                    if (preEikon4Config.IsProductInstalled && !(directory.Exists(EikonDM.Instance.ConfigFolder)))
                    {
                        folder = preEikon4Config.ConfigFolder;
                    }
                    else
                    {
                        folder = EikonDM.Instance.ConfigFolder;
                    }
                }
                #endregion

                 // filename is assigned before the existence check, so after a -2 return it names
                 // the missing file while lines still hold any earlier content.
                 filename = path.Combine(folder, Filename.RFAConfigurationFile);
                 if (!ObjectProvider.GetInstance<IFile>().Exists(filename))
                {
                    logger.Error("RFA configuration file not found: \"" + filename + "\"");
                    logger.Trace("RFAFileEx.LoadFile -> {0} (file not found)", -2);
                    return -2;
                }

                logger.Trace("RFA configuration file path: \"" + filename + "\"");

                string[] readLines;
                try
                {
                    // Any read exception returns -2 and leaves lines as they were.
                    readLines = ObjectProvider.GetInstance<IFile>().ReadAllLines(filename);
                }
                catch (Exception)
                {
                    logger.Trace("RFAFileEx.LoadFile -> {0} (could not read file)", -2);
                    return -2;
                }

                // Lines are replaced only after a successful read, and every raw line is kept,
                // including comments and blanks, so SaveFile can reproduce them; RFALineEx.Decode
                // turns "## path = value" into a commented entry that keeps its path, and lines
                // without '=' or a leading backslash into comments with a warning.
                lines.Clear();
                for (int i = 0; i < readLines.Length; i++)
                {
                    RFALineEx rfaLine = new RFALineEx();
                    rfaLine.Decode(readLines[i]);
                    lines.Add(rfaLine);
                }

                logger.Trace("RFA configuration file loaded");
                logger.Trace("RFAFileEx.LoadFile -> 0");
                return 0;
            }
        }

        /// <summary>
        /// Same parsing as LoadFile but for an explicit path; here filename changes only after the
        /// file is found to exist.
        /// </summary>
        public int LoadFromFile(string path)
        {
            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            using (new BlocLog("RFAFile.LoadFromFile(" + path + ")"))
            {
                IFile file = ObjectProvider.GetInstance<IFile>();
                if (!file.Exists(path))
                {
                    logger.Error("RFA configuration file not found: \"" + path + "\"");
                    logger.Trace("RFAFile.LoadFromFile(" + path + ") -> {0} (file not found)", -2);
                    return -2;
                }
                filename = path;

                logger.Trace("RFA configuration file path: \"" + filename + "\"");

                string[] allLines = null;

                try
                {
                    allLines = file.ReadAllLines(filename);
                }
                catch (Exception)
                {
                    logger.Trace("RFAFile.LoadFromFile(" + path + ") -> {0} (could not read file)", -2);
                    return -2;
                }

                lines.Clear();
                foreach (string linestring in allLines)
                {
                    var line = new RFALineEx();
                    line.Decode(linestring);
                    lines.Add(line);
                }

                logger.Trace("RFA configuration file loaded");
                logger.Trace("RFAFile.LoadFromFile(" + path + ") -> 0");
                return 0;
            }
        }

        /// <summary>
        /// Get the value for the path or, if this path is not found, return the default value
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dataType">only string or boolean</param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetValue(string path, string dataType, string defaultValue)
        {
            var logger = ObjectProvider.GetInstance<ILogger>();

            // Only live lines count, and the path match ignores case; a miss returns defaultValue
            // exactly as given, with no quote stripping or boolean normalizing.
            int i = FindExactPath(path);
            if (i == -1)
            {
                logger.Trace("RFAFileEx.GetValue - \"" + path + "\" not found - default value = [" + defaultValue + "]");
                return defaultValue;
            }

            // "string" strips surrounding double quotes, which undoes the quoting SetValue adds;
            // "boolean" is normalized to the literal "False" or "True"; any other dataType returns
            // the raw text.
            var value = lines[i].value;
            switch (dataType.ToLower())
            {
                case "string":
                    value = value.Trim(new char[] { '"' });
                    break;
                case "boolean":
                    value = value.GetNotLocalizedBooleanValue("False", "True");
                    break;
            }
            logger.Trace("RFAFileEx.GetValue - \"" + path + "\"  = [" + value + "]");
            return value;
        }

        /// <summary>
        /// Set a value to the path.
        /// If the path is already set, modify the value else adds a new line with this new path=value
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dataType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int SetValue(string path, string dataType, string value)
        {
            using (new BlocLog("RFAFileEx.SetValue"))
            {
                const int error = 0;

                bool exact;
                // FindBestPath returns -1 only when the file has no live lines and no matching "##
                // " line, since the first live line always becomes a candidate; the new entry is
                // then appended at the end.
                int i = FindBestPath(path, out exact);
                if (i == -1)
                {
                    i = lines.Count;
                    exact = false;
                }

                // The value is trimmed before typing, so " on " with "string" is stored as "on"
                // wrapped in double quotes.
                value = value.Trim();
                switch (dataType.ToLower())
                {
                    case "string":
                        value = "\"" + value + "\"";
                        break;
                    case "boolean":
                        value = value.GetNotLocalizedBooleanValue("False", "True");
                        break;
                }

                if (exact)
                {
                    // The match ignores case, so UpdatePath stores the caller's spelling;
                    // RFALineEx.SetValue uncomments a "## " line and reports true only if it
                    // uncommented the line or changed the value.
                    lines[i].UpdatePath(path);
                    if (lines[i].SetValue(value))
                    {
                        modified = true;
                    }
                }
                else
                {
                    // No exact entry exists, so a new live line is built and placed next to the
                    // line with the longest shared prefix.
                    var line = new RFALineEx();
                    line.Init(path, value);
                    ObjectProvider.GetInstance<ILogger>().Trace("Adding: \"" + path + "\" = \"" + value + "\"");
                    FindBestIndexForInsert(i, ref line);
                    modified = true;
                }

                return error;
            }
        }


        /// <summary>
        /// Insert the line in _line at best index
        /// </summary>
        /// <param name="index"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private void FindBestIndexForInsert(int index, ref RFALineEx line)
        {
            // Despite its name this method inserts the line. An index at or past the end, as when
            // there is no anchor line, means append.
            if (index >= lines.Count)
            {
                Insert(index, ref line);
                return;
            }

            RFALineEx currentLine = lines[index];
            // A new entry goes directly after its anchor when both have the same parent path;
            // otherwise a blank separator line goes first, then the entry.
            if (SamePrefix(ref currentLine, ref line))
            {
                Insert(index + 1, ref line);
            }
            else
            {
                var separatingLine = new RFALineEx();
                Insert(index + 1, ref separatingLine);
                Insert(index + 2, ref line);
            }
        }

        /// <summary>
        /// Appends when index equals the count, for example after the anchor line was the last
        /// line.
        /// </summary>
        private void Insert(int index, ref RFALineEx line)
        {
            if (index >= lines.Count)
            {
                lines.Add(line);
            }
            else
            {
                lines.Insert(index, line);
            }
        }

        /// <summary>
        /// Parent paths come from IDirectory.GetParentDirectory and are compared ordinally,
        /// ignoring case.
        /// </summary>
        private bool SamePrefix(ref RFALineEx line1, ref RFALineEx line2)
        {
            IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
            string folder1 = directory.GetParentDirectory(line1.path);
            string folder2 = directory.GetParentDirectory(line2.path);
            return (String.Compare(folder1, folder2, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Find the lines in the file that will match the input path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="exact">return true if the match is exact</param>
        /// <returns>the index in _lines</returns>
        private int FindBestPath(string path, out bool exact)
        {
            // Two candidates are tracked at once: one among live lines and one among commented
            // lines. Comments not written as "## path = value" score a common length of 0. The
            // order of preference is an exact live line, then an exact commented line (reported as
            // exact so SetValue reuses and uncomments it), then the live line with the longest
            // shared prefix.
            int betterIndex = -1;
            int betterLen = 0;
            exact = false;

            int bestCommentIndex = -1;
            int bestCommentLen = 0;
            bool exactComment = false;

            int bestLen = path.Length;

            for (int i = 0; i < lines.Count; i++)
            {
                var currentLine = lines[i];
                int thisLen = currentLine.path.Length;

                // CommonPath counts leading characters equal ignoring case; for example "\A\B\x"
                // against "\A\B\w" gives 5.
                int commonLen = currentLine.CommonPath(path);
                if (currentLine.comment)
                {
                    CheckBestPath(bestLen, i, thisLen, commonLen, ref bestCommentIndex, ref bestCommentLen, ref exactComment);
                }
                else
                {
                    CheckBestPath(bestLen, i, thisLen, commonLen, ref betterIndex, ref betterLen, ref exact);
                }
            }

            // if exact match found because the line is commented, we should use this line that will be uncommented
            if (exact)
            {
                return betterIndex; // exact value found
            }

            if (!exactComment)
            {
                return betterIndex;
            }

            // The commented line is reported as exact so SetValue updates it in place and
            // uncomments it instead of adding a duplicate.
            exact = true;
            return bestCommentIndex;
            // exact value found but we use the commented line
        }

        /// <summary>
        /// Search for the best path
        /// </summary>
        /// <param name="bestLen"></param>
        /// <param name="i"></param>
        /// <param name="thisLen"></param>
        /// <param name="commonLen"></param>
        /// <param name="betterIndex"></param>
        /// <param name="betterLen"></param>
        /// <param name="exact"></param>
        private void CheckBestPath(int bestLen, int i, int thisLen, int commonLen, ref int betterIndex, ref int betterLen, ref bool exact)
        {
            // Exact means the shared prefix covers the whole searched path and the line's path has
            // that same length; a later exact match overwrites an earlier one.
            if (commonLen == bestLen && thisLen == bestLen)
            {
                betterIndex = i;
                betterLen = thisLen;
                exact = true;
                return;
            }

            // Once an exact match is held, prefix-only candidates can no longer replace it.
            if (exact)
            {
                return;
            }

            // Ties replace the candidate (>=), so the last of several equally long prefixes wins.
            // For example, with "\A\B\x" at 0, "\A\B\y" at 1 and "\C\z" at 2, searching "\A\B\w"
            // scores 5, 5 and 1 and returns index 1.
            if (commonLen < betterLen)
            {
                return;
            }

            betterIndex = i;
            betterLen = commonLen;
        }

        /// <summary>
        /// Remove the value at path
        /// </summary>
        /// <param name="path"></param>
        /// <returns>true if the path was found</returns>
        public bool RemoveValue(string path)
        {
            var logger = ObjectProvider.GetInstance<ILogger>();

            using (new BlocLog("RFAFileEx.RemoveValue"))
            {

                bool result;
                // Only the first live exact match is commented out; a later duplicate entry with
                // the same path stays live.
                int i = FindExactPath(path);
                if (i == -1)
                {
                    result = false;
                    logger.Trace("Not found for removal : [" + path + "]");
                }
                else
                {
                    result = true;
                    logger.Trace("Removing [" + path + "]");
                    // Comment rewrites the line as "## path = value", which FindBestPath later
                    // treats as an exact commented candidate.
                    lines[i].Comment();
                    modified = true;
                }

                logger.Trace(@"RFAFileEx.RemoveValue -> " + result);
                return result;
            }
        }

        /// <summary>
        /// Search for a path that is equal to path
        /// </summary>
        /// <param name="path"></param>
        /// <returns>-1 id not found</returns>
        private int FindExactPath(string path)
        {
            // Returns the first live line whose path equals the input, ignoring case; commented
            // entries are never returned.
            for (int i = 0; i < lines.Count; i++)
            {
                RFALineEx line = lines[i];
                if (!line.comment && (line.match(path)))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Save the file with the new values
        /// </summary>
        /// <returns></returns>
        public int SaveFile()
        {
            var logger = ObjectProvider.GetInstance<ILogger>();

            using (new BlocLog("RFAFileEx.SaveFile"))
            {
                // Skipping the write leaves the file exactly as it was on disk, including its
                // original spacing.
                if (!modified)
                {
                    logger.Trace("RFAFileEx.SaveFile -> 0 (no modification - file not written)");
                    return 0;
                }

                bool was_blank = false;
                string data = string.Empty;

                // A blank line that follows another blank line is dropped, so runs of blanks, such
                // as those made by removed entries or separator lines, shrink to one. Comments are
                // written back verbatim, and live lines are rebuilt as "path = value". Lines
                // holding only whitespace are not blank here, because IsBlank checks the untrimmed
                // text.
                for (int i = 0; i < lines.Count; i++)
                {
                    RFALineEx line = lines[i];
                    bool is_blank = line.IsBlank();
                    if (!is_blank || !was_blank)
                    {
                        data += line.GetData() + Environment.NewLine;
                    }
                    was_blank = is_blank;
                }

                try
                {
                    // A write failure returns -2 and modified stays true.
                    ObjectProvider.GetInstance<IFile>().WriteAllText(filename, data);
                }
                catch (Exception e)
                {
                    logger.Trace("RFAFileEx.SaveFile -> -1 (file not saved) - " + e.Message);
                    return -2;
                }

                logger.Trace("RFAFileEx.SaveFile -> 0 (file written)");
                return 0;
            }
        }
    }
}
