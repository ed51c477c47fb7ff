using global::System;
using global::System.Collections.Specialized;
using global::System.Diagnostics;
using global::System.IO;
using global::System.Linq;

namespace QUADARIO.EikonDM.Tools.System
{
    using Process = global::System.Diagnostics.Process;

    /// <summary>
    /// IProcess over Process. An instance made without a process only finds and starts others.
    /// </summary>
    internal class ProcessWrapper : IProcess
    {
        private readonly Process _process;

        public ProcessWrapper()
        {
        }

        public ProcessWrapper(Process process)
        {
            _process = process;
        }

        public string ProcessName
        {
            get { return _process.ProcessName; }
        }

        public int Id
        {
            get { return _process.Id; }
        }

        public int ExitCode
        {
            get { return _process.ExitCode; }
        }

        public StreamReader StandardOutput
        {
            get { return _process.StandardOutput; }
        }

        public string GetMainModuleFileName()
        {
            return _process.MainModule.FileName;
        }

        public void Kill()
        {
            _process.Kill();
        }

        public void WaitForExit()
        {
            _process.WaitForExit();
        }

        public void WaitForExit(int milliseconds)
        {
            _process.WaitForExit(milliseconds);
        }

        public void Close()
        {
            _process.Close();
        }

        public IProcess[] GetProcessesByName(string processName)
        {
            return Process.GetProcessesByName(processName).Select(p => (IProcess)new ProcessWrapper(p)).ToArray();
        }

        public IProcess[] GetProcesses()
        {
            return Process.GetProcesses().Select(p => (IProcess)new ProcessWrapper(p)).ToArray();
        }

        public IProcess GetCurrentProcess()
        {
            return new ProcessWrapper(Process.GetCurrentProcess());
        }

        public IProcess GetProcessById(int processId)
        {
            return new ProcessWrapper(Process.GetProcessById(processId));
        }

        public IProcess Start(string fileName, string arguments)
        {
            Process process = Process.Start(fileName, arguments);
            return process == null ? null : new ProcessWrapper(process);
        }

        public IProcessStartInfo CreateProcessStartInfo()
        {
            return new ProcessStartInfoWrapper();
        }

        /// <summary>
        /// Null when the process cannot be started, unless throwExceptionEnabled lets the error
        /// through.
        /// </summary>
        public IProcess Start(IProcessStartInfo startInfo, bool throwExceptionEnabled = false)
        {
            try
            {
                Process process = Process.Start(((ProcessStartInfoWrapper)startInfo).Info);
                return process == null ? null : new ProcessWrapper(process);
            }
            catch (Exception)
            {
                if (throwExceptionEnabled)
                {
                    throw;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// IProcessStartInfo over ProcessStartInfo.
    /// </summary>
    internal class ProcessStartInfoWrapper : IProcessStartInfo
    {
        internal ProcessStartInfo Info { get; private set; }

        public ProcessStartInfoWrapper()
        {
            Info = new ProcessStartInfo();
        }

        public string FileName { get { return Info.FileName; } set { Info.FileName = value; } }
        public string Arguments { get { return Info.Arguments; } set { Info.Arguments = value; } }
        public ProcessWindowStyle WindowStyle { get { return Info.WindowStyle; } set { Info.WindowStyle = value; } }
        public bool RedirectStandardError { get { return Info.RedirectStandardError; } set { Info.RedirectStandardError = value; } }
        public bool RedirectStandardOutput { get { return Info.RedirectStandardOutput; } set { Info.RedirectStandardOutput = value; } }
        public bool CreateNoWindow { get { return Info.CreateNoWindow; } set { Info.CreateNoWindow = value; } }
        public bool UseShellExecute { get { return Info.UseShellExecute; } set { Info.UseShellExecute = value; } }
        public string WorkingDirectory { get { return Info.WorkingDirectory; } set { Info.WorkingDirectory = value; } }
        public string Verb { get { return Info.Verb; } set { Info.Verb = value; } }

        /// <summary>
        /// Setting replaces the variables the process gets with the given ones.
        /// </summary>
        public StringDictionary EnvironmentVariables
        {
            get
            {
                return Info.EnvironmentVariables;
            }
            set
            {
                Info.EnvironmentVariables.Clear();
                foreach (string key in value.Keys)
                {
                    Info.EnvironmentVariables[key] = value[key];
                }
            }
        }
    }
}
