/*
 * Runs one workflow "run" task: it resolves the task's file against the workflow folder and
 * dispatches on its extension to a Windows Installer install, an .eik runner, or a process launch
 * for .exe, .bat, .cmd and .vbs files. Execute must run first, because it stores the task in
 * _runTask and every helper reads that field. Executables have their standard output captured into
 * a timestamped log in the configured log folder. Scripts run through a generated wrapper batch
 * file that appends its own output to the same kind of log. MSI installs build a property command
 * line from task attributes and parameters, then optionally inspect the installer log to classify
 * the outcome.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Controller.PackageInstaller;

namespace QUADARIO.EikonDM.Controller.Executor
{
    internal class RunTaskExecutor : InstallWorkflowTaskExecutor
    {
        #region Protected Fields
        /// <summary>
        /// Set by Execute from the base Task and read by GetFullPath, RunMSI, RunEIK and
        /// GetTransformString, so those helpers only work after Execute has assigned it.
        /// </summary>
        private RunTask _runTask = null;
        private readonly IFile _file;
        private readonly IPath _path;
        private readonly ILogger _logger;
        private readonly IParameters _parameters;
        private readonly ISystemTool _system;
        private readonly IProcess _process;
        private readonly IDirectory _directory;
        private readonly IMessagesManager _messageManager;
        /// <summary>
        /// Resolved on each Execute call rather than in the constructor; every UI call checks it
        /// for null, so running without a UI object only drops the on-screen messages.
        /// </summary>
        private IUIObject _theUIObject;
        private readonly ICollectUpdateDataManager _collectInstallData;
        public const Int32 ErrorCode_NoProductUpdate = 1000;
        /// <summary>
        /// Sentinel returned by GetMsiLogStatus when the log shows maintenance mode without an
        /// upgrade and carries no parseable engine return code; AnalyseMsiLogStatus passes it
        /// through unchanged instead of treating it as an error.
        /// </summary>
        public const Int32 ErrorCode_MSIProductAlreadyInstalled = 500;
        public const Int32 ErrorCode_QuitInOrderToRerun = 1000 - 990;
        public const Int32 ErrorCode_RebootNeeded = 1;
        public const Int32 ErrorCode_NoError = 0;
        #endregion


        #region Constructor
        /// <summary>
        /// All collaborators except the UI object are fetched once from ObjectProvider here, so any
        /// substitute registered there after construction is not seen by this instance.
        /// </summary>
        public RunTaskExecutor()
        {
            _file = ObjectProvider.GetInstance<IFile>();
            _path = ObjectProvider.GetInstance<IPath>();
            _logger = ObjectProvider.GetInstance<ILogger>();
            _parameters = ObjectProvider.GetInstance<IParameters>();
            _system = ObjectProvider.GetInstance<ISystemTool>();
            _collectInstallData = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
            _process = ObjectProvider.GetInstance<IProcess>();
            _directory = ObjectProvider.GetInstance<IDirectory>();
            _messageManager = ObjectProvider.GetInstance<IMessagesManager>();
        }
        #endregion

        #region Public/Internal Methods/Functions
        /// <summary>
        /// Returns 0 on success, on a run skipped because a rooted path is missing, and whenever a
        /// launched process finishes, whatever its exit code. Returns -2 for a missing task, a
        /// missing resolved file, an unknown extension, a failed launch, or a failed MSI install;
        /// .eik files return whatever their runner returns.
        /// </summary>
        public override Int32 Execute()
        {
            // Shared failure code for every pre-launch problem and for a failed MSI install.
            const int iErrExec = -2;

            using (BlocLog bloc = new BlocLog("RunTaskExecutor.Execute()"))
            {
                _runTask = Task as RunTask;
                // A task of another type, or one with a blank filename, counts as a failure, not
                // as a skip.
                if (_runTask == null || string.IsNullOrWhiteSpace(_runTask.Filename))
                {
                    return iErrExec;
                }

                // An empty result means the filename was absolute and absent, which is
                // deliberately a silent success; a relative name is always combined with the
                // workflow folder and checked below.
                string fullPath = GetFullPath();
                // Rooted path that does not exist
                if (string.IsNullOrEmpty(fullPath))
                {
                    _logger.Trace("No file to run.");
                    return 0;
                }

                _theUIObject = ObjectProvider.GetInstance<IUIObject>();

                if (!_file.Exists(fullPath))
                {
                    if (_theUIObject != null) _theUIObject.Error("File \"" + fullPath + "\" not executed (does not exist)");
                    _logger.Error("File \"{0}\" not executed (does not exist)", fullPath);
                    return iErrExec;
                }

                // Lower-casing makes the match case-insensitive, so "SETUP.MSI" takes the MSI
                // branch.
                string extension = _path.GetExtension(fullPath).ToLower();
                if (extension == ".msi")
                {
                    // RunMSI resolves the path again on its own, and its bool collapses to 0 or
                    // -2, so the detailed codes from log analysis never reach the caller.
                    return RunMSI() ? 0 : iErrExec;
                }

                if (extension == ".eik")
                {
                    // The .eik branch never checks _theUIObject; its result comes straight from
                    // the matching package runner.
                    return RunEIK();
                }

                string file = _path.GetFileName(fullPath);
                if (extension != ".bat" && extension != ".cmd" && extension != ".exe" && extension != ".vbs")
                {
                    if (_theUIObject != null) _theUIObject.Error("Command file not executed (unknown file type): " + file);
                    _logger.Error("Command file not executed (unknown file type): {0}", file);
                    return iErrExec;
                }

                // don't know that these commands do with this params but this is the original arguments of eikonDM
                string arguments = string.Empty;
                // Records the bare file name and the empty argument string in the shared install
                // data before launching.
                _collectInstallData.InstallInfo.BatFilePath = file;
                _collectInstallData.InstallInfo.SmallEikonDMFilePath = arguments;

                // create process
                IProcessStartInfo processStartInfo = _process.CreateProcessStartInfo();
                // Minimized is the style kept when Popup is true; otherwise the block below
                // overrides it with a hidden window.
                processStartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                processStartInfo.Arguments = arguments; //to transfer the cmdLine to the the task itself

                // A missing Popup attribute is treated like false, so commands run hidden by
                // default.
                bool popup = _runTask.Popup != null && _runTask.Popup.ToBoolean();
                if (!popup)
                {
                    processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    processStartInfo.CreateNoWindow = true;
                    _logger.Trace("Running command with no window");
                }
                else
                {
                    _logger.Trace("Running command with a window");
                }

                // Both branches write to this one log path; for "setup.bat" it becomes "<log
                // folder>\EikonDM_<machine>_<yyyyMMdd_HHmmss>__setup.bat.log", with a double
                // underscore because the helper adds another one.
                string logFullFileName = GetStandardizedRDMCFileNameForLog(file + ".log");

                int returnCode;

                // case "executable"
                if (extension == ".exe")
                {
                    // redirect standard output
                    processStartInfo.RedirectStandardOutput = true;
                    // Redirecting standard output in .NET requires UseShellExecute to be false;
                    // only standard output is captured, not standard error.
                    processStartInfo.UseShellExecute = false;
                    processStartInfo.FileName = fullPath;

                    // This header mirrors the echo lines written into the wrapper script for batch
                    // files, so both kinds of log begin the same way.
                    string executionData = Environment.NewLine + "EikonDM: Execution of " + fullPath + Environment.NewLine + "EikonDM: With arguments: " + arguments + Environment.NewLine + Environment.NewLine +
                        "Current Directory:" + Environment.NewLine + _path.GetDirectoryName(fullPath) + Environment.NewLine + Environment.NewLine + "###################################################################" + Environment.NewLine;

                    // The header is written before the process starts, so the log exists even when
                    // the launch fails and the user is pointed to it.
                    _file.AppendAllText(logFullFileName, executionData);

                    // A null process is treated as a launch failure and returns -2 before any
                    // output is read.
                    IProcess process = _process.Start(processStartInfo);
                    if (process == null)
                    {
                        if (_theUIObject != null) _theUIObject.Error("Error while running: " + fullPath);
                        _logger.Error("Error while running: {0}", fullPath);
                        _logger.Information("Check output in:{0}", logFullFileName);
                        return iErrExec;
                    }
                    // Output is read in full, in a single ReadToEnd, before waiting for the process to exit.
                    StreamReader reader = process.StandardOutput;
                    string output = null;
                    if (reader != null)
                    {
                        try
                        {
                            // Draining the pipe before WaitForExit keeps the child from blocking
                            // on a full output buffer; a read failure is only logged, and the exit
                            // code is still collected.
                            output = reader.ReadToEnd();
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e.Message);
                        }
                    }
                    process.WaitForExit();
                    returnCode = process.ExitCode;
                    // Output and the trailing "returncode = N" line are appended only when the
                    // read succeeded, so a failed read leaves just the header in the log.
                    if (reader != null && output != null)
                    {
                        try
                        {
                            string reProcess = output + "returncode = " + returnCode;
                            _file.AppendAllText(logFullFileName, reProcess);
                            reader.Close();
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e.Message);
                        }
                    }
                    process.Close();
                }
                else
                {
                    // The quoted folder is used by "cd /D" in the wrapper, so the script runs from
                    // its own directory and can be called by bare file name.
                    string runWorkingDir = _path.GetDirectoryName(fullPath).EnclosedByDoubleQuote();

                    // generate a script run file (to be able to redirect output )

                    // build content to execute
                    string command = string.Empty;
                    // Only the three script extensions reach this switch, because .exe took the
                    // other branch and the rest were rejected earlier.
                    switch (extension)
                    {
                        case ".bat":
                            // "call" makes control return to the wrapper after the batch finishes,
                            // so the returncode echo that follows still runs.
                            command = "call " + file + " " + arguments;
                            break;

                        case ".cmd":
                            command = "call " + file + " " + arguments;
                            break;

                        case ".vbs":
                            // cscript runs the script as a console host, so its output can go
                            // through the same redirection as batch output.
                            command = "cscript /Nologo " + file + " " + arguments;
                            break;
                    }

                    _logger.Trace("Command to run: {0}", file);
                    // Every wrapper line ends with this append redirection, so all of the script's
                    // output, headers included, goes into the log.
                    string redirectoutput = " >> \"" + logFullFileName + "\"";

                    // The wrapper gets its own timestamped name in the log folder, for example
                    // "EikonDM_<machine>_<timestamp>__setup.bat.run.bat".
                    string fileRunName = GetStandardizedRDMCFileNameForLog(file + ".run.bat");
                    StreamWriter fileRun = _file.CreateText(fileRunName);
                    // A null writer means the wrapper could not be created; this path returns -2
                    // without any UI message.
                    if (fileRun == null)
                    {
                        _logger.Error("Cannot create the bat file to run : " + fullPath);
                        return iErrExec;
                    }
                    try
                    {
                        // Switching the console code page to 65001 makes the echoed lines and the
                        // script output UTF-8 in the log.
                        fileRun.WriteLine("chcp 65001"); // Print in unicode UTF-8
                        fileRun.WriteLine("@echo off" + redirectoutput);
                        fileRun.WriteLine("echo." + redirectoutput);
                        fileRun.WriteLine("echo EikonDM: Execution of " + fullPath + redirectoutput);
                        fileRun.WriteLine("echo EikonDM: With arguments: " + arguments + redirectoutput);
                        fileRun.WriteLine("echo." + redirectoutput);
                        // "cd /D" also changes the drive, which is needed when the script lives on
                        // a different drive from the current one.
                        fileRun.WriteLine("cd /D" + " " + runWorkingDir);
                        fileRun.WriteLine("echo Current Directory:" + redirectoutput);
                        fileRun.WriteLine("cd " + redirectoutput);
                        fileRun.WriteLine("echo." + redirectoutput);
                        fileRun.WriteLine("echo ###################################################################" + redirectoutput);

                        fileRun.WriteLine(command + redirectoutput);

                        // Records the script's own ERRORLEVEL in the log, separately from the exit
                        // code that the process object reports.
                        fileRun.WriteLine("echo returncode = %ERRORLEVEL%" + redirectoutput);
                        fileRun.Close();
                    }
                    catch (Exception e)
                    {
                        // A write failure is only logged; the wrapper is still launched below,
                        // possibly with partial content.
                        _logger.Error(e.Message);
                    }

                    // The path is quoted so that a log folder containing spaces still starts as
                    // one file name.
                    command = "\"" + fileRunName + "\"";

                    _logger.Trace("Command to Run: [{0}]", command);
                    processStartInfo.FileName = command;
                    processStartInfo.Arguments = "";

                    IProcess processRun = _process.Start(processStartInfo);
                    if (processRun == null)
                    {
                        if (_theUIObject != null) _theUIObject.Error("Error while running: " + fullPath);
                        _logger.Error("Error while running: {0}", fullPath);
                        _logger.Information("Check output in:{0}", logFullFileName);
                        return iErrExec;
                    }
                    // Unlike the .exe branch there is no output to drain, because the wrapper
                    // writes its output to the log file itself.
                    processRun.WaitForExit();
                    returnCode = processRun.ExitCode;
                    processRun.Close();

                    if (_theUIObject != null) _theUIObject.Information("File " + fullPath + " executed");
                    _logger.Information("File {0} executed", fullPath);
                    if (_theUIObject != null) _theUIObject.Information("Check output in: " + logFullFileName);
                    _logger.Information("Check output in:{0}", logFullFileName);

                    // Delete the bat generated for this execution
                    if (returnCode != 0) _file.Delete(fileRunName);
                }

                _logger.Trace("Exit code: {0}", returnCode);

                // A nonzero exit code only raises a warning and removes the output log; the method
                // still returns 0, as it does for a zero exit code.
                if (returnCode != 0)
                {
                    if (_theUIObject != null) _theUIObject.Warning("Error code returned: " + returnCode);
                    _logger.Warning("Error code returned: {0}", returnCode + "");

                    // delete the output log file but don't take into account returncode
                    _file.Delete(logFullFileName);
                    return 0;
                }

                return 0;
            }
        }

        /// <summary>
        /// Looks up package .eik entries whose Filename equals the task's raw Filename, not the
        /// resolved path. With no match it returns 0; with several matches only the first runner's
        /// result is returned.
        /// </summary>
        private int RunEIK()
        {
            using (BlocLog bloc = new BlocLog("RunTaskExecutor.RunEIK"))
            {
                string filename = _runTask.Filename;
                var packageInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var eikInfos = packageInfo.EikInfos.Where(item => item.Filename == filename).ToList();

                if (eikInfos.Count == 0)
                {
                    return 0;
                }

                return eikInfos[0].Runner.Run();
            }
        }

        /// <summary>
        /// Resolution order: the filename as given if it exists, an empty string if it is absolute
        /// and missing, and otherwise the name joined to the directory of InstallWorkflow.Path. For
        /// example "tools\a.bat" with the workflow at "D:\wf\flow.xml" becomes "D:\wf\tools\a.bat",
        /// and that path is not checked here.
        /// </summary>
        private String GetFullPath()
        {
            if (_file.Exists(_runTask.Filename))
            {
                return _runTask.Filename;
            }
            if (_path.IsPathRooted(_runTask.Filename))
            {
                return String.Empty;
            }
            return _path.Combine(_path.GetDirectoryName(InstallWorkflow.Path), _runTask.Filename);
        }

        /// <summary>
        /// Places the standardized name inside the folder obtained by expanding the
        /// "[_logFilePath]" parameter token; the result depends on how IParameters.Expand resolves
        /// that token.
        /// </summary>
        private String GetStandardizedRDMCFileNameForLog(String fileNameBase)
        {
            using (BlocLog bloc = new BlocLog("RunTaskExecutor.GetStandardizedRDMCFileNameForLog(" + fileNameBase + ")"))
            {
                fileNameBase = GetStandardizedRDMCFileName("EikonDM", "_" + fileNameBase);

                string folderName = "[_logFilePath]";
                _parameters.Expand(ref folderName);

                _logger.Trace("fileNameBase={0}", fileNameBase);
                _logger.Trace("folderName={0}", folderName);
                String fullFileName = _path.Combine(folderName, fileNameBase);
                _logger.Trace("fullFileName={0}", fullFileName);
                return fullFileName;
            }
        }

        /// <summary>
        /// Builds prefix, machine name and local time joined by underscores, then appends filename
        /// unchanged; for prefix "EikonDM" and "_x.log" on machine "PC1" the result has the shape
        /// "EikonDM_PC1_&lt;yyyyMMdd_HHmmss&gt;_x.log".
        /// </summary>
        private String GetStandardizedRDMCFileName(String prefix, String filename)
        {
            DateTime currentDate = DateTime.Now;
            DateTime localDate = currentDate.ToLocalTime();
            String format = localDate.ToString("yyyyMMdd_HHmmss"); // The colon character is illegal in a filename
            String machineName = _system.GetMachineName();
            String standardizedFileName = prefix + "_" + machineName + "_" + format + filename;
            _logger.Trace("standardizedFileName={0}", standardizedFileName);
            return standardizedFileName;
        }

        /// <summary>
        /// Returns true whenever Installer.Install reports success, including when later log
        /// analysis finds an error code; it returns false only for a missing task or file, a
        /// package that cannot be opened, or a failed install.
        /// </summary>
        private bool RunMSI()
        {
            using (BlocLog bloc = new BlocLog("RunTaskExecutor.RunMSI()"))
            {
                // Checks the path resolved the same way as in Execute.
                if (null == _runTask) return false;
                string msiPath = GetFullPath();
                if (!_file.Exists(msiPath)) return false;

                string msiCommand = string.Empty;

                if (!string.IsNullOrEmpty(_runTask.Param))
                {
                    _logger.Trace("param node found. Set value to msiCommand.");
                    // The ternary's first branch always applies here, because msiCommand is still
                    // empty at this point.
                    msiCommand = string.IsNullOrWhiteSpace(msiCommand) ? _runTask.Param : msiCommand + " " + _runTask.Param;
                }

                // Only logged; the transform actually applied comes from GetTransformString
                // through GetMSIMainParameters, which looks in an MST folder rather than at this
                // attribute.
                if (!string.IsNullOrEmpty(_runTask.Transform))
                {
                    // use GetTransformString method instead.
                    _logger.Trace("transform node found. Install transform file.");
                }

                if (!string.IsNullOrEmpty(_runTask.InstallDir))
                {
                    _logger.Trace("installdir node found. Set value to msiCommand.");
                    String iNSTALLDIR = _runTask.InstallDir.EnclosedByDoubleQuote();
                    // A non-empty INSTALLDIR parameter takes priority, and the task's InstallDir
                    // is then dropped from the command.
                    string iNSTALLDIRMSI = _parameters.GetValue("INSTALLDIR");
                    // do not override the manual install path
                    if (string.IsNullOrEmpty(iNSTALLDIRMSI))
                    {
                        msiCommand = string.IsNullOrWhiteSpace(msiCommand) ? "INSTALLDIR=" + iNSTALLDIR : msiCommand + " INSTALLDIR=" + iNSTALLDIR;
                    }
                }

                string logsPath = _parameters.GetLogsPath();
                using (IMsiPackage msi = ObjectProvider.GetInstance<IMsiTool>().GetMsiPackage(msiPath, logsPath))
                {

                    bool isProduct;
                    string productVersion;
                    // A null package from the MSI tool counts as an install failure.
                    if (null == msi)
                    {
                        return false;
                    }

                    // set parameters
                    string productName;
                    msi.GetProperty("FriendlyVersionName", out productName);
                    // Only a FriendlyVersionName starting with "Desktop" counts as a product; this
                    // decides which install folder GetInstallDir picks and whether the log path is
                    // recorded below.
                    isProduct = productName.StartsWith("Desktop");

                    msi.GetProperty("ProductVersion", out productVersion);

                    // Adds REBOOT=ReallySuppress so that Windows Installer does not restart the
                    // machine itself, plus the CALLEDBYDM=1 marker.
                    msiCommand = msiCommand + " " + GetDefaultMsiCommandLine();

                    string mainParameters = this.GetMSIMainParameters(isProduct, productVersion);
                    if (!string.IsNullOrWhiteSpace(mainParameters))
                    {
                        msiCommand = msiCommand + " " + mainParameters;
                    }

                    // For an installed package the whole command is replaced, so Param, the task's
                    // InstallDir and REBOOT=ReallySuppress are not passed in maintenance mode;
                    // only the main parameters are kept.
                    if (msi.IsInstalled())
                    {
                        _logger.Trace("This msi " + _runTask.Filename + " already installed");

                        // by default, maintenance mode
                        msiCommand = "REINSTALL=ALL REINSTALLMODE=vomus CALLEDBYDM=1";

                        if (!string.IsNullOrWhiteSpace(mainParameters))
                        {
                            msiCommand = msiCommand + " " + mainParameters;
                        }
                    }

                    // Log analysis below only runs when this MSI_LOG parameter enables logging.
                    msi.LogEnable = _parameters.GetValue("MSI_LOG").ToBoolean();

                    _logger.Trace("msiCommand = " + msiCommand);
                    bool msiStatus = msi.Install(msiCommand);

                    string logFilepath = msi.LogFilename;
                    if (isProduct)
                    {
                        // For uninstall after wpf failure
                        _collectInstallData.InstallInfo.MsiLogFilePath = logFilepath;
                    }

                    if (!msiStatus)
                    {
                        return false; // message uninstall already done into MsiPackage.Install() method
                    }

                    if (!msi.LogEnable)
                    {
                        // No log to analyse
                        return true;
                    }

                    // The returned classification is not used, so the analysis only adds log and
                    // UI messages; no UI object is passed, so only logger output appears.
                    AnalyseMsiLogStatus(msiStatus, logFilepath, "InstallSuccess", "InstallFalied");

                    return true;
                }
            }
        }

        /// <summary>
        /// Maps an install outcome to 0 for success, 1 for a reboot (1641, 3010) or for an internal
        /// exception, 500 for maintenance mode, and -1 for every other failure. Any error code read
        /// from the log overrides the caller's success flag.
        /// </summary>
        public int AnalyseMsiLogStatus(bool msiStatus, string logFilepath, string failedMessageId, string successMessageId, IUIObject theUIObject = null)
        {
            using (BlocLog bloc = new BlocLog("RunTaskExecutor.AnalyseMsiLogStatus()"))
            {
                try
                {
                    // Starts at -1, so an empty logFilepath skips parsing and falls through to the
                    // nonzero branch, returning -1.
                    Int32 returnCode = -1;
                    if (!msiStatus)
                    {
                        if (theUIObject != null)
                        {
                            theUIObject.Error(_messageManager.GetMessage(failedMessageId));
                        }
                        _logger.Trace("Return value = -1 (error detected)");
                        return -1;
                    }

                    if (logFilepath != "")
                    {
                        returnCode = this.GetMsiLogStatus(logFilepath);
                        // For example, a log with "MainEngineThread is returning 3010" yields 3010
                        // here, which then returns 1 as a required reboot.
                        if (returnCode == ErrorCode_MSIProductAlreadyInstalled)
                        {
                            _logger.Trace("Maintenance Mode detected, return code: " + returnCode);
                        }
                        else if (returnCode != 0)
                        {
                            _logger.Error("Windows Installer reports no error, but there is one in the log file");
                            _logger.Error("Msiexec return code (0) corrected into " + returnCode + " (from msi log file)");
                        }
                    }

                    // 1641 and 3010 are the Windows Installer codes for an initiated reboot and a
                    // required reboot; both count as success that needs a restart.
                    if (returnCode == 1641)
                    {
                        if (theUIObject != null)
                        {
                            theUIObject.Warning("Reboot initiated by MSI (code 1641 - Installation will continue after reboot)");
                            theUIObject.Information(_messageManager.GetMessage(successMessageId));
                        }
                        _logger.Trace("Return value = 1 (msi reboot initiated)");
                        return 1;
                    }

                    if (returnCode == 3010)
                    {
                        if (theUIObject != null)
                        {
                            theUIObject.Warning("Reboot required by MSI (code 3010)");
                            theUIObject.Information(_messageManager.GetMessage(successMessageId));
                        }
                        _logger.Trace("Return value = 1 (msi reboot required)");
                        return 1;
                    }

                    if (returnCode == ErrorCode_MSIProductAlreadyInstalled)
                    {
                        _logger.Trace("Product was already installed - maintenance mode");
                        return returnCode;
                    }

                    if (returnCode != 0)
                    {
                        if (theUIObject != null)
                        {
                            theUIObject.Error("Windows Installer error detected (code " + returnCode + ")");
                            theUIObject.Error(_messageManager.GetMessage(failedMessageId));
                        }
                        _logger.Trace("Return value = -1 (msi error)");
                        return -1;
                    }

                    if (theUIObject != null) theUIObject.Information(_messageManager.GetMessage(successMessageId));

                    _logger.Information("MSI call was successful (code 0)");

                    _logger.Trace("Return value = 0 (no msi error)");
                    return 0;
                }
                catch (Exception e)
                {
                    _logger.Warning("Failed in AnalyseMsiLogStatus with : " + e.Message);
                    // An exception is reported as 1, the same value used for reboot outcomes, not
                    // as -1.
                    return 1;
                }
            }
        }

        /// <summary>
        /// Scans the whole log line by line; the last "MainEngineThread is returning " line
        /// determines the code, and "Error " lines are reported as they are met. It returns -1 when
        /// the file is missing or when no numeric code is found, unless maintenance mode was seen
        /// without an upgrade, in which case it returns 500.
        /// </summary>
        private int GetMsiLogStatus(string logFilepath, IUIObject theUIObject = null)
        {
            using (BlocLog bloc = new BlocLog("RunTaskExecutor.GetMsiLogStatus()"))
            {
                bool maintenanceMode = false;
                bool upgradeMode = false;

                string returnedCode = "";
                bool logExist = _file.Exists(logFilepath);
                if (!logExist)
                {
                    _logger.Trace("Log file path does not exist: " + logFilepath);
                    return -1;
                }
                string[] lines = _file.ReadAllLines(logFilepath);
                uint length = (uint)lines.Length;
                for (uint i = 0; i < length; i++)
                {
                    string line = lines[i];
                    int index = line.IndexOf("UPGRADINGPRODUCTCODE = ", StringComparison.Ordinal);
                    // Index must be greater than zero, so a marker only counts when it appears
                    // after the start of the line, as it does behind the timestamped prefix of
                    // installer log lines.
                    if (index > 0)
                    {
                        upgradeMode = true;
                        _logger.Trace("This is upgrade mode. Sentence detected in msi log: " + line);
                    }

                    index = line.IndexOf("MainEngineThread is returning ", StringComparison.Ordinal);
                    if (index > 0)
                    {
                        // Takes everything after the marker, so "MainEngineThread is returning 0"
                        // leaves "0" to parse below.
                        returnedCode = line.Substring("MainEngineThread is returning ".Length + index);
                    }

                    if (line.StartsWith("Error "))
                    {
                        if (theUIObject != null) theUIObject.Error("Error detected in msi log file: " + line);
                        _logger.Error("Error detected in msi log file: {0}", line);
                    }

                    if (line.IndexOf("Product registered: entering maintenance mode", StringComparison.Ordinal) > 0 ||
                        line.IndexOf("Skipping FindRelatedProducts action: not run in maintenance mode", StringComparison.Ordinal) > 0 ||
                        line.IndexOf("Determined that existing product (either this product or the product being upgraded with a patch) is installed existing product", StringComparison.Ordinal) > 0)
                    {
                        maintenanceMode = true;
                        _logger.Trace("This installation is in maintenance mode. Sentence detected in msi log: " + line);
                    }
                }

                try
                {
                    // With no marker line, returnedCode stays empty and the conversion throws,
                    // which sends control to the maintenance-mode fallback.
                    int returnCode = Convert.ToInt32(returnedCode);
                    return returnCode;
                }
                catch (Exception e)
                {
                    // An upgrade detected anywhere in the log disables the maintenance fallback,
                    // so a missing code then yields -1.
                    if (!upgradeMode)
                    {
                        if (maintenanceMode)
                        {
                            return ErrorCode_MSIProductAlreadyInstalled;
                        }
                    }
                    _logger.Error(e.Message);
                    return -1;
                }
            }
        }

        /// <summary>
        /// Appended to every first-time install command; the maintenance branch in RunMSI does not
        /// add it.
        /// </summary>
        private string GetDefaultMsiCommandLine()
        {
            string reboot = "REBOOT=ReallySuppress";
            string calledByEikonDM = "CALLEDBYDM=1";
            return reboot + " " + calledByEikonDM;
        }

        /// <summary>
        /// Always begins with INSTALLDIR, ALLUSERS, PUBLIC_API and REGISTER_SERVICE, followed by
        /// MSI_PARAMETERS and any TRANSFORMS value, so the result is never empty.
        /// </summary>
        private string GetMSIMainParameters(bool isProduct, string productVersion)
        {
            string installDir = "INSTALLDIR=" + GetInstallDir(isProduct).EnclosedByDoubleQuote();

            // Per-machine installation with administrator rights, per-user installation otherwise (ALLUSERS="")
            String allUsers = "ALLUSERS=" + (_system.IsAdministrator() ? "1" : "\"\"");
            // Both options require administrator rights; without them they are logged and forced
            // to 0 below.
            bool installRussService = _parameters.GetValue("INSTALL_RUSS_SERVICE").ToBoolean();
            bool install3rdApi = _parameters.GetValue("INSTALL_3RDPARTIES_API").ToBoolean();
            if (!_system.IsAdministrator())
            {
                if (installRussService)
                {
                    _logger.Information("The rus service can be installed only with administrator rights.");
                }
                if (install3rdApi)
                {
                    _logger.Information("The 3rd parties api can be installed only with administrator rights.");
                }
                install3rdApi = false;
                installRussService = false;
            }

            int compareVersion;
            // When the comparison yields zero or more, meaning productVersion ranks at or above
            // 4.0.24000, PUBLIC_API is forced to 0 even for administrators.
            StringExtension.CompareVersion(productVersion, "4.0.24000", out compareVersion);
            if (compareVersion >= 0)
            {
                install3rdApi = false; // No Public API option from product version 4.0.24000
            }
            string apiSelected = "PUBLIC_API=" + (install3rdApi ? "1" : "0");
            string registerService = "REGISTER_SERVICE=" + (installRussService ? "1" : "0");

            string mainParameters = _parameters.GetValue("MSI_PARAMETERS");

            // Managing transformation (.mst) when initial RU has not has one.
            mainParameters = mainParameters + " " + GetTransformString();

            // For an administrator with no extra parameters and no transform, this gives
            // "INSTALLDIR="<dir>" ALLUSERS=1 PUBLIC_API=0 REGISTER_SERVICE=0" followed by trailing
            // spaces.
            mainParameters = installDir + " " + allUsers + " " + apiSelected + " " + registerService + (string.IsNullOrEmpty(mainParameters) ? "" : " " + mainParameters);
            _logger.Trace("GetMSIMainParameters.mainParameters={0}", mainParameters);
            return mainParameters;
        }

        /// <summary>
        /// Products install into the parent of the product folder. Non-product packages use the
        /// current install folder for a command-line localization add-on and the product folder
        /// otherwise.
        /// </summary>
        private string GetInstallDir(bool isProduct)
        {
            IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
            String productInstallPath = productManager.GetInstallFolder();
            IInstallInfo info = productManager.GetInstallInfo();
            if (!isProduct)
            {
                if (info.IsCmdInstallLocalizationAddOn)
                {
                    return productManager.GetCurrentInstallFolder();
                }
                return productInstallPath;
            }

            return _directory.GetParent(productInstallPath).FullName;
        }

        /// <summary>
        /// Looks two levels above the task file for an "MST" folder: "C:\pkg\setup\x.msi" gives
        /// "C:\pkg\setup", then "C:\pkg", then "C:\pkg\MST". It uses the raw task Filename, so a
        /// relative name resolves against the process's current directory, not the workflow folder.
        /// </summary>
        private string GetTransformString()
        {
            _logger.Trace("FindTransformString this.fileName={0}", _runTask.Filename);
            IDirectoryInfo dirInstallParent = _directory.GetParent(_runTask.Filename);
            if (null == dirInstallParent) return string.Empty;
            dirInstallParent = dirInstallParent.Parent;
            if (null == dirInstallParent) return string.Empty;
            string mstDirectory = _path.Combine(dirInstallParent.FullName, "MST");
            String[] transformFiles = _file.SearchFileByPattern(mstDirectory, "*.mst", false);
            int transformFilesLength = transformFiles.Length;

            // With no .mst file the string is empty; otherwise only the first file returned is
            // applied, and the shared install data is flagged as using a transform.
            if (0 >= transformFilesLength) return string.Empty;
            string mstString = "TRANSFORMS=" + "\"" + transformFiles[0] + "\"";
            _logger.Trace("transform from cache:{0}", mstString);
            _collectInstallData.InstallInfo.IsApplyMst = true;
            return mstString;
        }
        #endregion
    }

    /// <summary>
    /// Starts the product through IProductManager and always reports 0; any exception from Start
    /// propagates to the caller.
    /// </summary>
    internal class StartProductTaskExecutor : InstallWorkflowTaskExecutor
    {
        public override Int32 Execute()
        {
            LogManager.GetLogger(String.Empty).Trace("node startProduct");
            ObjectProvider.GetInstance<IProductManager>().Start();
            return 0;
        }
    }
}
