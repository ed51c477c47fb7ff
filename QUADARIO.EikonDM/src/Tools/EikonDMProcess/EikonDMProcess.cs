namespace QUADARIO.EikonDM.Tools.EikonDMProcess
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Linq;

    using QUADARIO.EikonDM.Configuration;

    using QUADARIO.EikonDM.Controller;
    using QUADARIO.EikonDM.Controller.PackageInstaller;

    using QUADARIO.EikonDM.Data;
    using QUADARIO.EikonDM.Data.Product;
    using QUADARIO.EikonDM.Data.Xml;
    using QUADARIO.EikonDM.Factory;
    using QUADARIO.EikonDM.Log;
    using QUADARIO.EikonDM.Tools.Extension;
    using QUADARIO.EikonDM.Tools.IO;
    using QUADARIO.EikonDM.Tools.Reg;
    using QUADARIO.EikonDM.Tools.System;

    /// <summary>
    /// Provide common methods for EikonDMProcess.
    /// </summary>
    internal class EikonDMProcess : IEikonDMProcess
    {
        /// <summary>
        /// The name of registry key, string constant
        /// </summary>
        private const string EikonBoost = "EikonBoost";

        /// <summary>
        /// Rerun EikonDM with the new commandline, create a new process or elevate the process if required.
        /// </summary>
        /// <param name="rerunInfo">The class use to record the rerun information, eg command line, etc.</param>
        /// <returns>
        /// Return the exit code of the rerun.
        /// </returns>
        public int ReRun(RerunInfo rerunInfo)
        {
            using (BlocLog log = new BlocLog("EikonDMProcess.ReRun"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                var systemTool = ObjectProvider.GetInstance<ISystemTool>();
                logger.Trace("Create the commandling.");
                var newCommandline = this.CreateCommandLine(rerunInfo);
                logger.Trace("Manage the AutoCopy");
                // With Copy set, the rerun starts from a fresh copy in a temporary folder;
                // otherwise it relaunches the current executable. An empty path means the copy
                // failed at some step.
                var pathToExe = rerunInfo.Copy ? this.CopyFilesForRerun(rerunInfo.TargetFolderName) : systemTool.GetCurrentExeLocation();

                if (string.IsNullOrEmpty(pathToExe))
                {
                    logger.Error("Failed in ManageAutoCopy function");
                    return (int)ExitCodeEnum.FailedInRerun;
                }

                logger.Trace("Rerun with parameters: {0}", newCommandline.GetString());
                var processErrorCode = this.RerunProcess(rerunInfo, newCommandline, pathToExe);
                // RerunProcess returns Success or a failure code. Any failure code is passed
                // through unchanged, so FailedToElevate stays distinct from FailedInRerun.
                if (processErrorCode != (int)ExitCodeEnum.Success)
                {
                    logger.Error("Failed to copy the EikonDM files");
                    return processErrorCode;
                }

                // Success here means only that the child was started, or started and awaited. The
                // caller gets RerunStarted instead of Success so it can tell that the work
                // continues in the rerun.
                return (int)ExitCodeEnum.RerunStarted;
            }
        }

        /// <summary>
        /// Process to rerun EikonDM.
        /// </summary>
        /// <param name="rerunInfo">The class use to record the rerun information, eg command line, etc.</param>
        /// <param name="newCommandLine">The commandlin for the rerun.</param>
        /// <param name="pathToExe">The path of the executable file used to start rerun.</param>
        /// <returns>
        /// Return error code for already known errors, otherwise -801.
        /// </returns>
        private int RerunProcess(RerunInfo rerunInfo, CommandLine newCommandLine, string pathToExe)
        {
            int ret = (int)ExitCodeEnum.Success;
            var logger = ObjectProvider.GetInstance<ILogger>();
            try
            {
                var parameters = ObjectProvider.GetInstance<IParameters>();
                var system = ObjectProvider.GetInstance<ISystemTool>();

                // If rerun for release we need to wait
                if (parameters.GetValue("_calledByInstaller") == "1")
                {
                    // A rerun started for the installer is always awaited, whatever the caller
                    // asked for, so the caller's exit-code handling runs after the child has
                    // finished.
                    rerunInfo.WaitForExit = true;
                }

                IProcessStartInfo startInfo = ObjectProvider.CreateInstance<IProcessStartInfo>();
                startInfo.FileName = pathToExe;
                startInfo.Arguments = newCommandLine.GetString();
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                // The "runas" verb asks the shell to elevate. It is used only when elevation was
                // requested and the tool reports that it is possible; otherwise the verb stays
                // empty and the process starts at the current level.
                startInfo.Verb = (system.CanProcessBeElevated() && rerunInfo.Elevate) ? "runas" : string.Empty;
                startInfo.CreateNoWindow = true;
                var process = ObjectProvider.GetInstance<IProcess>();
                var p = process.Start(startInfo, true);
                if (rerunInfo.WaitForExit)
                {
                    p.WaitForExit();
                }

                // The child's id is stored as "_rerunPID" so later steps in this process can find
                // the rerun. When WaitForExit is set, it is stored only after the child has
                // already exited.
                parameters.SetValue("_rerunPID", p.Id.ToString(), "rerun");
                logger.Trace("Launched process id = {0}", p.Id.ToString());
            }
            catch (Win32Exception winEx)
            {
                var errorCode = winEx.NativeErrorCode;
                logger.Error(string.Format("Failed with {0}", winEx.Message));
                // Win32 error 1223 is the code for an operation cancelled by the user, as when the
                // elevation prompt is declined. Only that case maps to FailedToElevate; every
                // other start failure maps to FailedInRerun.
                ret = errorCode == 1223 ? (int)ExitCodeEnum.FailedToElevate : (int)ExitCodeEnum.FailedInRerun;
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Failed with {0}", ex.Message));
                ret = (int)ExitCodeEnum.FailedInRerun;
            }

            return ret;
        }

        /// <summary>
        /// Creates the command line for rerun.
        /// </summary>
        /// <param name="rerunInfo">The re-run information.</param>
        /// <returns>The command line for the rerun</returns>
        private CommandLine CreateCommandLine(RerunInfo rerunInfo)
        {
            CommandLine newCommandLine = ObjectProvider.CreateInstance<CommandLine>();
            var paramHolder = ObjectProvider.GetInstance<IParameters>();
            var commandline = paramHolder.GetCommandLine();
            if (commandline != null)
            {
                // The rerun starts from the current command line, so every original switch carries
                // over. Parameters added below that already exist are handled by CommandLine.
                newCommandLine.AddParameterFromString(string.Join(" ", commandline));
            }

            if (rerunInfo.Copy)
            {
                // This tells the copied instance it runs from a throwaway folder that it may
                // delete.
                newCommandLine.AddParameter("_deleteSelf", "1");
            }

            newCommandLine.AddParameter("_rerun", "1");
            // An existing "_waitPid" is kept, so after several chained reruns the value still
            // names the process that set it first.
            if (!newCommandLine.ContainParameterName("_waitPid"))
            {
                newCommandLine.AddParameter("_waitPid", ObjectProvider.GetInstance<IProcess>().GetCurrentProcess().Id.ToString());
            }
            
            if (!string.IsNullOrEmpty(rerunInfo.AdditionalCommand))
            {
                // These extra parameters come after "_rerun" and "_waitPid", so any override of
                // them follows that same CommandLine handling.
                newCommandLine.AddParameterFromString(rerunInfo.AdditionalCommand);
            }

            if (!newCommandLine.ContainParameterName("_sso"))
            {
                // "_sso" is added only when the command line lacks it. If the incoming line has
                // none, the value comes from the parameter store.
                newCommandLine.AddParameter("_sso", paramHolder.GetValue("_sso"));
            }

            return newCommandLine;
        }

        /// <summary>
        /// Copies the files for re-run.
        /// </summary>
        /// <param name="targetFolderName">Name of the target folder.</param>
        /// <param name="eikonDMExeLocaion">The Eikon DM executable target localtion</param>
        /// <returns>The path of the Eikon DM copied</returns>
        public string CopyFilesForRerun(string targetFolderName, string eikonDMExeLocaion = "")
        {
            using (BlocLog log = new BlocLog("EikonDMProcess.CopyFilesForRerun"))
            {
                string targetEikonDMExe = string.Empty;
                var paramtHolder = ObjectProvider.GetInstance<IParameters>();
                var temp = paramtHolder.ExpandValue("%TEMP%");
                var logger = ObjectProvider.GetInstance<ILogger>();
                var pathTool = ObjectProvider.GetInstance<IPath>();
                var dir = ObjectProvider.GetInstance<IDirectory>();
                var sys = ObjectProvider.GetInstance<ISystemTool>();
                var serializer = ObjectProvider.GetInstance<IXmlSerializer>();

                // A blank target means the copy goes under %TEMP%.
                if (string.IsNullOrWhiteSpace(targetFolderName))
                {
                    targetFolderName = temp;
                }

                // Folders left by earlier copies (EikonDM_*) are removed before a new one is made,
                // so reruns do not pile up folders in the temp location. Only top-level folders
                // are matched.
                dir.DeleteDirectoriesByPattern(targetFolderName, "EikonDM_*", SearchOption.TopDirectoryOnly);
                // A random name keeps this copy apart from a folder that could not be deleted just
                // above, for example one still in use by a running copy.
                targetFolderName = pathTool.Combine(targetFolderName, "EikonDM_" + pathTool.GetRandomFileName());
                if (!dir.CreateDirectory(targetFolderName))
                {
                    logger.Warning("Failed to create directory: " + targetFolderName);
                    return targetEikonDMExe;
                }

                string pathToExe = string.IsNullOrEmpty(eikonDMExeLocaion) ? sys.GetCurrentExeLocation() : eikonDMExeLocaion;
                var parentFolder = pathTool.GetDirectoryName(pathToExe);

                // The files are taken from the folder above the executable's folder. Entries in
                // NeededFilesForEikonDM.xml are therefore paths relative to that parent, and the
                // executable's own folder must be listed to be copied.
                var sourceFolder = dir.GetParentDirectory(parentFolder);
                logger.Information("Copying Deployment Manager files from {0} to {1}", sourceFolder, targetFolderName);

                // The manifest is read from beside the source executable, not from the copied
                // folder. Without it nothing is copied and an empty path is returned.
                var configFilePath = pathTool.Combine(parentFolder, "NeededFilesForEikonDM.xml");
                NeededFilesForEikonDMXml neededFilesForEikonDMXml;
                if (!serializer.TryLoad(configFilePath, out neededFilesForEikonDMXml))
                {
                    logger.Warning("Failed to load " + configFilePath);
                    return targetEikonDMExe;
                }

                if (neededFilesForEikonDMXml.FoldersNode != null)
                {
                    var folderList =
                        neededFilesForEikonDMXml.FoldersNode.Where(
                            foldername => !string.IsNullOrEmpty(foldername.Value))
                            .Select(foldername => pathTool.Combine(targetFolderName, foldername.Value));

                    // Folders are created lazily in the filter; the first one that fails stops the
                    // whole copy and returns an empty path.
                    foreach (var folderPath in folderList.Where(path => !dir.CreateDirectory(path)))
                    {
                        logger.Warning("Failed to create Directory : {0}", folderPath);
                        return targetEikonDMExe;
                    }
                }

                using (BlocLog copyFilesLog = new BlocLog("EikonDMProcess.CopyFilesForRerun.CopyFiles"))
                {
                    var fileTool = ObjectProvider.GetInstance<IFile>();
                    if (neededFilesForEikonDMXml.FilesNode != null)
                    {
                        foreach (var fileNode in neededFilesForEikonDMXml.FilesNode.Where(
                            fileNode =>
                            !string.IsNullOrEmpty(fileNode.Value)))
                        {
                            var targetFilePath = pathTool.Combine(targetFolderName, fileNode.Value);
                            var sourceFilePath = pathTool.Combine(sourceFolder, fileNode.Value);
                            // A copy failure is ignored only when the node is marked Optional="1".
                            // Any other failed file aborts with an empty path and leaves a partial
                            // folder, which the next run's pattern delete clears.
                            if (!fileTool.Copy(sourceFilePath, targetFilePath, true) && fileNode.Optional != "1")
                            {
                                logger.Warning("Failed to copy file : {0}", sourceFilePath);
                                return targetEikonDMExe;
                            }
                        }
                    }
                }

                // The executable is searched for anywhere under the new folder because its
                // subfolder depends on the manifest. With several matches, the first one returned
                // is used; with none, the result is empty.
                var exes = dir.GetFiles(targetFolderName, "EikonDM.exe", SearchOption.AllDirectories);
                if (exes != null && exes.Length > 0)
                {
                    targetEikonDMExe = exes[0];
                }

                return targetEikonDMExe;
            }
        }

        /// <summary>
        /// Removes the unused folders.
        /// </summary>
        public void RemoveUnusedFolders()
        {
            using (BlocLog log = new BlocLog("EikonDMProcess.RemoveUnusedFolders"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                try
                {
                    var productHolder = ObjectProvider.GetInstance<IProductManager>();
                    var currentProduct = productHolder.GetCurrentProduct();
                    if (currentProduct == null || currentProduct.EikonXml == null)
                    {
                        logger.Trace("No unused folders to remove");
                        return;
                    }

                    var eikonRootXmlLocation = currentProduct.EikonXml.EikonRootXmlLocation;

                    EikonRootXml eikonRootXml;
                    var serializer = ObjectProvider.GetInstance<IXmlSerializer>();
                    if (!serializer.TryLoad(eikonRootXmlLocation, out eikonRootXml))
                    {
                        logger.Warning("Cannot load the EikonRoot.xml");
                        return;
                    }

                    var dir = ObjectProvider.GetInstance<IDirectory>();
                    var pathTool = ObjectProvider.GetInstance<IPath>();
                    var eikonExeFolder = dir.GetParentDirectory(eikonRootXml.EikonExeLocation);
                    var eikonRootFolder = dir.GetParentDirectory(eikonRootXmlLocation);
                    List<string> subFolders = eikonRootXml.Folders != null
                        ? eikonRootXml.Folders.Select(folderNode => folderNode.Name).ToList()
                        : new List<string>();
                    if (subFolders.Count != 0)
                    {
                        // Every name in InstallFolderNameEnum that EikonRoot.xml does not list as
                        // a folder is deleted under both the exe folder and the root folder. When
                        // the XML lists no folders at all, nothing is deleted, so an empty list
                        // never wipes every install folder.
                        var installFolderNames = Enum.GetNames(typeof(InstallFolderNameEnum));
                        foreach (var installFolder in installFolderNames)
                        {
                            var installFolderName = installFolder.ToString(CultureInfo.InvariantCulture);
                            if (!subFolders.Contains(installFolderName))
                            {
                                var eikonExeSubFolder = pathTool.Combine(eikonExeFolder, installFolderName);
                                var eikonRootSubFolder = pathTool.Combine(eikonRootFolder, installFolderName);
                                this.DeleteFolder(eikonExeSubFolder);
                                this.DeleteFolder(eikonRootSubFolder);
                            }
                        }
                    }

                    var installInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                    if (installInfo != null)
                    {
                        // The version marked for removal by the installation info is deleted from
                        // both locations as well, independent of the list check above.
                        var toBeRemovedFolder = installInfo.ToBeRemovedVersion;
                        if (!string.IsNullOrEmpty(toBeRemovedFolder))
                        {
                            var toBeRemovedEikonExeFolder = pathTool.Combine(eikonExeFolder, toBeRemovedFolder);
                            var toBeRemovedEikonRootFolder = pathTool.Combine(eikonRootFolder, toBeRemovedFolder);
                            this.DeleteFolder(toBeRemovedEikonExeFolder);
                            this.DeleteFolder(toBeRemovedEikonRootFolder);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Cleanup is best effort: any failure is only traced and never stops the
                    // caller.
                    logger.Trace("Failed to remove unused folder. {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Deletes the given folder.
        /// </summary>
        /// <param name="pathToDelete">The folder path to delete.</param>
        protected void DeleteFolder(string pathToDelete)
        {
            using (BlocLog log = new BlocLog("EikonDMProcess.DeleteFolder"))
            {
                var dirTool = ObjectProvider.GetInstance<IDirectory>();
                var logger = ObjectProvider.GetInstance<ILogger>();
                // The delete is recursive. A false result is logged as a lock and not retried.
                if (!dirTool.Delete(pathToDelete, true))
                {
                    logger.Warning("Folder was locked : " + pathToDelete);
                }
            }
        }

        /// <summary>
        /// Checks whether to use Delta registry file or not.
        /// This API will be useful when running the "CheckForUpdate" from the Advance Mode.
        /// When the "CheckForUpdate" from the Advance Mode, DMRM will check the resolution of the screen 
        ///  that runs the "Advance Mode". 
        ///   If DMRM finds a change on the resolution (compared with the initial screen resolution), 
        ///      DMRM will apply the Delta registry file that has the changed CSV size (MainWindowWidth & MainWindowHeight) values.
        /// </summary>
        /// <param name="registrationFolder">The installation folder of registration files.</param>
        /// <param name="deltaRegFileName">The name of the delta registry file.</param>
        /// <returns>
        /// true when to use Delta registry file.
        /// false when to use normal(default) registry file.
        /// </returns>
        public bool IsDeltaRegAvailable(string registrationFolder, string deltaRegFileName)
        {
            using (BlocLog log = new BlocLog("EikonDMProcess.IsDeltaRegAvailable"))
            {
                var paramHolder = ObjectProvider.GetInstance<IParameters>();
                var calledByCheckUpdate = paramHolder.GetValue("_calledByCheckUpdate") == "1";
                var silentMode = paramHolder.GetValue("_silentMode") == "1";
                var pathTool = ObjectProvider.GetInstance<IPath>();

                // if not using the CheckUpdate, or if not using the silent mode, do not use the Delta registry file.
                if (!(calledByCheckUpdate && silentMode))
                {
                    return false;
                }

                var file = ObjectProvider.GetInstance<IFile>();
                var deltaRegFilePath = pathTool.Combine(registrationFolder, deltaRegFileName);
                var logger = ObjectProvider.GetInstance<ILogger>();

                // if the delta registry file exists in the setup(registration) folder, return true.
                if (file.Exists(deltaRegFilePath))
                {
                    logger.Information("The delta registry file is avialabe at {0}", deltaRegFilePath);
                    return true;
                }

                // the registry file is NOT avialable.
                logger.Information("The delta registry file is NOT avialabe.");
                return false;
            }
        }

        /// <summary>
        /// Gets Registry file path to use.
        /// Ref IEikonDMProcess.cs
        /// </summary>
        /// <param name="registrationFolder">The installation folder of registration files.</param>
        /// <param name="defaultRegFileName">The name of the default(normal) registry file.</param>
        /// <param name="deltaRegFileName">The name of the delta registry file.</param>
        /// <returns>
        /// The path of registry file to use
        /// </returns>
        public string GetProperRegFilePath(string registrationFolder, string defaultRegFileName, string deltaRegFileName)
        {
            using (new BlocLog("EikonDMProcess.GetProperRegFilePath"))
            {
                var pathTool = ObjectProvider.GetInstance<IPath>();

                // This falls back to the default file name whenever the delta file is not used.
                // The default file's existence is not checked here.
                var registryFilePath = IsDeltaRegAvailable(registrationFolder, deltaRegFileName)
                    ? pathTool.Combine(registrationFolder, deltaRegFileName)
                    : pathTool.Combine(registrationFolder, defaultRegFileName);

                return registryFilePath;
            }
        }

        /// <summary>
        /// Deletes Delta registry files. (delete "Registration_Delta.reg" and "Registration_Active_Setup_Delta.reg")
        /// </summary>
        public void CleanupDeltaRegFiles()
        {
            using (new BlocLog("EikonDMProcess.CleanupDeltaRegFiles"))
            {
                try
                {
                    var installInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                    if (installInfo == null || installInfo.Path == null || string.IsNullOrEmpty(installInfo.Path.SetupFolder))
                    {
                        return;
                    }

                    var file = ObjectProvider.GetInstance<IFile>();
                    // Both delta file names are searched under the setup folder, with the flag
                    // passed as true. Every match is deleted, so the next run that is not an
                    // update uses the default files again.
                    var deltaRegFiles = file.SearchFileByPattern(installInfo.Path.SetupFolder, "Registration_Delta.reg", true);
                    var deltaActiveSetupFiles = file.SearchFileByPattern(installInfo.Path.SetupFolder, "Registration_Active_Setup_Delta.reg", true);
                    var filesToDelete = deltaRegFiles.ToList();
                    filesToDelete.AddRange(deltaActiveSetupFiles.ToList());

                    // if delta registry files exist along the search path, delete it.
                    foreach (var filePath in filesToDelete)
                    {
                        file.Delete(filePath);
                    }
                }
                catch (Exception ex)
                {
                    ObjectProvider.GetInstance<ILogger>().Trace("Failed to remove delta registry file. {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes the contents of the PowerLink Office Add-in Registry Keys to a log file. 
        /// </summary>
        public void WriteOfficeAddInRegistryKeysToLogFile()
        {
            using (new BlocLog("EikonDMProcess.WriteOfficeAddInRegistryKeysToLogFile"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                try
                {
                    var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                    // The add-in keys are read in the registry view that matches Excel's bitness,
                    // taken from the first core entry. An empty core list throws, which is caught
                    // below and only traced.
                    var isExcelTarget64 = packageInstallationInfo.EikInfos.GetCoreList()[0].InstallWorkflow.ExcelTarget == "x64";
                    var registry = ObjectProvider.GetInstance<IRegistryTool>();
                    var consoleLogInfoHolder = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                    var sid = ObjectProvider.GetInstance<IParameters>().GetValue("_currentSid");
                    var perUser = !string.IsNullOrEmpty(sid);
                    // With a SID from "_currentSid", the keys are read from that user's hive under
                    // HKEY_USERS; otherwise they come from the current user. For example, SID
                    // S-1-5-21-1 gives HKEY_USERS\S-1-5-21-1_Classes\CLSID\..., while the
                    // current-user form is HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID\...
                    var basekeyName = perUser ? @"HKEY_USERS\" + sid : @"HKEY_CURRENT_USER\SOFTWARE";
                    var keyName = perUser ? "_Classes" : @"\Classes";
                    keyName = basekeyName + keyName + @"\CLSID\{7cd13945-5a9b-4a9d-a43e-20d288a78dea}\InprocServer32";
                    string excelInprocServerPath;
                    if (registry.ReadValue(keyName, ConstManager.GlobalStoreOfficeAddInText, out excelInprocServerPath, isExcelTarget64))
                    {
                        logger.Trace("Value of \"{0}\" key is \"{1}\"", keyName, excelInprocServerPath);
                    }
                    else
                    {
                        logger.Trace("Could not read value of \"{0}\" key", keyName);
                    }
                    // "EKNSHIM" records whether the registered server path points at existing
                    // files.
                    consoleLogInfoHolder.SetStatus("EKNSHIM", ObjectProvider.GetInstance<IPath>().IsEmptyOfFiles(excelInprocServerPath).ToString());

                    // The SOFTWARE segment is added only in the per-user form, because the
                    // current-user base already ends in SOFTWARE.
                    var softwarePart = perUser ? @"\SOFTWARE" : string.Empty;
                    softwarePart = basekeyName + softwarePart;
                    var addInFilePaths = new[]
                    {
                        new Tuple<string, string>(softwarePart + @"\Microsoft\Office\Excel\Addins\PowerlinkCOMAddIn.COMAddIn", "EKNEXCEL"),
                        new Tuple<string, string>(softwarePart + @"\Microsoft\Office\PowerPoint\Addins\PowerlinkCOMAddIn.COMAddIn", "EKNPOWER"),
                        new Tuple<string, string>(softwarePart + @"\Microsoft\Office\Word\Addins\PowerlinkCOMAddIn.COMAddIn", "EKNWORD"),
                    };

                    foreach (var addInItem in addInFilePaths)
                    {
                        string loadBehavior;
                        if (registry.ReadValue(addInItem.Item1, "LoadBehavior", out loadBehavior, isExcelTarget64))
                        {
                            logger.Trace("LoadBehavior of \"{0}\" key is \"{1}\"", addInItem.Item1, loadBehavior);
                        }
                        else
                        {
                            logger.Trace("Could not read value of \"{0}\" key", addInItem.Item1);
                        }

                        // Each add-in's LoadBehavior is recorded under its status name even when
                        // the read fails.
                        consoleLogInfoHolder.SetStatus(addInItem.Item2, loadBehavior);
                    }

                    // flush ALL data(excelInprocServerPath, loadBehavior values) to log file.
                    consoleLogInfoHolder.FlushStatus();
                }
                catch (Exception ex)
                {
                    logger.Trace("Unexpected result : {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Validates AppTempFolder value
        /// Ref IEikonDMProcess.cs
        /// </summary>
        /// <param name="appTempFolder">The original AppTempFolder text</param>
        /// <returns>
        /// Return true if valid
        /// </returns>
        public bool ValidateAppTempFolder(string appTempFolder)
        {
            using (new BlocLog("EikonDMProcess.ValidateAppTempFolder"))
            {
                // An empty value is valid, meaning no AppTempFolder is set.
                if (string.IsNullOrEmpty(appTempFolder))
                {
                    // if there IS NO AppTempFolder, return true.
                    return true;
                }

                var paramHolder = ObjectProvider.GetInstance<IParameters>();

                // expand AppTempFolder value if it contains indicators
                var expandedValue = paramHolder.ExpandValue(appTempFolder);

                // if the expanded value containes "%", return false.
                if (expandedValue.Contains("%"))
                {
                    return false;
                }

                var isAbsolute = false;
                Uri res;
                if (Uri.TryCreate(expandedValue, UriKind.RelativeOrAbsolute, out res))
                {
                    isAbsolute = res.IsAbsoluteUri;
                }

                var isRooted = ObjectProvider.GetInstance<IPath>().IsPathRooted(expandedValue);

                // if it is not both rooted and absolute, return false.
                if (!isRooted || !isAbsolute)
                {
                    return false;
                }

                try
                {
                    // GetFullPath is called only to reject values with invalid characters or
                    // formats; its result is discarded.
                    Path.GetFullPath(expandedValue);
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the path (Winreg) used to install the EBoost,
        /// If operation system is 64bit , it returns the Wow6432Node of registry key path.
        /// Otherwise it return the common registry key path.
        /// </summary>
        /// <param name="isPerMachine">
        /// true indicates per-machine installation, false indicates per-user installation.
        /// </param>
        /// <returns>
        /// The registry key path, a string constant.
        /// </returns>
        private string GetEBoostRegistry(bool isPerMachine)
        {
            if (isPerMachine)
            {
                var env = ObjectProvider.GetInstance<IEnvironment>();
                // On a 64-bit system the per-machine Run key is addressed under Wow6432Node,
                // because the registry tool is always called with the 64-bit flag false below.
                return env.Is64BitOperatingSystem
                           ? @"HKLM\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run"
                           : @"HKLM\Software\Microsoft\Windows\CurrentVersion\Run";
            }

            return @"HKCU\Software\Microsoft\Windows\CurrentVersion\Run";
        }

        /// <summary>
        /// Installs the EBoost component by using the user Winreg "HKCU\Software\Microsoft\Windows\CurrentVersion\Run",
        /// the registry must be exsited in the system , the value of the registry is :"{ThisExePathLocationWithQuote} -eboost -a run",
        /// the name of the registry is EikonBoost.
        /// Then the OS will start the EBoost component when start. (Ref ProcPatchEikonDeploymentManager.sqf)
        /// </summary>
        /// <param name="isPerMachine">
        /// true if to use the "HKEY_LOCAL_MACHINE" with WOW6432 registry view if the OS is 64bit,
        ///                           "HKEY_LOCAL_MACHINE" with 32bit registry view otherwise.
        /// false if to use the "HKEY_CURRENT_USER" with 32bit registry view. 
        /// </param>
        /// <returns>
        /// true success
        /// false error
        /// </returns>
        public bool InstallEBoostRegistry(bool isPerMachine)
        {
            using (new BlocLog("EikonDMProcess.InstallEBoostRegistry"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                try
                {
                    var keyPath = this.GetEBoostRegistry(isPerMachine);                    
                    logger.Information("Key: " + keyPath);

                    var regs = ObjectProvider.GetInstance<IRegistryTool>();
                    var installInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                    // Without a target version the entry cannot be built, and the method reports
                    // failure.
                    if (installInfo == null || installInfo.Path == null || string.IsNullOrEmpty(installInfo.TargetVersion))
                    {
                        return false;
                    }

                    var thisVer = installInfo.TargetVersion;
                    var sys = ObjectProvider.GetInstance<ISystemTool>();

                    // Target versions below 4.0.41000 report success without writing anything, so
                    // installing older versions does not count as a failure.
                    if (sys.CompareVersion(thisVer, @"4.0.41000") < 0)
                    {
                        //for the old EikonDM version don't support EikonBoost feature
                        logger.Information("This version does not support EikonBoost feature: " + thisVer);
                        return true;
                    }

                    // The path is quoted so that a path containing spaces still runs as a single
                    // command in the Run entry.
                    var pathToExe = installInfo.Path.EikonExeFile.EnclosedByDoubleQuote();
                    
                    if (!regs.ExistKey(keyPath, false))
                    {
                        // if the registry key does not exist, create the key.
                        regs.WriteKey(keyPath, false);
                    }

                    var defaultValue = pathToExe + @" -eboost -a run";

                    string existValue;
                    // The value is compared ignoring case. When it already equals the expected
                    // command, the write is skipped and success is returned.
                    if (regs.ReadValue(keyPath, EikonBoost, out existValue, false)
                        && string.Compare(existValue, defaultValue, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        logger.Information("Skipped as the EikonBoost key has already set on this machine.");
                        return true;
                    }
                    
                    return regs.WriteValue(keyPath, EikonBoost, defaultValue, false);                    
                }
                catch (Exception ex)
                {
                    logger.Warning("Error in InstallEBoostRegistry: " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Removes the EBoost component from system by using the user Winreg "HKCU\Software\Microsoft\Windows\CurrentVersion\Run",
        /// the registry must be exsited in the system , the name of the registry is EikonBoost.
        /// </summary>
        /// <param name="isPerMachine">
        /// true if to use the "HKEY_LOCAL_MACHINE" with WOW6432 registry view if the OS is 64bit,
        ///                           "HKEY_LOCAL_MACHINE" with 32bit registry view otherwise.
        /// false if to use the "HKEY_CURRENT_USER" with 32bit registry view. 
        /// </param>
        /// <returns>
        /// true success
        /// false error
        /// </returns>
        public bool RemoveEBoostRegistry(bool isPerMachine)
        {            
            using (new BlocLog("EikonDMProcess.RemoveEBoostRegistry"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                try
                {
                    var keyPath = this.GetEBoostRegistry(isPerMachine);
                    logger.Information("Key: " + keyPath);
                    var regs = ObjectProvider.GetInstance<IRegistryTool>();
                    // A missing Run key counts as success because there is nothing to remove.
                    // Otherwise the result of removing the EikonBoost value is returned.
                    return !regs.ExistKey(keyPath, false) || regs.RemoveValue(keyPath, EikonBoost, false);
                }
                catch (Exception ex)
                {
                    logger.Warning("Error in RemoveEBoostRegistry: " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks whether the switch parameter limits Excel or not(CheckSwitchNotDependOfficeParam())
        /// </summary>
        /// <returns>
        /// Indicates Excel is not limited or not.
        /// True indicates Excel is not limited to install.
        /// False indicates Excel is limited to install or cannot get the parameter
        /// </returns>
        public bool CheckSwitchNotDependOfficeParam()
        {
            using (new BlocLog("EikonDMProcess.CheckSwitchNotDependOfficeParam"))
            {
                var paramHolder = ObjectProvider.GetInstance<IParameters>();

                // Only the exact value "1" counts as set; a missing parameter means false.
                return paramHolder.GetValue("_switchNotDependOffice") == "1";
            }
        }

        /// <summary>
        /// Checks whether the current Excel Shim baseline version is equal to or bigger than
        /// the baseline version in Root.EXE\Eikon.exe.xml.
        /// </summary>
        /// <returns>true or false</returns>
        public bool CheckEikonOfficeShimBaselineVersion()
        {
            using (new BlocLog("EikonDMProcess.CheckEikonOfficeShimBaselineVersion"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();
                try
                {
                    var installInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                    if (installInfo == null || installInfo.Path == null || string.IsNullOrEmpty(installInfo.Path.SetupFolder))
                    {
                        return false;
                    }

                    var pathTool = ObjectProvider.GetInstance<IPath>();
                    var curEikonExeXmlPath = installInfo.Path.EikonExeXmlFile;
                    // The target baseline is read from Root.EXE\Eikon.exe.xml in the setup folder
                    // and compared with the installed EikonExeXmlFile.
                    var targetEikonExeXmlPath = pathTool.Combine(
                        installInfo.Path.SetupFolder,
                        "Root.EXE",
                        "Eikon.exe.xml");

                    var serializer = ObjectProvider.GetInstance<IXmlSerializer>();
                    EikonExeXml curEikonExeXml = null;
                    EikonExeXml targetEikonExeXml = null;

                    // If either XML fails to load, or either has no baseline, the result is false,
                    // so an unknown baseline is treated as too old.
                    if (!serializer.TryLoad(curEikonExeXmlPath, out curEikonExeXml)
                        || !serializer.TryLoad(targetEikonExeXmlPath, out targetEikonExeXml))
                    {
                        return false;
                    }

                    if (curEikonExeXml.ExcelShimBaseline == null || targetEikonExeXml.ExcelShimBaseline == null)
                    {
                        return false;
                    }

                    logger.Information("Current Version: " + curEikonExeXml.ExcelShimBaseline);
                    logger.Information("Target Baseline version: " + targetEikonExeXml.ExcelShimBaseline);
                    // Version parsing throws on malformed text, for example "1.x". The exception
                    // is caught below and yields false.
                    var curVersion = new Version(curEikonExeXml.ExcelShimBaseline);
                    var targetVersion = new Version(targetEikonExeXml.ExcelShimBaseline);

                    // Equal versions count as meeting the baseline. For example, 2.1.0 against
                    // 2.1.0 is true, while 2.0.9 against 2.1.0 is false.
                    return curVersion >= targetVersion;
                }
                catch (Exception exc)
                {
                    logger.Trace("Unexpected result : {0}", exc.Message);
                    return false;
                }
            }
        }
    }
}
