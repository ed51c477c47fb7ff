/*
 * Writes an XML log file through the LogWriter base class using one shared instance. start reads
 * thresholds and file settings from Parameters, prunes old logs, opens the file and writes the
 * root and <Run> headers; end closes the run and, unless toRestart was called, the root. In
 * between, the severity wrappers check the container threshold, format the message and pass it to
 * Log. Log escapes it and writes one <Log> element under a lock, with level and source taken from
 * the stack filled by IncImbLevel.
 */
using System;
using System.Collections.Generic;
using QUADARIO.EikonDM.Configuration;
using System.IO;
using QUADARIO.EikonDM.Utilities;
using System.Security;

namespace QUADARIO.EikonDM.Log
{
    internal class Logger : LogWriter, ILogger
    {
        /// <summary>
        /// Created lazily on the first read of Instance; the constructor is private, so Instance is
        /// the only way to obtain a Logger.
        /// </summary>
        static Logger _instance = null;
        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Logger();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Highest severity written for container and script messages; once the log is ready, a
        /// message whose severity compares greater than its threshold is dropped.
        /// </summary>
        private Severity sevContMax = Severity.SevInformation;
        private Severity sevScriMax = Severity.SevInformation;
        private bool bDbgOutput = false;
        /// <summary>
        /// Nesting stack with the newest entry at index 0; its count becomes the level attribute
        /// and its top entry the source attribute of each &lt;Log&gt; element.
        /// </summary>
        private List<string> stack = new List<string>();
        private string computerName = "";
        private string userName = "";
        private string logFileName = "";
        private bool isAdmin = false;
        /// <summary>
        /// True only after Begin succeeded in start and until end; while false, CanLogCont and
        /// CanLogScript let every severity through.
        /// </summary>
        private bool ready = false;
        private bool sameLog = false;
        private bool writeFooter = true;
        private bool closed = false;
        private Logger()
        {
            // The computer name is cached here because the default file names and the cleanup mask
            // both embed it.
            computerName = SystemUtilities.GetComputerName();
            userName = SystemUtilities.GetUserName();
            isAdmin = SystemUtilities.IsAdmin();
        }
        private string GetCurrentDate()
        {
            // Produces a timestamp of the form yyyyMMdd HH:mm:ss.fff, used in the <Run> and <Log>
            // date attributes.
            return DateTime.Now.ToLocalTime().ToString("yyyyMMdd HH:mm:ss.fff");
        }
        private static int AdjustSeverity(int value)
        {
            // Any value outside SevNone..SevMaximum, including an unrecognised parameter value, is
            // replaced by SevMaximum so that everything is logged.
            if (value < (int)Severity.SevNone || value > (int)Severity.SevMaximum)
            {
                value = (int)Severity.SevMaximum;
            }
            return value;
        }
        private void ReadParameters()
        {
            int containerMaxSeverity = Parameters.Instance.FindIntValue("_logLevel", (int)Severity.SevMaximum);
            sevContMax = (Severity)AdjustSeverity(containerMaxSeverity);

            // If _logLevel is -1, the script threshold comes from _scriptLogLevel instead; if it
            // is 0, the container threshold is forced to SevNone as well.
            int scriptMaxSeverity = Parameters.Instance.FindIntValue("_logLevel", (int)Severity.SevMaximum);
            if (scriptMaxSeverity == -1)
            {
                scriptMaxSeverity = Parameters.Instance.FindIntValue("_scriptLogLevel", (int)Severity.SevMaximum);
            }
            else if (scriptMaxSeverity == 0)
            {
                sevContMax = Severity.SevNone;
            }
            sevScriMax = (Severity)AdjustSeverity(scriptMaxSeverity);

            string value = "";
            Parameters.Instance.FindValue("_dbgTrace", ref value);
            bDbgOutput = value == "1" ? true : false;

            string sameLogValue = "";
            Parameters.Instance.FindValue("_sameLog", ref sameLogValue);
            sameLog = sameLogValue == "1" ? true : false;

            // Resolves the log file from the _logFilePath and _logFileName parameters into
            // logFileName, which start passes to SetFilename.
            Parameters.Instance.FindFile("[_logFilePath]", "[_logFileName]", ref logFileName, false);
        }
        private void WriteRun()
        {
            string strLogFileName = XmlTranslate(logFileName);
            string strComputerName = XmlTranslate(computerName);
            string strUserName = XmlTranslate(userName);
            string data = string.Format(
                "<Run date=\"{0}\" containerLogLevel=\"{1}\" scriptLogLevel=\"{2}\" logFileName=\"{3}\" " +
                "computer=\"{4}\" user=\"{5}\" isAdmin=\"{6}\" EikonDMVersion=\"{7}\">{8}",
                GetCurrentDate(),
                (int)sevContMax,
                (int)sevScriMax,
                strLogFileName,
                strComputerName,
                strUserName,
                isAdmin ? "yes" : "no",
                SystemUtilities.GetFileVersion(),
                Environment.NewLine);
            // The <Run> element is left open here; end or PreCloseFile writes its closing tag.
            Write(data);
        }
        private void CleanUpLogFiles(string mask)
        {
            // A negative or missing _logHistory disables cleanup; 0 deletes every matching file
            // that is not skipped.
            int logHistory = Parameters.Instance.FindIntValue("_logHistory", -1);
            if (logHistory < 0)
            {
                return;
            }
            string logFilePath = "";
            Parameters.Instance.FindValue("_logFilePath", ref logFilePath);
            if (Directory.Exists(logFilePath))
            {
                // Any I/O failure, such as a locked file, ends the cleanup silently and leaves the
                // remaining files.
                try
                {
                    String[] listOfLogFile = Directory.GetFiles(logFilePath, mask, SearchOption.TopDirectoryOnly);
                    // A file whose path contains any of these words is neither kept against the
                    // history count nor deleted.
                    String[] skipFiles = new String[] {
                        "config", "install", "uninstalladdon", "rollback", "installupdate", "removebackup", "saveconfig", "install_localization_addon"
                    };
                    if (listOfLogFile.Length > logHistory)
                    {
                        // Sorting names in descending order puts the newest first, because the
                        // default names carry a yyyyMMdd_HHmmss stamp after the computer name.
                        Array.Sort(listOfLogFile, delegate(string s1, string s2)
                        {
                            return s2.CompareTo(s1);
                        });

                        // Keeps the first logHistory unskipped files and deletes the rest; with a
                        // history of 2 and four unskipped files, the two oldest go.
                        for (int index = 0; index < listOfLogFile.Length; ++index)
                        {
                            if (Array.FindIndex(skipFiles, item => listOfLogFile[index].Contains(item)) == -1)
                            {
                                if (logHistory > 0)
                                {
                                    logHistory--;
                                }
                                else
                                {
                                    File.Delete(listOfLogFile[index]);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        private string GetSeverityText(Severity sev)
        {
            if (sev < Severity.SevNone || sev > Severity.SevMaximum)
            {
                return "?";
            }
            // The array order must match the Severity values, since the enum value is used
            // directly as the index.
            string[] text = new string[] { "None", "Error", "Warning", "Information", "Trace", "FuncTrace" };
            return text[(int)sev];
        }
        private string XmlTranslate(string data)
        {
            return SecurityElement.Escape(data);
        }
        private void XmlTranslate(ref string data, ref string result)
        {
            result = XmlTranslate(data);
        }
        #region ILogger Members
        public void start()
        {
            ReadParameters();
            // With both thresholds at SevNone the method returns before any file is touched, and
            // ready stays false.
            if (sevContMax == Severity.SevNone && sevScriMax == Severity.SevNone)
            {
                return;
            }
            CleanUpLogFiles("EikonDM_" + computerName + "_*_Log.xml");
            SetFilename(logFileName);
            // Begin receives !sameLog; when it fails, nothing more is written and ready stays
            // false.
            ready = Begin(!sameLog);
            if (!ready)
            {
                return;
            }
            // With _sameLog set to "1", the root tag is skipped and only a new <Run> header is
            // written.
            if (!sameLog)
            {
                Write("<EikonDMLog>" + Environment.NewLine);
            }
            WriteRun();
            FlushPending();
        }
        public void toRestart()
        {
            writeFooter = false;
        }
        public void end()
        {
            // Closes the <Run> opened by WriteRun; the root closes only when writeFooter is still
            // true, that is, when toRestart was not called.
            Write("</Run>" + Environment.NewLine);
            if (writeFooter)
            {
                Write("</EikonDMLog>" + Environment.NewLine);
            }
            End();
            ready = false;
            closed = true;
        }
        public Boolean CanLogCont(Severity sev)
        {
            if (!ready)
            {
                return true;
            }
            if (sev > sevContMax)
            {
                return false;
            }
            return true;
        }
        public Boolean CanLogScript(Severity sev)
        {
            if (!ready)
            {
                return true;
            }
            if (sev > sevScriMax)
            {
                return false;
            }
            return true;
        }
        public long IncImbLevel(string stackEntry)
        {
            stack.Insert(0, stackEntry);
            return stack.Count;
        }
        public long DecImbLevel()
        {
            if (stack.Count == 0)
            {
                return 0;
            }
            stack.RemoveAt(0);
            return stack.Count;
        }
        public string GetDefaultFilename()
        {
            DateTime d = DateTime.Now.ToLocalTime();
            string executeValue = Parameters.Instance.GetValue("_execute");
            // Names follow EikonDM_<computer>_yyyyMMdd_HHmmss_Log.xml, with the lower-cased
            // _execute value inserted before _Log when it is set.
            if (String.IsNullOrEmpty(executeValue))
            {
                return "EikonDM_" + computerName + d.ToString("_yyyyMMdd_HHmmss") + "_Log.xml";
            }
            else
            {
                return "EikonDM_" + computerName + d.ToString("_yyyyMMdd_HHmmss") + "_" + executeValue.ToLower() + "_Log.xml";
            }
        }
        public string GetDefaultFilenameWithoutDateTime()
        {
            string executeValue = Parameters.Instance.GetValue("_execute");
            if (!String.IsNullOrEmpty(executeValue))
            {
                // The _execute value is joined directly after _Latest with no separator.
                return "EikonDM_" + computerName + "_Latest" + executeValue.ToLower() + "_Log.xml";
            }
            return "EikonDM_" + computerName + "_Log.xml";
        }
        public string LogFileName
        {
            get
            {
                return logFileName;
            }
        }
        #endregion

        public void PreCloseFile()
        {
            // Hands LogWriter.PreClose the closing </Run> and </EikonDMLog> tags together.
            PreClose("</Run>" + Environment.NewLine + "</EikonDMLog>" + Environment.NewLine);
        }

        public bool Logf(Severity sev, string type, string format, params object[] arg)
        {
            return Log(sev, type, string.Format(format, arg));
        }

        public bool Log(Severity sev, string type, string text)
        {
            if (closed)
            {
                return false;
            }
            // Locking the instance serializes building and writing each line, so concurrent
            // callers do not interleave <Log> elements.
            lock (this)
            {
                string date = GetCurrentDate();
                // level is the nesting depth from IncImbLevel and DecImbLevel; it is 0 with an
                // empty stack, in which case source stays empty.
                int level = stack.Count;
                string severity = GetSeverityText(sev);
                String source = "";
                if (stack.Count != 0)
                {
                    String st = stack[0];
                    // Text and source are escaped with SecurityElement.Escape. For example, "a<b"
                    // becomes "a&lt;b", so a message cannot break the XML.
                    this.XmlTranslate(ref st, ref source);
                }
                text = this.XmlTranslate(text);
                String data = "<Log date=\"" + date + "\" level=\"" + level + "\" severity=\"" + severity +
                    "\" type=\"" + type + "\" source=\"" + source + "\">" + text + "</Log>";
                Write(data + Environment.NewLine);
            }
            return true;
        }

        public bool Information(string format, params object[] args)
        {
            // The singleton is used rather than this, so the check and the write go to the shared
            // instance.
            Logger instance = Logger.Instance;
            string result = string.Empty;
            // A message filtered out by the container threshold still returns true; if
            // string.Format throws, for example on "{1}" with one argument, the raw format string
            // is logged instead.
            try
            {
                if (!instance.CanLogCont(Severity.SevInformation))
                {
                    return true;
                }
                result = string.Format(format, args);
            }
            catch
            {
                result = format;
            }
            return instance.Log(Severity.SevInformation, "Container", result);
        }
        public bool Error(string format, params object[] args)
        {
            Logger instance = Logger.Instance;
            string result = string.Empty;
            try
            {
                if (!instance.CanLogCont(Severity.SevError))
                {
                    return true;
                }
                result = string.Format(format, args);
            }
            catch
            {
                result = format;
            }
            return instance.Log(Severity.SevError, "Container", result);
        }
        public bool Trace(string format, params object[] args)
        {
            Logger instance = Logger.Instance;
            string result = string.Empty;
            try
            {
                if (!instance.CanLogCont(Severity.SevTrace))
                {
                    return true;
                }
                result = string.Format(format, args);
            }
            catch
            {
                result = format;
            }
            return instance.Log(Severity.SevTrace, "Container", result);
        }
        public bool Warning(string format, params object[] args)
        {
            Logger instance = Logger.Instance;
            string result = string.Empty;
            try
            {
                if (!instance.CanLogCont(Severity.SevWarning))
                {
                    return true;
                }
                result = string.Format(format, args);
            }
            catch
            {
                result = format;
            }
            return instance.Log(Severity.SevWarning, "Container", result);
        }
        /// <summary>
        /// Reached from LogManager.Debug; the message is checked against the container threshold at
        /// SevTrace and written with type Container.
        /// </summary>
        public bool ScriptTrace(string format, params object[] args)
        {
            Logger instance = Logger.Instance;
            string result = string.Empty;
            try
            {
                if (!instance.CanLogCont(Severity.SevTrace))
                {
                    return true;
                }
                result = string.Format(format, args);
            }
            catch
            {
                result = format;
            }
            return instance.Log(Severity.SevTrace, "Container", result);
        }
        /// <summary>
        /// Unlike the formatting wrappers, a message filtered out here returns false, and the text
        /// is written without formatting.
        /// </summary>
        public bool LogWithType(Severity sev, string type, string text)
        {
            Logger instance = Logger.Instance;
            if (!instance.CanLogCont(sev))
            {
                return false;
            }
            return instance.Log(sev, type, text);
        }
    }
}
