/*
 * Launches an external mail helper executable to send one message and returns without waiting for
 * it to finish. The constructor builds the quoted command line once into _arg. Start asks
 * PrepareProcess to build a Process that runs the 32-bit or 64-bit helper, depending on the Office
 * bitness check, from the entry assembly's folder. Start then launches it and calls Close, which
 * disposes the handle and clears _process. Because _process is cleared each time, the same
 * instance can be started again.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// 电子邮件发送功能 KMAPI.EXE
    /// 需要 KMAPI.EXE 支持以下参数
    /// -to     "EmailAddress"
    /// -t      "EmailBody"
    /// -s      "EmailSubject"
    /// -ad     "ttpath/EmailAttachment"
    /// </summary>
    class MailAPI
    {
        private const string ExeName = "KMAPI.exe";
        private const string Exe64Name = "KMAPIx64.exe";

        private Process _process;
        private string _arg;

        public MailAPI(string to, string body, string subject, string attachment)
        {
            // Each value is wrapped in double quotes so embedded spaces stay within one argument,
            // and EscapeArgument keeps inner quotes and backslashes intact.
            _arg = string.Format("-to \"{0}\" -t \"{1}\" -s \"{2}\" -ad  \"{3}\"", EscapeArgument(to), EscapeArgument(body), EscapeArgument(subject), EscapeArgument(attachment));
        }

        /// <summary>
        /// Escapes a value for a double-quoted Windows command-line argument. Null or empty input
        /// becomes an empty string, which produces the argument "".
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value)
            {
                // Backslashes are only counted here, because how they are written depends on the
                // character that follows them.
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Before a quote, the backslashes are doubled and one more is added to escape
                    // the quote itself. For example, a\"b becomes a\\\"b.
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    sb.Append('\\', backslashes);
                    sb.Append(c);
                }
                backslashes = 0;
            }
            // Trailing backslashes are doubled because the closing quote follows them, so C:\dir\
            // becomes C:\dir\\.
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }

        public bool Start()
        {
            Logger.Enter("[MailAPI].Start()");
            if (_process != null)
            {
                Logger.Warning("[MailAPI] already running.");
                Logger.Leave("[MailAPI].Start()");
                return false;
            }

            bool rt = PrepareProcess();

            if (rt)
            {
                Logger.Trace("[MailAPI] process starting");
                try
                {
                    // Start only launches the helper; the exit code is logged in Close only if the
                    // helper has already exited by then.
                    _process.Start();
                }
                catch (System.Exception e)
                {
                    Logger.Error("[MailAPI] Exception process.Start(): [{0}]", e.Message);
                    // _process is disposed and cleared here, so the Close call below returns
                    // early.
                    _process.Dispose();
                    _process = null;
                    rt = false;
                }
                Close();
            }
            else
            {
                Logger.Error("[MailAPI] error in PrepareProcess()");
                Close();
            }
            Logger.Leave("[MailAPI].Start()");
            return rt;
        }

        private bool PrepareProcess()
        {
            Logger.Enter("[MailAPI].PrepareProcess()");
            bool rt = false;
            try
            {
                // If GetEntryAssembly returns null, the resulting exception is caught below and
                // PrepareProcess returns false.
                string location = Assembly.GetEntryAssembly().Location;
                string exeName = IsOutLook64() ? Exe64Name : ExeName;

                _process = new Process
                {
                    StartInfo =
                    {
                        FileName = exeName,
                        Arguments = _arg,
                        //KMAPI.exe needs folder
                        WorkingDirectory = Path.GetDirectoryName(location)
                    }
                };
                Logger.Trace("[MailAPI] argument: [{0}]", _arg);
                Logger.Trace("[MailAPI] working directory: [{0}],[{1}]", _process.StartInfo.WorkingDirectory, exeName);

                Logger.Information("[MailAPI] is being started.");
                rt = true;
            }
            catch (System.Exception e)
            {
                Logger.Error("Exception: [{0}]", e.Message);
            }

            Logger.Leave(null);
            return rt;
        }

        private bool IsOutLook64()
        {
            return OfficeInfoUtils.Is64Bit();
        }

        private void Close()
        {
            Logger.Trace("[MailAPI] Closing process");

            if (_process == null)
            {
                return;
            }
            if (_process.HasExited)
            {
                Logger.Trace("[MailAPI] exit code = [{0}]", _process.ExitCode);
            }

            try
            {
                // Disposing releases only the handle held by this object and does not stop the
                // helper process.
                _process.Dispose();
            }
            catch (System.Exception e)
            {
                Logger.Trace("[MailAPI] Exception  process.Dispose(): [{0}]", e.Message);
            }
            _process = null;

            Logger.Trace("[MailAPI] stopped.");
        }

        public Process GetProcess()
        {
            // After Start returns, this is null, because Close has already cleared _process.
            return _process;
        }
    }
}
