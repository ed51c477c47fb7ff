namespace QUADARIO.EikonDM.Utilities
{
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;

    /// <summary>
    /// This class represents a line in the rfa configuration file
    /// </summary>
    internal class RFALineEx
    {
        /// <summary>
        /// Entire data of the line
        /// </summary>
        private string data = string.Empty;

        /// <summary>
        /// The path containing in the line
        /// </summary>
        public string path = string.Empty;

        /// <summary>
        /// The value containing in the line
        /// </summary>
        public string value = string.Empty;

        /// <summary>
        /// Tell if this line is commented
        /// </summary>
        public bool comment = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public RFALineEx()
        {
            data = string.Empty;
            path = string.Empty;
            value = string.Empty;
            comment = true;
        }

        /// <summary>
        /// Decompose the text line in its parts
        /// </summary>
        /// <param name="line"></param>
        public void Decode(string line)
        {
            // The raw text is kept, so comment lines are written back exactly as read.
            data = line;
            path = "";
            value = "";
            line = line.Trim();

            // check for the comment marker
            if ((line.Length >= 3) && (line.Substring(0, 3) == "## ")) {
                comment = true;
                DecodePath(line.Substring(3), false);
            }
            else {
                // check for the comment marker
                if ((line.Length >= 1) && (line.Substring(0, 1) == "#")) {
                    comment = true;
                }
                else {
                    // A blank line is a comment with empty data, which IsBlank relies on.
                    if (line == "") {
                        comment = true;
                    }
                    else {
                        comment = false;
                        DecodePath(line, true);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Decompose the "path = value" line
        /// </summary>
        /// <param name="line"></param>
        /// <param name="warn"></param>
        private void DecodePath(string line, bool warn)
        {
            ILogger logger = ObjectProvider.GetInstance<ILogger>();

            // Only the first "=" splits the line, so a value may itself contain "=".
            int i = line.IndexOf('=');
            // Active lines with no "=" are logged and turned into comments so they are never
            // matched or rewritten.
            if (i < 0) {
                if (warn) {
                    logger.Warning("Syntax error in \"" + line + "\" : = expected");
                    comment = true;
                    return;
                }
                return;
            }

            // An active path must start with a backslash; for "## " lines this is not enforced.
            if (!line.StartsWith("\\")) {
                if (warn) {
                    logger.Warning("Syntax error in \"" + line + "\" : \\ expected");
                    comment = true;
                    return;
                }
            }
            path = line.Substring(0, i).Trim();
            value = line.Substring(i + 1).Trim();
        }

        /// <summary>
        /// Empty comment line
        /// </summary>
        /// <returns></returns>
        public bool IsBlank()
        {
            // A blank line is a comment whose original text is empty; separators added by
            // insertion also qualify.
            return (comment && data == "");
        }

        /// <summary>
        /// Get the full comment line or path=value 
        /// </summary>
        /// <returns></returns>
        public string GetData()
        {
            // Active lines are rebuilt as "path = value", so their original spacing is not
            // preserved.
            return comment ? data : path + " = " + value;
        }

        /// <summary>
        /// Check if the current path is the same as the input path
        /// </summary>
        /// <param name="inputPath"></param>
        /// <returns></returns>
        public bool match(string inputPath)
        {
            return (string.Compare(path, inputPath, System.StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Set the line as a comment
        /// </summary>
        public void Comment()
        {
            if (comment) {
                ObjectProvider.GetInstance<ILogger>().Error("Should not comment [" + data + "]");
            }
            comment = true;
            // Keeps path and value so the line stays recognisable as a line this code commented.
            data = "## " + path + " = " + value;
        }

        /// <summary>
        /// set the line to be a "path = value" line
        /// </summary>
        /// <param name="inputPath"></param>
        public void UpdatePath(string inputPath)
        {
            if (path == inputPath) {
                return;
            }

            ObjectProvider.GetInstance<ILogger>().Trace("Updating path [" + path + "] to [" + inputPath + "]");
            path = inputPath;
        }

        /// <summary>
        /// Set inputValue to the line and uncomment it if necessary
        /// </summary>
        /// <param name="inputValue"></param>
        /// <returns></returns>
        public bool SetValue(string inputValue)
        {
            bool result = false;
            var logger = ObjectProvider.GetInstance<ILogger>();

            // Only lines commented with "## " can be reactivated; any other comment is logged and
            // stays a comment.
            if (comment) {
                if (!IsMycomment()) {
                    logger.Error("Could not set value [" + inputValue + "] - Invalid comment [" + data + "]");
                }
                else {
                    comment = false;
                    // Clearing data means the line is written back as "path = value" from now on.
                    data = "";
                    result = true;
                    logger.Trace("Uncommenting \"" + path + "\"");
                }
            }

            // if the value is not changing, doesn't modify

            if (value == inputValue) {
                logger.Trace("Already set: \"" + path + "\" == [" + value + "]");
            }
            else {
                logger.Trace("Replacing: \"" + path + "\" : \"" + value + "\" => [" + inputValue + "]");
                value = inputValue; // modifying the value
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Check if the comment line data is a path commented (originally written by the software, not by the user)
        /// </summary>
        /// <returns></returns>
        private bool IsMycomment()
        {
            // Needs the "## " prefix and a parsed path; "#" lines and blank lines never qualify.
            return (comment && data.Length >= 3 && data.Substring(0, 3) == "## " && path != "");
        }

        /// <summary>
        /// Set new values and change the line to a normal data path= value and not a comment
        /// </summary>
        /// <param name="inputPath"></param>
        /// <param name="inputValue"></param>
        public void Init(string inputPath, string inputValue)
        {
            data = "";
            comment = false;
            path = inputPath;
            value = inputValue;
        }

        /// <summary>
        /// Calculate the number of common character between the two paths
        /// </summary>
        /// <param name="inputPath"></param>
        /// <returns></returns>
        public int CommonPath(string inputPath)
        {
            // User comments score 0, so they never act as a match or an insertion point.
            if (comment && !IsMycomment()) {
                return 0;
            }

            // start counting the common characters
            int i = 0, j;
            {
                // Compares case-insensitively up to the shorter length, for example "\a\bc" and
                // "\A\bd" give 3.
                int larger = ((path.Length < inputPath.Length) ? path.Length : inputPath.Length);
                for (j = 0; j < larger; j++) {
                    // j is forced to equal i, so the loop advances one character per step.
                    j = i;
                    string c1 = inputPath.Substring(j, 1).ToLower();
                    string c2 = path.Substring(j, 1).ToLower();
                    if (c1 != c2)
                        return (j);
                    i++;
                }
            }

            j = i;
            return (j);
        }
    }
}
