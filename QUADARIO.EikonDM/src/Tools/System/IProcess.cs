using System.Diagnostics;
using System.IO;
using System.Collections.Specialized;
using System.ComponentModel;

namespace QUADARIO.EikonDM.Tools.System
{
    #region IProcess Interface
    /// <summary>
    /// Abstraction layer for Process class
    /// </summary>
    public interface IProcess
    {
        /// <summary>
        /// Find the main module file name of the current process
        /// </summary>
        /// <returns>name of the main module file name of a running process</returns>
        string GetMainModuleFileName();

        /// <summary>
        /// Kill the current process
        /// </summary>
        void Kill();

        /// <summary>
        /// Get process name
        /// </summary>
        string ProcessName { get; }

        /// <summary>
        /// Get process Id
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Get a list of processes by a given a process name.
        /// </summary>
        /// <param name="processName"></param>
        /// <returns>null if given process name cannot be found</returns>
        IProcess[] GetProcessesByName(string processName);

        /// <summary>
        /// Get a list of all processes running in a machine.
        /// </summary>
        /// <returns></returns>
        IProcess[] GetProcesses();

        /// <summary>
        /// Get the current running process
        /// </summary>
        /// <returns></returns>
        IProcess GetCurrentProcess();

        /// <summary>
        /// Quick and easy way to start a new executable process.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        IProcess Start(string fileName, string arguments);

        /// <summary>
        /// Returns a blank start info to fill in and pass to Start; no process is started by this
        /// call.
        /// </summary>
        IProcessStartInfo CreateProcessStartInfo();


        /// <summary>
        /// Start the current process with start information
        /// </summary>
        /// <param name="startInfo">a process start info object</param>
        /// <param name="throwExceptionEnabled">if throw exception is enabled, the method will raise exception if process cannot be started</param>
        /// <returns></returns>
        IProcess Start(IProcessStartInfo startInfo, bool throwExceptionEnabled = false);

        /// <summary>
        /// Gets the value that the associated process specified when it terminated. 
        /// </summary>
        int ExitCode { get; }

        /// <summary>
        /// Informs the component to indicate that system should wait an infinite amount of time for the associated process to exit.
        /// </summary>
        void WaitForExit();

        /// <summary>
        /// Informs the component to indicate that system should wait for a specified time for the associated process to exit.
        /// </summary>
        void WaitForExit(int milliseconds);

        /// <summary>
        /// Gets the text reader that represents the standard output stream.
        /// </summary>
        [Browsable(false)]
        [MonitoringDescription("ProcessStandardOutput")]
        StreamReader StandardOutput { get; }

        /// <summary>
        /// Frees all the resources that are associated with the process.
        /// </summary>
        void Close();

        /// <summary>
        /// Get process by the given process id
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        IProcess GetProcessById(int processId);
    }
    #endregion

    #region IProcessStartInfo Interface
    /// <summary>
    /// Abstraction layer for ProcessStartInfo class
    /// </summary>
    public interface IProcessStartInfo
    {
        /// <summary>
        /// Sets the application or document to start
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// Sets the command line arguments to use when starting the application 
        /// </summary>
        string Arguments { get; set; }

        /// <summary>
        /// Sets the window state to use when the process is started.
        /// </summary>
        ProcessWindowStyle WindowStyle { get; set; }

        /// <summary>
        /// Sets whether the error output of an application is written to the Process.StandardError stream 
        /// </summary>
        bool RedirectStandardError { get; set; }

        /// <summary>
        /// Sets whether the output of an application is written to the Process.StandardOutput stream. 
        /// </summary>
        bool RedirectStandardOutput { get; set; }

        /// <summary>
        /// Sets a value indicating whether to start the process in a new window. 
        /// </summary>
        bool CreateNoWindow { get; set; }

        /// <summary>
        /// Sets a value indicating whether to use the operating system shell to start the process 
        /// </summary>
        bool UseShellExecute { get; set; }

        /// <summary>
        /// Sets the working directory for the process to be started 
        /// </summary>
        string WorkingDirectory { get; set; }

        /// <summary>
        /// Sets the verb associated with the file.
        /// </summary>
        string Verb { get; set; }

        /// <summary>
        /// Sets environment variable that can be used when starting the process 
        /// </summary>
        StringDictionary EnvironmentVariables { get; set; }


    }
    #endregion
}
