namespace QUADARIO.EikonDM.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using QUADARIO.EikonDM.Configuration;
    using QUADARIO.EikonDM.Log;

    /// <summary>
    ///  Class representing the rfa configuration file
    /// </summary>
    internal class RFAFile
    {

        /// <summary>
        /// Set by LoadFile and reused by SaveFile, so SaveFile writes back to the same file that
        /// was loaded.
        /// </summary>
        private string _filename = string.Empty;
        /// <summary>
        /// Becomes true only when a set, insert or removal really changes the lines; SaveFile skips
        /// writing while it is false.
        /// </summary>
        private bool _modified;

        /// <summary>
        /// Lines of the file
        /// </summary>
        private System.Collections.Generic.List<RFALine> _lines;

        /// <summary>
        /// Starts with no lines and no file name, so SaveFile does nothing until a change has been
        /// made.
        /// </summary>
        public RFAFile()
        {
            _lines = new System.Collections.Generic.List<RFALine>();
            _filename = String.Empty;
            _modified = false;
        }

        /// <summary>
        /// Load the rfa configuration file.
        /// </summary>
        /// <param name="rfaConfig5x">if true read the path to the rfa configuration file from the registry</param>
        /// <returns>0 if success</returns>
        public int LoadFile(bool rfaConfig5x = false)
        {
            // Built once per call so that the log lines share the same "Class.Method" prefix.
            string methodName = GetType().Name + "." + MethodBase.GetCurrentMethod().Name;

            using (new BlocLog(methodName)) {
                // find the config folder in the registry
                int error = 0;
                string folder = string.Empty;
                // With rfaConfig5x the folder comes only from the registry; any error other than
                // -2 still carries on with whatever folder holds.
                if (rfaConfig5x) {
                    error = RegUtilities.ReadRegistry(@"HKLM\Software\Calleria\Common\Realtime\ConfigurationPath",
                                                      ref folder);
                    if (error == -2) {
                        Logger.Instance.Trace(methodName + " -> {0} (ConfigurationPath not found in registry)", error);
                        return -2;
                    }
                }
                else
                {
                    IPreEikon4Configuration preEikon4Config = EikonDM.Instance.PreEikon4Config;
                    // The older product's folder is used only when that product is installed and
                    // the current config folder does not exist yet.
                    if (preEikon4Config.IsProductInstalled && !FileUtilities.FolderExists(EikonDM.Instance.ConfigFolder))
                    {
                        folder = preEikon4Config.ConfigFolder;
                    }
                    else
                    {
                        folder = EikonDM.Instance.ConfigFolder;
                    }
                }

                // Every failure from here on returns -2, the same code as a missing registry key,
                // so callers cannot tell the causes apart.
                _filename = FileUtilities.Combine(folder, "RFA.RFA-Configuration-File");
                if (!FileUtilities.FileExists(_filename)) {
                    Logger.Instance.Error("RFA configuration file not found: \"" + _filename + "\"");
                    Logger.Instance.Trace(methodName + " -> {0} (file not found)", -2);
                    return -2;
                }

                Logger.Instance.Trace("RFA configuration file path: \"" + _filename + "\"");

                string[] lines = null;

                // Any read error is turned into -2 rather than thrown to the caller.
                try {
                    lines = System.IO.File.ReadAllLines(_filename);
                }
                catch (Exception) {
                    Logger.Instance.Trace(methodName + " -> {0} (could not read file)", -2);
                    return -2;
                }

                // Every line is kept, comments and blanks included, so the file can be written
                // back with its layout preserved.
                _lines.Clear();
                for (int i = 0; i < lines.Length; i++) {
                    var line = new RFALine();
                    line.Decode(lines[i]);
                    _lines.Add(line);
                }

                Logger.Instance.Trace("RFA configuration file loaded");
                Logger.Instance.Trace(methodName + " -> 0");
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
            string methodName = GetType().Name + "." + MethodBase.GetCurrentMethod().Name;

            // Only active lines are searched; a commented-out setting counts as not found and the
            // default is returned.
            int i = FindExactPath(path);
            if (i == -1) {
               Logger.Instance.Trace(methodName + " - \"" + path + "\" not found - default value = [" + defaultValue + "]");
                return defaultValue;
            }

            string value = _lines[i].value;
            // Any data type other than "string" or "boolean" returns the raw text unchanged.
            switch (dataType.ToLower()) {
                case "string":
                    // Strips surrounding double quotes, for example "\"abc\"" gives "abc"; quotes
                    // inside the value are left alone.
                    value = value.Trim(new char[] {'"'});
                    break;
                case "boolean":
                    // Normalises any accepted true/false spelling to exactly "False" or "True".
                    value = StringUtilities.GetNotLocalizedBooleanValue(value, "False", "True");
                    break;
            }
            Logger.Instance.Trace(methodName + " - \"" + path + "\"  = [" + value + "]");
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
            string methodName = GetType().Name + "." + MethodBase.GetCurrentMethod().Name;
            using (new BlocLog(methodName)) {
                // Always 0; the method has no failure path of its own.
                const int error = 0;

                bool exact;
                // An exact match may be a line commented out earlier by this code, which is then
                // uncommented rather than duplicated.
                int i = FindBestPath(path, out exact);
                if (i == -1) {
                    // With no candidate at all, the new line goes at the end of the file.
                    i = _lines.Count;
                    exact = false;
                }

                // Trimmed before quoting, so " abc " is stored as "\"abc\"".
                value = value.Trim();
                switch (dataType.ToLower()) {
                    case "string":
                        value = "\"" + value + "\"";
                        break;
                    case "boolean":
                        value = StringUtilities.GetNotLocalizedBooleanValue(value, "False", "True");
                        break;
                }

                if (exact) {
                    // Comparison is case-insensitive, so this rewrites the stored path in the
                    // caller's casing.
                    _lines[i].UpdatePath(path);
                    // _modified is set only if the line was uncommented or its value really
                    // changed.
                    if (_lines[i].SetValue(value)) {
                        _modified = true;
                    }
                }
                else {
                    var line = new RFALine();
                    line.Init(path, value);
                    Logger.Instance.Trace("Adding: \"" + path + "\" = \"" + value + "\"");
                    // Here i is the line sharing the longest prefix with the new path, so the new
                    // line is placed just after it.
                    FindBestIndexForInsert(i, ref line);
                    _modified = true;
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
        private void FindBestIndexForInsert(int index, ref RFALine line)
        {
            // An index past the end means the line is appended without a separating blank line.
            if (index >= _lines.Count) {
                Insert(index, ref line);
                return;
            }

            var currentLine = _lines[index];
            // When both lines share a parent folder they are kept together; otherwise a blank line
            // is inserted first to start a new group.
            if (SamePrefix(ref currentLine, ref line)) {
                Insert(index + 1, ref line);
            }
            else {
                var separating_line = new RFALine();
                Insert(index + 1, ref separating_line);
                Insert(index + 2, ref line);
            }
        }

        private void Insert(int index, ref RFALine line)
        {
            if (index >= _lines.Count) {
                _lines.Add(line);
            }
            else {
                _lines.Insert(index, line);
            }
        }

        /// <summary>
        /// Compares parent folders case-insensitively, for example "\a\b\x" and "\A\B\y" share
        /// "\a\b".
        /// </summary>
        private bool SamePrefix(ref RFALine line1, ref RFALine line2)
        {
            string folder1 = FileUtilities.GetParentFolder(line1.path);
            string folder2 = FileUtilities.GetParentFolder(line2.path);
            return (String.Compare(folder1, folder2, true) == 0);
        }

        /// <summary>
        /// Find the lines in the file that will match the input path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="exact">return true if the match is exact</param>
        /// <returns>the index in _lines</returns>
        private int FindBestPath(string path, out bool exact)
        {
            // Active and commented lines are ranked separately, so a commented exact match never
            // hides an active one.
            int betterIndex = -1;
            int betterLen = 0;
            exact = false;

            int bestCommentIndex = -1;
            int bestCommentLen = 0;
            bool exactComment = false;

            // bestLen is the full length of the path being searched; a match needs both the common
            // prefix and the line's path to be this long.
            int bestLen = path.Length;

            for (int i = 0; i < _lines.Count; i++) {
                var currentLine = _lines[i];
                int thisLen = currentLine.path.Length;

                int commonLen = currentLine.CommonPath(path);
                if (currentLine.comment) {
                    CheckBestPath(bestLen, i, thisLen, commonLen, ref bestCommentIndex, ref bestCommentLen, ref exactComment);
                }
                else {
                    CheckBestPath(bestLen, i, thisLen, commonLen, ref betterIndex, ref betterLen, ref exact);
                }
            }

            // if exact match found because the line is commented, we should use this line that will be uncommented
            if (exact) {
                return betterIndex; // exact value found
            }

            if (exactComment) {
                exact = true;
                return bestCommentIndex; // exact value found but we use the commented line
            }

            // Can be a partial match; the caller treats it as a place to insert after, not a line
            // to update.
            return betterIndex;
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
            // An exact match overrides any earlier partial candidate, and a later exact match
            // replaces an earlier one.
            if (commonLen == bestLen && thisLen == bestLen) {
                betterIndex = i;
                betterLen = thisLen;
                exact = true;
                return;
            }

            // Once an exact match is held, partial matches can no longer replace it.
            if (exact) {
                return;
            }

            // Equal lengths pass this test, so among ties the last line wins; this keeps
            // insertions after the end of a group.
            if (commonLen < betterLen) {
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
            string methodName = GetType().Name + "." + MethodBase.GetCurrentMethod().Name;

            using (new BlocLog(methodName)) {
                bool result = false;

                int i = FindExactPath(path);
                if (i == -1) {
                    result = false;
                    Logger.Instance.Trace("Not found for removal : [" + path + "]");
                }
                else {
                    result = true;
                    Logger.Instance.Trace("Removing [" + path + "]");
                    // The line is kept as a "## path = value" comment, so a later SetValue can
                    // find and uncomment it.
                    _lines[i].Comment();
                    _modified = true;
                }

                Logger.Instance.Trace(methodName + " -> " + result);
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
            // Returns the first active match; later duplicates of the same path are ignored.
            for (int i = 0; i < _lines.Count; i++) {
                RFALine line = _lines[i];
                if (!line.comment && (line.match(path))) {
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
            string methodName = GetType().Name + "." + MethodBase.GetCurrentMethod().Name;

            using (new BlocLog(methodName)) {
                // The file is left untouched, with no write, when nothing changed since loading.
                if (!_modified) {
                    Logger.Instance.Trace(methodName + " -> 0 (no modification - file not written)");
                    return 0;
                }

                bool was_blank = false;
                bool is_blank = false;
                string data = string.Empty;

                for (int i = 0; i < _lines.Count; i++) {
                    RFALine currentLine = _lines[i];
                    is_blank = currentLine.IsBlank();
                    // Writes a blank line only if the previous line was not blank, so runs of
                    // blank lines shrink to one.
                    if (!is_blank || !was_blank) {
                        data += currentLine.GetData() + System.Environment.NewLine;
                    }
                    was_blank = is_blank;
                }

                try {
                    // The whole file is replaced in one write using the default encoding of
                    // File.WriteAllText.
                    System.IO.File.WriteAllText(_filename, data);
                }
                catch (Exception e) {
                    Logger.Instance.Trace(methodName + " -> -1 (file not saved) - " + e.Message);
                    // Returns -2 although the log text says -1.
                    return -2;
                }

                Logger.Instance.Trace(methodName + " -> 0 (file written)");
                return 0;
            }
        }
    }
}
