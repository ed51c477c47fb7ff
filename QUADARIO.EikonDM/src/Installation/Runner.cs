/*
 * Runs one install-workflow step that an XML node describes: it finds the file the node names,
 * reads its attributes and child elements, and dispatches on the file extension. MSI, EXE, BAT and
 * CMD files are handed to a RunTaskExecutor. EIK archives are extracted to a temporary folder, and
 * the InstallWorkflow.xml inside is checked and installed. The setters store per-step state in
 * fields (file name, kind, cache, parameters) that the run methods later read, so Run must call
 * Reset and the setters before it dispatches. Failures are reported as negative exit codes and
 * recorded on the shared install-data object.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.Executor;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;
using Process = System.Diagnostics.Process;

namespace QUADARIO.EikonDM.Installation
{
    internal class Runner
    {
        #region Variables

        /// <summary>
        /// The run-step node whose attributes drive Run; it is also passed by reference to
        /// AnalyseRunParameters, which walks its child elements.
        /// </summary>
        private XmlNode xmlNode;

        private readonly ILogger logger;

        private readonly IEikonDM theEikonDM;
        private readonly IXmlUtilities xmlUtilities;
        private readonly IFileUtilities fileUtilities;
        private readonly ISystemUtilities systemUtilities;
        private readonly IUIObject theUIObject;
        private readonly ICollectUpdateDataManager _collectInstallData;
        private readonly IMessagesManager _messagesManager;
        private readonly IFile _file;
        private readonly IPath _path;
        private readonly IDirectory _directory;
        /// <summary>
        /// These per-step fields are filled by the setters during Run and restored to their
        /// defaults by Reset; RunEIK reads fileName, and RunEXE reads kind.
        /// </summary>
        private bool showWindow = true;
        private bool cache = true;
        private string fileName = string.Empty;
        private string kind = string.Empty;
        private string operation = string.Empty;
        private string productCode = string.Empty;
        private string workflowParameters = string.Empty;
        /// <summary>
        /// Size of the EIK archive being extracted, as reported by GetFileSize; RunEIK uses it as
        /// the step count for its progress loop.
        /// </summary>
        public double fileSize;
        /// <summary>
        /// Folder used to resolve relative file names, and the path from which the InstallWorkflow
        /// given to RunTaskExecutor is loaded.
        /// </summary>
        private readonly string pathToInstallWorkflow = string.Empty;

        #endregion

        #region Init

        /// <summary>
        /// The logger and the XML, file and system utilities come from the given IEikonDM, while
        /// install data, messages and file-system wrappers are resolved through ObjectProvider.
        /// </summary>
        public Runner(IEikonDM theEikonDM, IUIObject theUIObject, System.Xml.XmlNode xmlNode, string InstallWorkflowPath)
        {
            this.theEikonDM = theEikonDM;
            this.theUIObject = theUIObject;
            this.xmlNode = xmlNode;
            this.pathToInstallWorkflow = InstallWorkflowPath;

            logger = theEikonDM.logger;
            xmlUtilities = theEikonDM.xmlUtilities;
            fileUtilities = theEikonDM.fileUtilities;
            systemUtilities = theEikonDM.systemUtilities;
            _collectInstallData = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
            _messagesManager = ObjectProvider.GetInstance<IMessagesManager>();
            _file = ObjectProvider.GetInstance<IFile>();
            _path = ObjectProvider.GetInstance<IPath>();
            _directory = ObjectProvider.GetInstance<IDirectory>();
        }

        #endregion

        /// <summary>
        /// Returns 0 on success, -320 when the file cannot be found, the EIK workflow's own code
        /// for .eik files, and -2 for other failures.
        /// </summary>
        public int Run()
        {
            using (new BlocLog("Runner.Run()"))
            {
                string ext = "";
                // Stays -2 unless a branch below sets it, so a failed MSI or EXE run returns -2.
                int exitCode = -2;

                //Initilialisation
                string filenameOnly = xmlUtilities.GetNodeAttribute(xmlNode, "filename", "");
                string kind = xmlUtilities.GetNodeAttribute(xmlNode, "kind", "");
                string cache = xmlUtilities.GetNodeAttribute(xmlNode, "cache", "");
                string deleteAfter = xmlUtilities.GetNodeAttribute(xmlNode, "deleteAfter", "");
                string abortIfError = xmlUtilities.GetNodeAttribute(xmlNode, "abortIfError", "false");
                string condition = xmlUtilities.GetNodeAttribute(xmlNode, "condition", "");
                string popup = xmlUtilities.GetNodeAttribute(xmlNode, "popup", "");
                string installdir = xmlUtilities.GetNodeAttribute(xmlNode, "installdir", "");
                string param = xmlUtilities.GetNodeAttribute(xmlNode, "param", "");
                string transform = xmlUtilities.GetNodeAttribute(xmlNode, "transform", "");

                logger.Trace("run: fileOnly=\"{0}\"", filenameOnly);
                // A name that exists as given is used directly; otherwise it is taken relative to
                // the workflow folder, so "setup.msi" with workflow folder D:\wf resolves through
                // GetFullFilename against D:\wf.
                string filename = _file.Exists(filenameOnly) ? filenameOnly : fileUtilities.GetFullFilename(this.pathToInstallWorkflow, filenameOnly);
                logger.Trace("run: filename=\"{0}\"", filename);

                //If there is no file found with previous way, try the second one
                if (!_file.Exists(filename))
                {
                    // The last fallback is CommonTrd6Folder\TargetVersionFolder\name; if the file
                    // is missing there too, the empty name triggers the -320 branch below.
                    filename = _path.Combine(theEikonDM.CommonTrd6Folder, theEikonDM.TargetVersionFolder, filenameOnly);

                    if (!_file.Exists(filename))
                    {
                        filename = String.Empty;
                    }
                }

                //Search
                string popMes = "";
                int any = 0;
                bool giveWarning = false;
                if (!String.IsNullOrWhiteSpace(condition))
                {
                    if (StringComparer.OrdinalIgnoreCase.Compare(condition, "all-success") == 0)
                    {
                        if (any < 0)
                        {
                            logger.Trace("Condition [{0}] not matched", condition);
                            popMes = "InstallWorkflow_SkippingStep_SuccessAllFailed_MSG";
                            giveWarning = true;
                        }
                    }
                }

                if (giveWarning)
                {
                    if (theUIObject != null)
                        theUIObject.Warning(popMes);
                    logger.Warning(popMes);
                }
                else
                {

                    // Handle filename not found in version folder
                    if (String.IsNullOrWhiteSpace(filename))
                    {
                        if (theUIObject != null)
                            theUIObject.Error(_messagesManager.GetMessage("FileDoesNotExist_ERROR_MSG", fileUtilities.GetFileName(filenameOnly)));
                        logger.Error(_messagesManager.GetMessage("FileDoesNotExist_ERROR_MSG", fileUtilities.GetFileName(filenameOnly)));
                        // Before returning, the failure is recorded on the shared install info so
                        // that later reporting sees both the code and the FailedInRunStep state.
                        exitCode = -320;
                        logger.Trace("Exit code: {0}", exitCode);
                        _collectInstallData.InstallInfo.ReturnCode = exitCode;
                        _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedInRunStep;
                        return exitCode;
                    }

                    if (theUIObject != null)
                        theUIObject.SetProgressText(_messagesManager.GetMessage("RunningFile_MSG", fileUtilities.GetFileName(filenameOnly)), true);

                    //Analyse the fields
                    Reset();
                    // Reset just above clears values left by a previous step; the setters then
                    // store this step's settings, and the later run methods read them from the
                    // fields.
                    SetShowWindow(popup.ToBoolean());
                    // SetFileName may replace the resolved path with one found through the
                    // parameter search, so fileName can differ from the local filename variable.
                    SetFileName(filename);
                    SetOperation(fileUtilities.GetFileName(filenameOnly));
                    SetKind(kind);
                    SetCache(cache);

                    string runParams = "";
                    // Extra parameters are stored only when every child element is accepted; an
                    // unknown child or a missing transform leaves workflowParameters empty from
                    // Reset.
                    if (AnalyseRunParameters(ref runParams, ref xmlNode, filename))
                    {
                        SetExtraParameters(runParams);
                    }
                }
                //Run the package
                ext = _path.GetExtension(filename);
                // The task receives the raw attribute strings, not the parsed fields, so an
                // abortIfError value that is absent arrives as "false" and the others as "".
                var runTask = new RunTask
                {
                    AbortIfError = abortIfError,
                    Cache = cache,
                    Condition = condition,
                    DeleteAfter = deleteAfter,
                    Filename = filename,
                    InstallDir = installdir,
                    Kind = kind,
                    Popup = popup,
                    Transform = transform,
                    Param = param
                };

                // Matching is case-insensitive through ToLower, so ".MSI" takes the MSI branch; an
                // empty or null extension falls to the default branch.
                switch (ext == null ? null : ext.ToLower())
                {
                    case ".msi":
                        // RunMSIEx returns only a boolean, so any failure collapses to the initial
                        // -2.
                        if (RunMSIEx(runTask))
                        {
                            exitCode = 0;
                        }
                        break;
                    case ".eik":
                        // RunEIK is passed no file name, so it extracts the archive held in the
                        // fileName field that SetFileName set above.
                        exitCode = RunEIK(xmlNode);
                        break;
                    case ".exe":
                    case ".bat":
                    case ".cmd":
                        // Any non-zero process result, including the -2 that RunEXE gives for kind
                        // "update", leaves exitCode at -2.
                        if (RunEXE(runTask) == 0)
                        {
                            exitCode = 0;
                        }
                        break;
                    default:
                        if (theUIObject != null)
                            theUIObject.Warning("Unknown extension " + ext + " : Stopping run");
                        logger.Warning("Unknown extension : " + ext);
                        exitCode = 0;  //It's success even in unknown extension
                        break;
                }

                // cleanup
                if (deleteAfter == "yes")
                {
                    // Only the exact value "yes" triggers cleanup, and then the whole folder that
                    // contains the file is deleted recursively, whatever the run branch returned.
                    string updatePath = _path.GetDirectoryName(filename);
                    logger.Trace("Remove update folder:{0}", updatePath);
                    _directory.Delete(updatePath, true);
                }

                logger.Trace("Exit code: {0}", exitCode);
                return exitCode;
            }
        }

        /// <summary>
        /// Returns false for a null task, and otherwise true only when RunTaskExecutor.Execute
        /// returns 0.
        /// </summary>
        private bool RunMSIEx(InstallWorkflowTask theRunTask)
        {
            using (new BlocLog("Runner.RunMSIEx()"))
            {
                if (theRunTask == null)
                {
                    return false;
                }

                //Register UiObject factory
                ObjectProvider.RegisterFactoryFunc<IUIObject>(args => theUIObject, typeof(IUIObject), true);

                // The factory registered just above makes the executor resolve IUIObject to this
                // runner's UI object; the workflow document is loaded from pathToInstallWorkflow
                // each time.
                var task = new RunTaskExecutor
                {
                    InstallWorkflow = Data.Xml.InstallWorkflow.Get(pathToInstallWorkflow),
                    Task = theRunTask
                };

                return task.Execute() == 0;
            }
        }

        /// <summary>
        /// Returns the executor's own exit code, or -2 without running anything when the step kind
        /// is "update".
        /// </summary>
        private int RunEXE(InstallWorkflowTask theRunTask)
        {
            using (new BlocLog("Runner.RunEXE()"))
            {
                int exitCode = -2;

                // kind here is the field that SetKind lowercased, so an attribute of "Update" is
                // caught too.
                if (kind == "update")
                {
                    return exitCode;
                }

                //Register UiObject factory
                ObjectProvider.RegisterFactoryFunc<IUIObject>(args => theUIObject, typeof(IUIObject), true);

                var task = new RunTaskExecutor
                {
                    InstallWorkflow = Data.Xml.InstallWorkflow.Get(pathToInstallWorkflow),
                    Task = theRunTask
                };

                exitCode = task.Execute();

                logger.Trace("Exit code: {0}", exitCode);
                return exitCode;
            }
        }

        /// <summary>
        /// Builds a task that carries only the file name and runs it through RunMSIEx, so no
        /// attributes such as transform or param reach the executor.
        /// </summary>
        public bool RunMSI(XmlNode node, string filename, bool IsProduct = true)
        {
            using (new BlocLog("Runner.RunMSI()"))
            {
                var runTask = new RunTask
                {
                    Filename = filename,
                };

                return RunMSIEx(runTask);
            }
        }

        /// <summary>
        /// Extracts an EIK archive into a random subfolder of an EikonSetup folder, validates and
        /// installs the InstallWorkflow.xml it contains, then removes the EikonSetup folder;
        /// returns -2 when extraction fails.
        /// </summary>
        public int RunEIK(System.Xml.XmlNode node, string filename = "")
        {
            using (new BlocLog("Runner.RunEIK()"))
            {
                int exitCode = -2;

                // Target filename
                if (!String.IsNullOrWhiteSpace(filename))
                {
                    // An explicit name overrides the fileName field; an empty or whitespace name
                    // keeps the value SetFileName stored earlier.
                    fileName = filename;
                }

                //Update all also the EIK filename
                InstallationInformation installInfo = _collectInstallData.InstallInfo;
                // Each processed archive is appended followed by ";", so two runs give
                // "a.eik;b.eik;".
                installInfo.AllEikFilesName = installInfo.AllEikFilesName + fileName + ";";

                //Compute this folder
                string eikFilePath = theEikonDM.ComputeInstallFolder();
                // The computed folder becomes the target install folder before extraction, and on
                // a first install it also holds the temporary EikonSetup folder.
                theEikonDM.SetTargetInstallFolder(eikFilePath);

                // Extraction folder for the package
                // ----------------------
                // If this is a first installation, we do not add the folder WKSP
                // If this update and we detect a product, add the "WKSP" subfolder
                string setupTempPath = fileUtilities.Combine(!theEikonDM.IsInstalled ? eikFilePath : fileUtilities.GetParentFolder(theEikonDM.InstallFolder), "EikonSetup");
                
                // Here the extractionPath is set to a temporary folder with a random name
                string extractionPath = fileUtilities.Combine(setupTempPath, fileUtilities.GetRandomFileName());

                // Reset before measuring so that a failed size lookup does not reuse the previous
                // archive's size.
                fileSize = 0;
                // Display progress with EIK size
                fileUtilities.GetFileSize(fileName, ref fileSize);

                if (theUIObject != null)
                    theUIObject.Information(String.Format("Extracting files from \"{0}\" to \"{1}\"", fileName, extractionPath));

                bool ret = false;
                // Extract and wait the end.
                Task t = Task.Factory.StartNew(() =>
                {
                    // Extraction runs on a background task so that the loop below can keep the
                    // progress bar moving; ret is read only after WaitAll.
                    ret = fileUtilities.Uncompress7zipArchive(fileName, extractionPath, "", "");
                });

                // The loop runs at most fileSize times with one sleep each, and stops as soon as
                // the task is seen complete; a size of 0 skips it, and WaitAll then blocks until
                // extraction ends.
                const int nbSecondsWait = 800;
                // Update progress bar during this execution
                for (int i = (int)fileSize, total = 0; total < i; total++)
                {
                    if (theUIObject != null)
                        theUIObject.SetProgressValueSubStep(total, i);

                    systemUtilities.Sleeps(nbSecondsWait);

                    // Adding the total count pushes total past i and ends the loop. For example,
                    // with fileSize 5 and extraction done during the second sleep, total goes 0,
                    // then 1, then 1+5+1=7, and the loop exits.
                    if (t.IsCompleted)
                        total += i;
                }


                // The loop can end on its iteration count while extraction is still running, so
                // this wait makes sure ret is final.
                Task.WaitAll(t);

                if (ret)
                {
                    //Now, it will check if the installWorkflow is valid
                    // ----------------------
                    string InstallWorkflowPath = fileUtilities.Combine(extractionPath, "InstallWorkflow.xml");
                    // A missing InstallWorkflow.xml gives 0 here after a warning, and
                    // RunInstallWorkflow then warns again and also returns 0.
                    exitCode = IsInstallWorkflowValid(InstallWorkflowPath);

                    if (exitCode == 0)
                    {
                        //InstallWorkflow
                        exitCode = RunInstallWorkflow(InstallWorkflowPath, fileName);
                    }
                }
                else
                {
                    installInfo = _collectInstallData.InstallInfo;
                    // The failed archive is listed with a ";" separator, and the blocked state is
                    // set; this return comes before the cleanup below, so the EikonSetup folder is
                    // left in place.
                    installInfo.FailedToExtractFileNames = installInfo.FailedToExtractFileNames + fileName + ";";
                    _collectInstallData.InstallInfo.UpgradeBlockedByState = UpgradeBlockedByState.FailedToExtractEikFile;
                    return -2;
                }

                //Cleanup process
                logger.Trace("Cleaning temp setup path [{0}]", setupTempPath);
                // The whole EikonSetup folder is removed, not just this extraction's random
                // subfolder.
                bool removeState = fileUtilities.RemoveFolder(setupTempPath, true);
                if (!removeState)
                {
                    logger.Warning("[{0}] cannot cleanup at the first time, try second time.", setupTempPath);
                    removeState = fileUtilities.RemoveFolder(setupTempPath, true);
                    if (!removeState)
                    {
                        logger.Warning("[{0}] cannot cleanup at the second time, try third time.", setupTempPath);
                        // The third attempt removes only empty folders, and the fourth hands the
                        // path to a removal that may be deferred until reboot.
                        removeState = fileUtilities.RemoveEmptyFolders(setupTempPath, true);
                        if (!removeState)
                        {
                            logger.Warning("[{0}] cannot cleanup at the third time, try fourth time which may remove after reboot.", setupTempPath);
                            fileUtilities.RemoveFolderOrDelayUntilReboot(setupTempPath);
                        }
                    }
                }

                return exitCode;
            }
        }

        /// <summary>
        /// Returns 0 when no workflow file exists, 500 when the same product version is already
        /// installed, and otherwise the result of Install or InstallLocalizationAddon.
        /// </summary>
        private int RunInstallWorkflow(string InstallWorkflowPath, string eikFileName)
        {
            using (new BlocLog("Runner.RunInstallWorkflow()"))
            {
                
                int returnCode = 0;

                if (!String.IsNullOrWhiteSpace(InstallWorkflowPath) && fileUtilities.FileExists(InstallWorkflowPath))
                {
                    logger.Trace("There is an InstallWorkflow in \"{0}\"", InstallWorkflowPath);

                    //Install from InstallWorkflow
                    InstallWorkflow installWorkflow = new InstallWorkflow(theEikonDM, theUIObject, InstallWorkflowPath, false, eikFileName);

                    //Not apply the same action on previous version when we trying to install Localization using EKL, but apply same actions for EIK
                    //When Installing using EKL, when the user only supplies Version and ProductCode then isCmdInstallLocalizationAddOn will be true
                    if (!theEikonDM.isCmdInstallLocalizationAddOn)
                    {
                        //Check if Trying to Reinstall same version
                        //If the requested product version is already installed, then fail the installation and signal that
                        if (theEikonDM.IsVersionAlreadyInstalled(installWorkflow.GetTargetVersion()) && installWorkflow.GetPackageType() == "product")
                        {
                            logger.Error("This product version : {0} is already installed", installWorkflow.GetTargetVersion());
                            if (theUIObject != null)
                                theUIObject.Warning(theEikonDM.GetMessage1("Product_IsAlreadyInstall_MSG", installWorkflow.GetTargetVersion()));

                            // Both conditions must hold: an already-installed version with a
                            // package type other than "product" still goes through Install.
                            returnCode = 500;

                        }
                        else
                        {
                            returnCode = installWorkflow.Install();
                        }
                    }
                    else
                    {
                        //Install things in InstallWorkflow
                        returnCode = installWorkflow.InstallLocalizationAddon();
                    }
                }
                else
                {
                    // A missing workflow file is reported only as a warning, so the step still
                    // returns 0.
                    if (theUIObject != null)
                        theUIObject.Warning(EikonDM.Instance.GetMessage("NoInstallWorkflow_WARNING"));
                }
                return returnCode;
            }
        }

        /// <summary>
        /// Returns 0 when the file is missing (after a warning), and otherwise the result of
        /// CheckIfInstalledFromInstallWorkflow.
        /// </summary>
        private int IsInstallWorkflowValid(string InstallWorkflowPath)
        {
            using (new BlocLog("Runner.IsInstallWorkflowValid()"))
            {
                int returnCode = 0;

                logger.Trace("InstallWorkflow path to check: {0}", InstallWorkflowPath);

                if (!String.IsNullOrWhiteSpace(InstallWorkflowPath) && fileUtilities.FileExists(InstallWorkflowPath))
                {
                    returnCode = CheckIfInstalledFromInstallWorkflow(InstallWorkflowPath);
                }
                else
                {
                    if (theUIObject != null)
                        theUIObject.Warning(EikonDM.Instance.GetMessage("NoInstallWorkflow_WARNING"));
                }
                return returnCode;
            }
        }

        /// <summary>
        /// Returns -2 only when the XML cannot be loaded; every loaded document returns 0, and the
        /// package type only selects which trace line is written.
        /// </summary>
        private int CheckIfInstalledFromInstallWorkflow(string InstallWorkflowPath)
        {
            using (new BlocLog("Runner.CheckIfInstalledFromInstallWorkflow()"))
            {
                XmlDocument xmlDoc = new XmlDocument();

                int xmlLoadError = xmlUtilities.loadDocumentFromUrl(ref xmlDoc, InstallWorkflowPath);
                if (xmlLoadError != 0)
                {
                    logger.Information("CheckIfInstalledFromInstallWorkflow -> {0} (could not load document)", -2);
                    return -2;
                }

                string productVersion = xmlUtilities.GetNodeAttribute(xmlDoc, "version", "");
                string packageType = xmlUtilities.GetNodeAttribute(xmlDoc, "type", "");

                // A document without a type attribute is accepted without further checks.
                if (String.IsNullOrWhiteSpace(packageType))
                {
                    return 0;
                }
                packageType = packageType.ToLower();
                if (packageType.Equals("FULL", StringComparison.OrdinalIgnoreCase))
                {
                    // nothing to do
                    logger.Trace("Full package detected version [\"{0}\"]", productVersion);
                }
                else if (packageType.Equals("ADDON UPDATE", StringComparison.OrdinalIgnoreCase))
                {
                    logger.Trace("Check Baseline for Add-On patch");
                }
                return 0;
            }
        }

        /// <summary>
        /// Joins toAdd onto data with sep, unless data is still empty: Concat("a", " ", "b") gives
        /// "a b", while Concat("", " ", "b") gives "b".
        /// </summary>
        private void Concat(ref string data, string sep, string toAdd)
        {
            if (data == "")
                data = toAdd;
            else
                data = data + sep + toAdd;
        }

        #region Setters
        /// <summary>
        /// Reset values
        /// </summary>
        ///
        public void Reset()
        {
            // Restores every per-step field to its default so that a reused Runner starts each
            // step without values from the previous one.
            using (new BlocLog("Runner.Reset()"))
            {
                operation = "";
                productCode = "";
                fileName = "";
                kind = "";
                workflowParameters = "";
                showWindow = true;
                cache = true;
            }
        }

        /// <summary>
        /// Sets the value specifying if the window will be visible during the execution
        /// </summary>
        /// <param name="pShowWindow"></param>
        public void SetShowWindow(bool pShowWindow)
        {
            showWindow = pShowWindow;
            logger.Trace("{0} value: {1}", "SetShowWindow", showWindow);
        }

        /// <summary>
        /// Adds specif parameters to the execution
        /// </summary>
        /// <param name="pParameters"></param>
        public void SetExtraParameters(string pParameters)
        {
            workflowParameters = pParameters;
            logger.Trace("{0} value: {1}", "SetExtraParameters", workflowParameters);
        }

        /// <summary>
        /// Change the name of the operation
        /// </summary>
        /// <param name="pOperation"></param>
        public void SetOperation(string pOperation)
        {
            operation = pOperation;
            logger.Trace("{0} value: {1}", "SetOperation", operation);
        }

        /// <summary>
        /// Sets the product code
        /// </summary>
        /// <param name="pProductCode"></param>
        public void SetProductCode(string pProductCode)
        {
            productCode = pProductCode;
            logger.Trace("{0} value: {1}", "SetProductCode", productCode);
        }

        /// <summary>
        /// Sets the name of the file to execute
        /// </summary>
        /// <param name="pFileName"></param>
        public void SetFileName(string pFileName)
        {
            // The file is first searched for under the configuration path; when nothing is found,
            // the given name is used after parameter expansion.
            theEikonDM.parameters.FindFile("[_configFilePath]", pFileName, ref fileName, false);
            if (fileName != "")
                logger.Trace("{0} value: {1}", "SetFileName", fileName);
            else
            {
                fileName = pFileName;
                theEikonDM.parameters.Expand(ref fileName);
                logger.Trace("{0} value: {1}", "SetFileName", fileName);
            }
        }

        public void SetCache(string pCache)
        {
            // Any value other than "0", including an empty attribute, turns caching on.
            cache = pCache != "0";
            logger.Trace("{0} value: {1}", "SetCache", cache);
        }

        public void SetKind(string pKind)
        {
            // Stored lowercased, so comparisons such as RunEXE's check for "update" are
            // case-insensitive.
            kind = pKind.ToLower();
            logger.Trace("{0} value: {1}", "SetKind", kind);
        }
        #endregion

        /// <summary>
        /// Builds the command-line string from the node's children: param values are expanded and
        /// space-joined, installdir adds the computed install folder, and transforms are resolved
        /// and appended last as TRANSFORM="a;b". Returns false on any unaccepted child.
        /// </summary>
        private bool AnalyseRunParameters(ref string runParams, ref System.Xml.XmlNode runNode, string filename)
        {
            using (new BlocLog("Runner.AnalyseRunParameters()"))
            {
                string nodeName;
                string nodeValue;
                string transforms;
                transforms = "";
                // From here on, filename holds the file's parent folder, which is the folder
                // searched for transform files.
                filename = fileUtilities.GetParentFolder(filename);
                int i;
                // A node without children succeeds with runParams still empty.
                if (!runNode.HasChildNodes)
                {
                    return true;
                }

                for (i = 0; i < runNode.ChildNodes.Count; i++)
                {
                    nodeName = runNode.ChildNodes[i].Name.ToLower();
                    switch (nodeName)
                    {
                        case "param":
                            nodeValue = runNode.ChildNodes[i].InnerText;
                            theEikonDM.parameters.Expand(ref nodeValue);
                            Concat(ref runParams, " ", nodeValue);
                            logger.Trace("param found [{0}]", nodeValue);
                            break;

                        case "transform":
                            nodeValue = runNode.ChildNodes[i].InnerText;
                            // A transform that cannot be found leaves nodeValue empty and aborts
                            // the whole analysis.
                            theEikonDM.parameters.FindFile(filename, runNode.ChildNodes[i].InnerText, ref nodeValue, true);
                            if (nodeValue == "")
                            {
                                logger.Error("transform not found [{0}]", nodeValue);
                                return false;
                            }
                            logger.Trace("transform found [{0}]", nodeValue);
                            Concat(ref transforms, ";", nodeValue);
                            break;

                        case "installdir":
                            nodeValue = theEikonDM.ComputeInstallFolder();
                            Concat(ref runParams, " ", nodeValue);
                            logger.Trace("installdir found [{0}]", nodeValue);
                            break;

                        case "#comment":
                            logger.Trace("#comment");
                            break;

                        default:
                            // Any other child name, including a #text node from inner text, stops
                            // the analysis with false.
                            logger.Error("Unexpected node [{0}] found", nodeName);
                            return false;
                    }
                }
                if (String.IsNullOrWhiteSpace(transforms))
                {
                    return true;
                }

                // For example, two transforms resolved to T1 and T2 after param "/qn" give /qn
                // TRANSFORM="T1;T2".
                nodeValue = "TRANSFORM=\"" + transforms + "\"";
                Concat(ref runParams, " ", nodeValue);
                return true;
            }
        }
    }
}
